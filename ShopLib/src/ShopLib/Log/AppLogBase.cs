/*
 * Appends ERROR and DEBUG entries to one text file per day under a configured directory, and
 * offers throttled variants that hold back repeated entries. Every entry goes through Write, which
 * asks GetLogFile for today's file and appends one line of the form "TYPE: [time] message".
 * GetLogFile creates the directory, and the day's file with a title header, on first use. Debug
 * entries and separators are written only when debug logging was switched on at construction. The
 * last-write times used for throttling are static, so all instances share them, while the
 * last-seen messages belong to each instance.
 */
using System;
using System.IO;

namespace ShopLib.Log
{
	/// <summary>
	/// 应用程序日志类。
	/// </summary>
	public class AppLogBase : IAppLog
	{
		private string _logTitle;
		private string _logpath;

		/// <summary>
		/// Last exception message written in distinct mode; DelayWriteException compares new
		/// messages against it to decide whether to bypass the delay.
		/// </summary>
		private string _lastExceptionMessage = string.Empty;
		private string _lastDebugMessage = string.Empty;
		/// <summary>
		/// Static, so a throttled write from any AppLogBase instance restarts the delay window for
		/// every other instance of the same kind.
		/// </summary>
		private static DateTime _lastLogDebugTime = DateTime.MinValue;
		private static DateTime _lastLogErrorTime = DateTime.MinValue;

		private bool _logDebug = false;

		/// <summary>
		/// 初始化 AppLogBase 新实例。
		/// </summary>
		/// <param name="logTitle">日志标题。</param>
		/// <param name="logpath">日志存放位置。</param>
		/// <param name="logDebug">是否记录调试信息。</param>
		public AppLogBase(string logTitle, string logpath, bool logDebug)
		{
			_logTitle = logTitle;
			_logpath = logpath;
			_logDebug = logDebug;
		}

		/// <summary>
		/// Maps the entry type to its line prefix; any other value yields an empty prefix, so the
		/// line starts with ": [".
		/// </summary>
		private static string GetAppLogTypeDescription(AppLogType type)
		{
			switch (type)
			{
				case AppLogType.ERROR:
					return "ERROR";
				case AppLogType.DEBUG:
					return "DEBUG";
				default:
					return "";
			}
		}

		#region IAppLog 成员

		public virtual void DelayWriteException(System.Exception ex, int delaySeconds, bool logDistinct)
		{
			// A message that differs from the last one is written at once and restarts the window.
			// Example: A, A, B within a few seconds writes the first A, drops the second A unless
			// delaySeconds has passed, and writes B immediately.
			if (logDistinct && ex.Message != _lastExceptionMessage) //新的错误信息
			{
				_lastExceptionMessage = ex.Message;
				AppLogBase._lastLogErrorTime = DateTime.Now;
				this.WriteException(ex);
				return;
			}

			// Repeated message, or logDistinct false: the entry is written only when strictly more
			// than delaySeconds have passed. With 300, a call 299 seconds after the last throttled
			// write is dropped and one at 301 seconds is written.
			if ((DateTime.Now - AppLogBase._lastLogErrorTime).TotalSeconds > delaySeconds) //写入新的条目
			{
				AppLogBase._lastLogErrorTime = DateTime.Now;
				this.WriteException(ex);
			}
		}

		public virtual void DelayWriteDebug(string message, int delaySeconds, bool logDistinct)
		{
			// With debug logging off the whole method does nothing, so neither the last message
			// nor the timestamp changes.
			if (_logDebug)
			{
				if (logDistinct && message != _lastDebugMessage) //新的调试信息
				{
					_lastDebugMessage = message;
					AppLogBase._lastLogDebugTime = DateTime.Now;
					this.WriteDebug(message);
					return;
				}

				if ((DateTime.Now - AppLogBase._lastLogDebugTime).TotalSeconds > delaySeconds) //写入新的条目
				{
					AppLogBase._lastLogDebugTime = DateTime.Now;
					this.WriteDebug(message);
				}
			}
		}

		public virtual void WriteException(System.Exception ex)
		{
			// The message and stack trace go on separate lines within one entry; direct calls like
			// this do not touch the throttling timestamp.
			this.Write(AppLogType.ERROR, ex.Message + "\r\n" + ex.StackTrace);
		}

		public virtual void WriteDebug(string message)
		{
			if (_logDebug)
				this.Write(AppLogType.DEBUG, message);
		}

		#endregion

		/// <summary>
		/// Opens the file in append mode for each entry and closes it in finally; every exception,
		/// including one from GetLogFile, is swallowed so logging never fails the caller.
		/// </summary>
		private void Write(AppLogType type, string message)
		{
			try
			{
				StreamWriter sw = new StreamWriter(GetLogFile(), true);
				try
				{
					sw.WriteLine(GetAppLogTypeDescription(type) + ": [" + DateTime.Now.ToString() + "] " + message);
				}
				finally
				{
					sw.Close();
				}
			}
			catch
			{ }
		}

		/// <summary>
		/// Separators follow the debug switch, not the error path, and failures are swallowed just
		/// as in Write.
		/// </summary>
		public void WriteSeparator()
		{
			if (_logDebug)
			{
				try
				{
					StreamWriter sw = new StreamWriter(GetLogFile(), true);
					try
					{
						sw.WriteLine("--------------------------------------------------------------------------------------------------");
					}
					finally
					{
						sw.Close();
					}
				}
				catch
				{ }
			}
		}

		private string GetLogFile()
		{
			if (!System.IO.Directory.Exists(_logpath))
				System.IO.Directory.CreateDirectory(_logpath);

			// The file name is the local date as eight digits followed by .log, so entries roll
			// over to a new file at local midnight.
			string logfile = Path.Combine(_logpath, DateTime.Now.ToString("yyyyMMdd") + ".log");

			// The header (title plus star line) is written only when the file is new, so it
			// appears once at the top of each day's file.
			if (!System.IO.File.Exists(logfile))
			{
				StreamWriter sw = new StreamWriter(logfile, true);
				sw.WriteLine(_logTitle);
				sw.WriteLine("**************************************************************************************************");
				sw.Close();
			}

			return logfile;
		}
	}
}
