/*
 * Defines the logging contract: immediate exception and debug entries, delayed variants that take
 * a delay in seconds and a distinct flag, and separator lines.
 */
namespace ShopLib.Log
{
	/// <summary>
	/// 日志类型
	/// </summary>
	public enum AppLogType
	{
		ERROR,
		DEBUG
	}

	/// <summary>
	/// 应用程序日志接口
	/// </summary>
	public interface IAppLog
	{
		void DelayWriteException(System.Exception ex, int delaySeconds, bool logDistinct);
		void DelayWriteDebug(string message, int delaySeconds, bool logDistinct);
		void WriteException(System.Exception ex);
		void WriteDebug(string message);
		void WriteSeparator();
	}
}
