/*
 * Holds named values as strings and converts them to and from a flat text form of name=value pairs
 * joined by '|'. Values go in through the Add methods as their ToString text. They come out
 * through the Get methods, which parse the stored text and, when the name is missing or the text
 * does not convert, log and fall back to a caller-supplied default. ToData and the string
 * constructor undo each other only while names and values contain neither separator character.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;
using Object = System.Object;

//----------------------------------------------
//  Description: Parameters
//----------------------------------------------
public class Parameters
{
	/// <summary>
	/// Keys are unique, and every Add path uses Dictionary.Add, so adding an existing name throws
	/// ArgumentException.
	/// </summary>
	private Dictionary<string, string>	m_parameters;
	private static Char s_separator = '|';
	private static Char s_setter = '=';
	
	public Parameters()
	{
		m_parameters = new Dictionary<string, string>();
	}
	
	public Parameters(Parameters parameters)
	{
		// Copies the entries into a new dictionary, so later adds to either object do not reach
		// the other.
		m_parameters = new Dictionary<string, string>(parameters.m_parameters);
	}
	
	/// <summary>
	/// Parses the ToData form. For "a=1||b=x=y|c" the empty segment is skipped silently, "b=x=y"
	/// (three parts) and "c" (one part) are logged and skipped, and only a=1 is kept; a repeated
	/// name throws.
	/// </summary>
	public Parameters(string data)
	{
		m_parameters = new Dictionary<string, string>();
		string[] datas = data.Split(new char[]{s_separator});
		foreach (string _data in datas)
		{
			if (_data == string.Empty) continue;
			string[] nameValue = _data.Split(new char[]{s_setter});
			if (nameValue.Length != 2) { Debug.Log("Paramters constructor skipped: " + _data); continue;}
			m_parameters.Add(nameValue[0], nameValue[1]);
		}
	}
	
	public void					AddParameters(Parameters parameters)						{foreach (KeyValuePair<string, string> parameter in parameters.m_parameters) {m_parameters.Add(parameter.Key, parameter.Value);}}
	public void					AddString(string name, string val)							{m_parameters.Add(name, val);}
	/// <summary>
	/// Stored as "True" or "False", which Convert.ToBoolean reads back in GetBool.
	/// </summary>
	public void					AddBool(string name, bool val)								{m_parameters.Add(name, val.ToString());}
	public void					AddInt(string name, int val)								{m_parameters.Add(name, val.ToString());}
	public void					AddFloat(string name, float val)							{m_parameters.Add(name, val.ToString());}
	public void 				Add<T>(string name, T val)									{m_parameters.Add(name, val.ToString());}
	/// <summary>
	/// On a miss, stringValue is set to the default and false is returned; the typed getters pass
	/// string.Empty here and then apply their own default.
	/// </summary>
	public bool					GetString(string name, out string stringValue, string defaultValue)	{bool found = m_parameters.TryGetValue(name, out stringValue); if (!found) {Debug.Log(ToString() + ":" + MethodBase.GetCurrentMethod().Name + " missing: " + name); stringValue = defaultValue;} return found;}
	/// <summary>
	/// Returns false both when the name is missing and when the text does not convert, and in
	/// either case boolValue holds the default.
	/// </summary>
	public bool					GetBool(string name, out bool boolValue, bool defaultValue)	{string stringValue; bool found = GetString(name, out stringValue, string.Empty); if (found) {try {boolValue = Convert.ToBoolean(stringValue);} catch (Exception) {Debug.Log(ToString() + ":" + MethodBase.GetCurrentMethod().Name + " value invalid: " + stringValue); boolValue = defaultValue; found = false;}} else {boolValue = defaultValue;} return found;}
	public bool					GetInt(string name, out int integerValue, int defaultValue)	{string stringValue; bool found = GetString(name, out stringValue, string.Empty); if (found) {try {integerValue = Convert.ToInt32(stringValue);} catch (Exception) {Debug.Log(ToString() + ":" + MethodBase.GetCurrentMethod().Name + " value invalid: " + stringValue); integerValue = defaultValue; found = false;}} else {integerValue = defaultValue;} return found;}
	public bool					GetFloat(string name, out float floatValue, float defaultValue)	{string stringValue; bool found = GetString(name, out stringValue, string.Empty); if (found) {try {floatValue = Convert.ToSingle(stringValue);} catch (Exception) {Debug.Log(ToString() + ":" + MethodBase.GetCurrentMethod().Name + " value invalid: " + stringValue); floatValue = defaultValue; found = false;}} else {floatValue = defaultValue;} return found;}
	/// <summary>
	/// Enum.Parse is case-sensitive here and also accepts a numeric string; a failure is logged as
	/// an error rather than as a plain log.
	/// </summary>
	public bool					GetEnum<T>(string name, out T enumValue, T defaultValue)	{string stringValue; bool found = GetString(name, out stringValue, string.Empty); if (found) {try {enumValue = (T)Enum.Parse(typeof(T), stringValue);} catch (Exception) {Debug.LogError(ToString() + ":" + MethodBase.GetCurrentMethod().Name + "<" + typeof(T).ToString() + "> value invalid: " + stringValue); enumValue = defaultValue; found = false;}} else {enumValue = defaultValue;} return found;}
	
	/// <summary>
	/// Joins pairs in dictionary enumeration order with '|' between them; a=1 and b=True give
	/// "a=1|b=True", and an empty set gives the empty string.
	/// </summary>
	public string				ToData()													{string data = string.Empty; foreach(KeyValuePair<string, string> parameter in m_parameters){if(data != string.Empty){data += s_separator;} data += parameter.Key + s_setter + parameter.Value;} return data;}
}
