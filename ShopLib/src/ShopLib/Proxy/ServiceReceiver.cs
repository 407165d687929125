using System;
using ZenvaDor.Protocol;

namespace ShopLib.Proxy
{
	/// <summary>
	/// 接收器
	/// </summary>
	public class ServiceReceiver
	{
		/// <summary>
		/// Written by the posting code, possibly on a scheduler thread. Writes take the lock; the
		/// getters do not.
		/// </summary>
		private ResponseObject _responseObject;
		private bool _isReceived = false;
		private System.Exception _innerException = null;

		public ServiceReceiver()
		{
		}

		/// <summary>
		/// 是否已经接收到响应
		/// </summary>
		public bool IsReceived
		{
			get
			{
				return _isReceived;
			}
		}

		/// <summary>
		/// 接收到的响应
		/// </summary>
		public ResponseObject Response
		{
			get
			{
				return _responseObject;
			}
		}

		/// <summary>
		/// 运行中产生的其他异常
		/// </summary>
		public System.Exception InnerException
		{
			get
			{
				return _innerException;
			}
		}

		/// <summary>
		/// 处理响应
		/// </summary>
		/// <param name="responseObject">响应对象</param>
		public void ProcessResponse(ResponseObject responseObject)
		{
			// Does not clear an earlier exception, so both may be set until Reset.
			lock (this)
			{
				_responseObject = responseObject;
				_isReceived = true;
			}
		}

		/// <summary>
		/// 处理异常
		/// </summary>
		/// <param name="ex">异常信息</param>
		public void ProcessException(System.Exception ex)
		{
			lock (this)
			{
				_innerException = ex;
				// A failure also marks the receiver as received, so callers must check
				// InnerException as well as IsReceived.
				_isReceived = true;
			}
		}

		/// <summary>
		/// 重置接收器状态
		/// </summary>
		public void Reset()
		{
			// Clears all three fields together, so no state from the previous request survives
			// into the next.
			lock (this)
			{
				this._responseObject = null;
				this._isReceived = false;
				this._innerException = null;
			}
		}
	}
}
