// Stand-in for the host's logging library (GfiLogging): each entry goes to the host's log file,
// Host.log beside Host.exe, and to stderr.
using System;
using System.IO;

namespace GfiLogging
{
	public enum GFILogType { Error, Detail }

	public class GFILog
	{
		public static void LogEntry(GFILogType p_logType, string p_strFormat, params object[] p_args)
		{
			// Most callers pass an exception's message as the format, so it is formatted only when
			// arguments are given.
			string strLine = DateTime.Now.ToString("s") + " " + p_logType + ": " +
				(p_args != null && p_args.Length > 0 ? string.Format(p_strFormat, p_args) : p_strFormat);
			Console.Error.WriteLine(strLine);
			try
			{
				File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Host.log"), strLine + Environment.NewLine);
			}
			catch (IOException)
			{
			}
		}
	}
}
