// The typed commands of the start: what a player does with the pointer and the keyboard, and a look at the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class Commands
{
	private readonly TextWriter m_out;
	private int m_framesToWait;

	public bool quit { get; private set; }
	public bool waiting { get { return m_framesToWait > 0; } }

	public Commands(TextWriter output)
	{
		m_out = output;
	}

	public void FramePassed()
	{
		if (m_framesToWait > 0) m_framesToWait--;
	}

	public void Run(string line)
	{
		List<string> words = Split(line);
		if (words.Count == 0) return;
		string verb = words[0];
		switch (verb)
		{
			case "click":
				GameObject target = words.Count > 1 ? Find(words[1]) : null;
				bool clicked = target != null ? UICamera.Click(target) : words.Count > 1 && EngineHost.PressGuiButton(words[1]);
				m_out.WriteLine(clicked ? "clicked " + words[1] : "cannot click " + (words.Count > 1 ? words[1] : ""));
				break;
			case "type":
				GameObject field = words.Count > 2 ? Find(words[1]) : null;
				bool typed = field != null ? UICamera.Type(field, words[2]) : words.Count > 2 && EngineHost.TypeGuiText(words[1], words[2]);
				m_out.WriteLine(typed ? "typed into " + words[1] : "cannot type into " + (words.Count > 1 ? words[1] : ""));
				break;
			case "key":
				KeyCode key;
				if (words.Count > 1 && Enum.TryParse(words[1], out key)) EngineHost.PressKey(key);
				else m_out.WriteLine("no key " + (words.Count > 1 ? words[1] : ""));
				break;
			case "tap":
				EngineHost.Tap();
				break;
			case "wait":
				float seconds;
				if (words.Count > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
					m_framesToWait = Math.Max(1, (int)Math.Ceiling(seconds / Program.FRAME_TIME));
				break;
			case "screen":
				m_out.Write(ScreenText.Render());
				m_out.Write(EngineHost.GuiText());
				m_out.WriteLine("--");
				break;
			case "quit":
				quit = true;
				break;
			default:
				m_out.WriteLine("unknown command " + verb);
				break;
		}
		m_out.Flush();
	}

	// An active object by name or path, as GameObject.Find takes it; else the first active object of that name
	// or path end anywhere in the scene. "name#N" is the N-th active object of that name (1-based, in the order
	// of the screen picture), for rows of a list that share a name.
	private static GameObject Find(string nameOrPath)
	{
		int mark = nameOrPath.LastIndexOf('#');
		int nth;
		if (mark > 0 && int.TryParse(nameOrPath.Substring(mark + 1), out nth))
		{
			List<GameObject> all = new List<GameObject>();
			foreach (GameObject root in EngineHost.Roots())
				FindAll(root.transform, nameOrPath.Substring(0, mark), all);
			return nth >= 1 && nth <= all.Count ? all[nth - 1] : null;
		}
		GameObject found = GameObject.Find(nameOrPath);
		if (found != null) return found;
		foreach (GameObject root in EngineHost.Roots())
		{
			found = FindBelow(root.transform, nameOrPath);
			if (found != null) return found;
		}
		return null;
	}

	private static void FindAll(Transform t, string name, List<GameObject> found)
	{
		if (!t.gameObject.activeInHierarchy) return;
		if (t.name == name) found.Add(t.gameObject);
		foreach (Transform child in t)
			FindAll(child, name, found);
	}

	private static GameObject FindBelow(Transform t, string nameOrPath)
	{
		if (!t.gameObject.activeInHierarchy) return null;
		Transform hit = t.Find(nameOrPath);
		if (hit != null && hit.gameObject.activeInHierarchy) return hit.gameObject;
		foreach (Transform child in t)
		{
			GameObject found = FindBelow(child, nameOrPath);
			if (found != null) return found;
		}
		return null;
	}

	// Words split at spaces; "double quotes" keep a name or text with spaces together.
	private static List<string> Split(string line)
	{
		List<string> words = new List<string>();
		int i = 0;
		while (i < line.Length)
		{
			if (char.IsWhiteSpace(line[i])) { i++; continue; }
			if (line[i] == '"')
			{
				int end = line.IndexOf('"', i + 1);
				if (end < 0) end = line.Length;
				words.Add(line.Substring(i + 1, end - i - 1));
				i = end + 1;
			}
			else
			{
				int end = i;
				while (end < line.Length && !char.IsWhiteSpace(line[end])) end++;
				words.Add(line.Substring(i, end - i));
				i = end;
			}
		}
		return words;
	}
}
