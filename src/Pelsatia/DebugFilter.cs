/*
 * Per-owner logging filter. A call is dropped unless the build is a debug build and the configured
 * level reaches the message's level. Otherwise the text is prefixed with the owner's type name
 * and/or the calling method's name, joined by the spacer, and sent to Unity's console and
 * KGFDebug. Only the LOG output bit is acted on. Exception() always builds and returns an
 * Exception for the caller to throw, and logs it only when the level allows.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using System.Reflection;
using Debug = UnityEngine.Debug;

namespace Pelsatia {
public class DebugFilter
{
	public enum Level
	{
		NONE = 0,
		EXCEPTIONS,
		ERRORS,
		WARNINGS,
		NORMAL,
		VERBOSE,
		/// <summary>
		/// Aliases share numeric values, so a filter set to CERT behaves exactly like one set to
		/// WARNINGS.
		/// </summary>
		INFO = NORMAL, REPORT = NORMAL, CERT = WARNINGS, ALL = VERBOSE,
	}

	public enum Detail
	{
		NONE = 0,
		CLASS,
		FUNCTION,
		LOW = CLASS, DETAIL = FUNCTION,
	}

	public enum Output
	{
		LOG = 0x00000001,
		UI = 0x00000002,
		UI_LOG = (LOG|UI),
		FILE = 0x00000004,
		FILE_LOG = (FILE|LOG),
		FILE_UI = (FILE|UI),
		FILE_UI_LOG = (FILE|UI|LOG),
		CONSOLE = LOG, BREADCRUMBS = FILE,
	}

	public const string DEFAULT_SPACER = "|";
	/// <summary>
	/// Passed as stackDepth, this adds nothing to the fixed offset of 2 in FormatMessage, naming
	/// the method that called the log call.
	/// </summary>
	public const int FILE_INFO = 0;	// stack depth of the caller itself

	private object m_owner;
	private Level m_level;
	private Detail m_detail;
	private Output m_output = Output.LOG;
	private string m_spacer = DEFAULT_SPACER;

	public DebugFilter(object owner, Level level=Level.NONE, Detail detail=Detail.NONE, Output output=Output.LOG, string spacer=DEFAULT_SPACER)
	{
		m_owner = owner;
		m_level = level;
		m_detail = detail;
		m_output = output;
		m_spacer = spacer;
	}

	public string spacer { get { return m_spacer; } }

	public Level level
	{
		get { return m_level; }
		set { m_level = value; }
	}

	public void Log(string message, int stackDepth=0)
	{
		// Levels are ordered NONE < EXCEPTIONS < ERRORS < WARNINGS < NORMAL < VERBOSE. A filter at
		// WARNINGS passes warnings, errors and exceptions but drops Log and LogVerbose, and NONE
		// drops everything.
		if (Debug.isDebugBuild == true && level >= Level.NORMAL)
		{
			WriteOutput(Level.NORMAL, FormatMessage(message, stackDepth));
		}
	}

	public void LogVerbose(string message, int stackDepth=0)
	{
		if (Debug.isDebugBuild == true && level >= Level.VERBOSE)
		{
			WriteOutput(Level.VERBOSE, FormatMessage(message, stackDepth));
		}
	}

	public void LogWarning(string message, int stackDepth=0)
	{
		if (Debug.isDebugBuild == true && level >= Level.WARNINGS)
		{
			WriteOutput(Level.WARNINGS, FormatMessage(message, stackDepth));
		}
	}

	public void LogError(string message, int stackDepth=0)
	{
		if (Debug.isDebugBuild == true && level >= Level.ERRORS)
		{
			WriteOutput(Level.ERRORS, FormatMessage(message, stackDepth));
		}
	}

	public Exception Exception(string message, int stackDepth=0)
	{
		// Formatted before the level check, so the returned exception carries the prefixes even
		// when nothing is logged.
		string fullMessage = FormatMessage(message, stackDepth);
		if (Debug.isDebugBuild == true && level >= Level.EXCEPTIONS)
		{
			WriteOutput(Level.EXCEPTIONS, fullMessage);
		}

		// return the exception, so we can throw it outside of this class
		return new Exception(fullMessage);
	}

	private string FormatMessage(string message, int stackDepth)
	{
		string fullMessage = string.Empty;

		// show class name
		if (m_detail >= Detail.CLASS)
		{
			// Detail values are ordered, so FUNCTION includes the class too; with FUNCTION and the
			// default spacer the text reads "Owner|Method|message".
			fullMessage += (m_owner != null) ? m_owner.GetType().Name : "No Owner";
			fullMessage += m_spacer;
		}

		// show fuction name
		if (m_detail >= Detail.FUNCTION)
		{
			StackTrace stackTrace = new StackTrace(false);
			// Frame 0 is FormatMessage, frame 1 the public log method and frame 2 its caller.
			// stackDepth skips further frames; for example, 1 names the caller's caller when a
			// helper wraps the log call.
			StackFrame stackFrame = stackTrace.GetFrame(2 + stackDepth);
			if (stackFrame != null)
			{
				fullMessage += stackFrame.GetMethod().Name;
			}
			else
			{
				// GetFrame returns null past the top of the stack, so an oversized stackDepth
				// yields this marker instead of throwing.
				fullMessage += "No Frame[" + stackDepth + "]";
			}
			fullMessage += m_spacer;
		}
		return fullMessage + message;
	}

	private void WriteOutput(Level lvl, string message)
	{
		// write to log
		if ((m_output & Output.LOG) != 0)
		{
			// KGFDebug gets the owner's type name as the category, or "_NoCategory" when there is
			// no owner.
			string category = (m_owner != null) ? m_owner.GetType().Name : "_NoCategory";
			switch (lvl)
			{
			// Exceptions become Unity errors plus KGFDebug fatal entries. NORMAL falls to the
			// default info branch, and verbose text gets its "V: " prefix only in Unity's console.
			case Level.EXCEPTIONS:
				Debug.LogError(message);
				KGFDebug.LogFatal(message, category);
				break;
			case Level.ERRORS:
				Debug.LogError(message);
				KGFDebug.LogError(message, category);
				break;
			case Level.WARNINGS:
				Debug.LogWarning(message);
				KGFDebug.LogWarning(message, category);
				break;
			case Level.VERBOSE:
				Debug.Log("V: " + message);
				KGFDebug.LogDebug(message, category);
				break;
			default:
				Debug.Log(message);
				KGFDebug.LogInfo(message, category);
				break;
			}
		}
	}
}

}
