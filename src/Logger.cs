/*
 * Writes timestamped, level-prefixed lines to text files in the current directory. A temporary
 * log, cleared on construction, receives every non-None event, while the main log receives only
 * events that pass the configured level. When no source is given, the calling method's name is
 * read from the stack, and SaveToTextFile writes contents to numbered temp files.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace DorraLix
{
	public class Logger
	{
// ReSharper disable InconsistentNaming
		private const String INFOPREFIX = "  Information!\t";
		private const String WARNINGPREFIX = "  Warning!\t";
		private const String ERRORPREFIX = "  Error!\t";
		private const String TRACEPREFIX = "  Trace!\t";
//ReSharper restore InconsistentNaming

		private LoggingEventLevel m_EventLevelsToLog = LoggingEventLevel.Error;
        
		public LoggingEventLevel EventLevelsToLog
		{
			get { return m_EventLevelsToLog; }
		}

		/// <summary>
		/// A level above Error or below None turns filtered logging off by storing None.
		/// </summary>
		public Logger(LoggingEventLevel pLogLevel)
		{
			FileManager.Delete("tempLog.txt");
			if (pLogLevel > LoggingEventLevel.Error || pLogLevel < LoggingEventLevel.None)
			{
				m_EventLevelsToLog = LoggingEventLevel.None;
			}
			else
			{
				m_EventLevelsToLog = pLogLevel;
			}
		}

    /// <summary>
    /// Frame skip+1 skips this method's own frame. Method text such as "Void Log(System.String)" is
    /// cut before '(' and after the last space, leaving "Log". The line number is 0 without debug
    /// symbols, and on an exception method becomes null.
    /// </summary>
    public void GetCodeInfo(int skip, ref String method, ref int line)
    {
      StackFrame oStckFrm = new StackFrame(skip+1, true);

      try
      {
        line = oStckFrm.GetFileLineNumber();
      }
			catch (Exception)
      {
        line = -1;
      }

			try
			{
				method = oStckFrm.GetMethod().ToString();
				method = method.Substring(0, method.IndexOf('('));
				method = method.Substring(method.LastIndexOf(' ') + 1);
			}
			catch (Exception)
			{
				method = null;
			}
    }

		/// <summary>
		/// Adds one for its own frame, so skip 1 from Log resolves to Log's caller.
		/// </summary>
		public void GetCodeInfo(int skip, ref String method)
		{
			int line = 0;
			GetCodeInfo(skip + 1, ref method, ref line);
		}

		/// <summary>
		/// Log.txt gets the line only when neither level is None, the event is not
		/// ConfidentialError, and it is at least EventLevelsToLog. Returns that write's ReturnCode
		/// as an int, otherwise 0.
		/// </summary>
		public int Log(String source, LoggingEventLevel eventLevel, String message)
		{
			String strLogLine = System.DateTime.Now.ToLongTimeString();
			if (source == "")
			{
				GetCodeInfo(1, ref source);
			}
			switch (eventLevel)
			{
				case LoggingEventLevel.None:
					return 0;
				case LoggingEventLevel.ConfidentialError:
				case LoggingEventLevel.Error:
					strLogLine = strLogLine + ERRORPREFIX + source + "\t" + message;
					break;
				case LoggingEventLevel.OverrideAsInformation:
				case LoggingEventLevel.Information:
					strLogLine = strLogLine + INFOPREFIX + source + "\t" + message;
					break;
				case LoggingEventLevel.OverrideAsWarning:
				case LoggingEventLevel.Warning:
					strLogLine = strLogLine + WARNINGPREFIX + source + "\t" + message;
					break;
				case LoggingEventLevel.Trace:
					strLogLine = strLogLine + TRACEPREFIX + source + "\t" + message;
					break;
			}
			FileManager.Write("tempLog.txt", ReadWriteMode.Line | ReadWriteMode.Append, strLogLine);

			if ((EventLevelsToLog != LoggingEventLevel.None) && (eventLevel != LoggingEventLevel.None) &&
				(eventLevel != LoggingEventLevel.ConfidentialError) && (eventLevel >= EventLevelsToLog))
			{
				return (int) WriteLogLine(strLogLine);
			}
			return 0;
		}

		public void LogWithStackTrace(object caller, String source, Exception e)
		{
			// The split puts the innermost frame first; when it already names the caller's type
			// and source, the trace is left out.
			String strStackTrace = e.StackTrace.Trim();
			String[] arrTrace = strStackTrace.Split(new String[] { "at " }, StringSplitOptions.RemoveEmptyEntries);
			if (arrTrace.Length > 0)
			{
				String strFirstSource = arrTrace[0].Trim();
				if (strFirstSource.StartsWith(caller.GetType().Namespace + "." + caller.GetType().Name + "." + source)) //Avoid repeating the source
				{
					this.Log(source, LoggingEventLevel.Error, e.Message);
					return;
				}
			}
			this.Log(source, LoggingEventLevel.Error, e.Message + ". StackTrace: " + e.StackTrace);
		}


		/// <summary>
		/// Writes straight to Log.txt, skipping tempLog.txt, and always returns 0.
		/// </summary>
		public int LineFeedAndDateLogFile()
		{
			if (EventLevelsToLog > LoggingEventLevel.None)
			{
				WriteLogLine(String.Empty);
				WriteLogLine(DateTime.Now.ToShortDateString());
			}
			return 0;
		}

		private ReturnCode WriteLogLine(String line)
		{
			return FileManager.Write("Log.txt", ReadWriteMode.Line | ReadWriteMode.Append, line);
		}

		/// <summary>
		/// With temp-00.txt and temp-03.txt present, writes temp-04.txt; with none, or after
		/// replace deletes them, writes temp-00.txt.
		/// </summary>
		internal String SaveToTextFile(String contents, Boolean replace)
		{
			String tempFileName = "temp-";
			if (replace) { FileManager.DeleteMultiple(tempFileName, "*.txt"); }
			int iMaxFileNumerator = FileManager.GetMaxFileNumeratorOfMultipleFiles(tempFileName, "*.txt");
			if (iMaxFileNumerator == -1)
			{
				iMaxFileNumerator = 0;
			}
			else
			{
				iMaxFileNumerator++;
			}
			String tempFileWithNumber = "temp-" + iMaxFileNumerator.ToString("00") + ".txt";
			FileManager.Write(tempFileWithNumber, ReadWriteMode.All, contents);
			return tempFileWithNumber;
		}
	}
}
