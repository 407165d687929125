using System;

namespace ShopLib.Log
{
	/// <summary>
	/// 没有任何实现的日志工具
	/// </summary>
	public class DummyAppLog:IAppLog
	{
		public DummyAppLog()
		{
		}


		#region IAppLog 成员

		/// <summary>
		/// Every IAppLog member discards its arguments, including delaySeconds and logDistinct, so
		/// nothing is ever recorded.
		/// </summary>
		public void DelayWriteException(System.Exception ex, int delaySeconds, bool logDistinct)
		{
			//do nothing
		}

		public void DelayWriteDebug(string message, int delaySeconds, bool logDistinct)
		{
			//do nothing
		}

		public void WriteException(System.Exception ex)
		{
			//do nothing
		}

		public void WriteDebug(string message)
		{
			//do nothing
		}

		public void WriteSeparator()
		{
			//do nothing
		}
		#endregion
	}
}
