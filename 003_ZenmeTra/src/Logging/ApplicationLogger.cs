/*
 * Keeps one lazily created logger and one static threshold level shared by all callers; log
 * compares each message's level with the threshold, then formats accepted messages and hands them
 * to the base class's logToFile. The threshold can be set by enum, by name or by integer.
 */
using System;
using System.Linq;
using System.Diagnostics;


namespace ZenmeTra.Logging
{
	public class ApplicationLogger : AbstractLogger
	{
		/// <summary>
		/// Application logger debugging level, from extremely verbose to error
		/// </summary>
		public enum DebugLevel
		{
			Off = 0,
			FatalError = 1,
			Error = 2,
			Warning,
			Info,
			Debug,
			Verbose,
			All,
			Editor,
			EditorWarning,
			EditorError,
			// The names that the Unity library logs with: its levels that have a counterpart here
			// point at it; critical and alert pass every threshold but Off; NOTICE, between warning
			// and info, is Warning (a notice threshold drops info, debug and verbose messages) and
			// Normal, an ordinary message, is Info, for config files store the existing numbers;
			// CMD stays above them all. Their place here keeps the names that ToString prints.
			NONE = Off,
			FATAL = FatalError,
			ERROR = Error,
			WARNING = Warning,
			NOTICE = Warning,
			Normal = Info,
			INFO = Info,
			DEBUG = Debug,
			ALL = All,
			CRIT = -1,
			ALERT = -2,
			CMD = 13
		};

		/// <summary>
		/// Static, so every instance shares it; the Info default drops Debug and Verbose messages
		/// until raised.
		/// </summary>
		protected static ApplicationLogger.DebugLevel currentDebugLevel = ApplicationLogger.DebugLevel.Info;
		public static ApplicationLogger.DebugLevel CurrentDebugLevel
		{
			get 
			{ 
				return ApplicationLogger.currentDebugLevel;
			}
			set
			{
				currentDebugLevel = value;
			}
		}


		protected static ApplicationLogger instance;
		public static ApplicationLogger Instance
		{
			get
			{
				// Created on first access; later calls return the same object.
				if (instance == null)
				{
					instance = new ApplicationLogger();
				}
				return instance;
			}
		}

		/// <summary>
		/// If the singleton instance has been instantiated.
		///  </summary>
		public static bool hasInstantiated()
		{
			if (instance != null)
			{
				return true;
			}
			return false;
		}


		public static void setCurrentDebugLevel(string l)
		{
			l = l.ToLower();
			// Names "all" and any starting with "editor" are refused, so only Off through Verbose
			// can be set by name; Enum.Parse ignores case and throws on unknown names.
			if (l == "all" || l.StartsWith("editor"))
			{
				throw new Exception("No Such Debug Level");
			}
			CurrentDebugLevel = (ApplicationLogger.DebugLevel) Enum.Parse(typeof(ApplicationLogger.DebugLevel),l,true);
		}

		public static void setCurrentDebugLevel(int l)
		{

			// Values above All are clamped, e.g. 12 becomes All (7); negative values pass through
			// unchanged.
			if (l > (int) ApplicationLogger.DebugLevel.All)
			{
				l = (int) ApplicationLogger.DebugLevel.All;
			}
			CurrentDebugLevel = (ApplicationLogger.DebugLevel) l;
		}

		public override void initialize(string initmessage = null)
		{
			if (initmessage != null)
			{
				// All bypasses the threshold, so the message is written even when the level is
				// Off.
				log(ApplicationLogger.DebugLevel.All, initmessage);
			}
		}

		[Conditional("VS_DEBUG_CSHARP")]
		protected void logVisualStudio(ApplicationLogger.DebugLevel lvl, string msg)
		{
		}

		protected void logToFileWin(ApplicationLogger.DebugLevel lvl, string msg)
		{
			// The level name is upper-cased, e.g. "[prefix] [WARNING] - [time]: msg".
			string text = "[" + AbstractLogger.MESSAGE_PREFIX + "]" + " [" + lvl.ToString().ToUpper() + "]" + " - [" + string.Format(DATE_TIME_LOG_PREFIX_FORMAT, DateTime.Now) + "]" + ": " + msg;
			logToFile(text);
		}

		public virtual void log(ApplicationLogger.DebugLevel lvl, string msg)
		{
			// Accepts All, or any level numerically at or below a non-Off threshold: with Info
			// (4), Warning (3) is written and Debug (5) dropped.
			if (lvl != ApplicationLogger.DebugLevel.All && (currentDebugLevel == ApplicationLogger.DebugLevel.Off || currentDebugLevel < lvl))
			{
				return;
			}
			logToFileWin(lvl, msg);
		}

		public void fatalError(string msg)
		{
			log(ApplicationLogger.DebugLevel.FatalError, msg);
		}

		public void error(string msg)
		{
			log(ApplicationLogger.DebugLevel.Error, msg);
		}

		public void warning(string msg)
		{
			log(ApplicationLogger.DebugLevel.Warning, msg);
		}

		public void info(string msg)
		{
			log(ApplicationLogger.DebugLevel.Info, msg);
		}

		public void debug(string msg)
		{
			log(ApplicationLogger.DebugLevel.Debug, msg);
		}

		public void verbose(string msg)
		{
			log(ApplicationLogger.DebugLevel.Verbose, msg);
		}
	}
}
