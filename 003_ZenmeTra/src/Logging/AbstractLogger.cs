/*
 * Builds one log file path from the process start time under the Windows log directory and appends
 * each message to it as a UTF-8 line, reopening the file for every write.
 */
using System;
using System.IO;
using System.Text;

namespace ZenmeTra.Logging
{
	public abstract class AbstractLogger
	{
		protected static string FILENAME_PREFIX = "App_";
		protected const string FILENAME_FORMAT = "{0:yyyy_MM_dd__HH_mm_ss}";
		protected static string MESSAGE_PREFIX = "QX";
		protected const string DATE_TIME_LOG_PREFIX_FORMAT = "{0:yyyy-MM-dd HH:mm:ss}";
		protected static string EXT = ".log";

		/// <summary>
		/// Static, so it is set once per process and every logger built with the current prefix and
		/// extension writes to the same file.
		/// </summary>
		protected static DateTime applicationStartTime = DateTime.Now;

		public static DateTime StartTime
		{
			get { return applicationStartTime; }
		}

		protected string filename;

		protected AbstractLogger()
		{
			Directory.CreateDirectory(PathDefinitions.PATH_WIN_LOGS);
			filename = PathDefinitions.PATH_WIN_LOGS+FILENAME_PREFIX + string.Format(FILENAME_FORMAT, StartTime) + EXT;
		}

		public virtual void initialize(string initmessage=null)
		{
			if (initmessage != null)
			{
				logToFile(initmessage);
			}
		}
		
		protected virtual void logToFile(string msg)
		{
			// Passing true appends, so lines written earlier in this run are kept.
			StreamWriter log = new StreamWriter(filename, true, Encoding.UTF8);
			log.WriteLine(msg);
			log.Flush();
			log.Close();
		}
	}
}
