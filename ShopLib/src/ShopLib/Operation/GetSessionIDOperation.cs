/*
 * Obtains a redirect session ID for a shop through one synchronous SessionProxy call and exposes
 * it as SessionID. A 200 ms timer reports cycling progress to subscribers until _execComplete is
 * set, then sends 100 and disposes itself. Unlike the other operations here, caught exceptions
 * only set ErrorMessage and are not written to the application log.
 */
using System;
using ShopLib.Proxy;
using ZenvaDor.Protocol;

namespace ShopLib.Operation
{
	/// <summary>
	/// 获取SessionID的操作
	/// </summary>
	public class GetSessionIDOperation : IOperation
	{
		private System.Threading.Timer timer;
		/// <summary>
		/// Empty string when the proxy got no OK response, but null if an exception escaped before
		/// the assignment in ExecOperation.
		/// </summary>
		private string _sid;
		private string _serviceUrl;
		private ServiceToken _token;
		private int _shopId;
		private WebProxyConfig _proxyConfig;

		public string SessionID
		{
			get
			{
				return _sid;
			}
		}

		public string ErrorMessage
		{
			get
			{
				return _errorMessage;
			}
		}

		private System.Collections.ArrayList subscriberList =
			new System.Collections.ArrayList();

		private bool _execComplete = false;
		/// <summary>
		/// Stays unchanged when the server returns a failed result, because only an exception
		/// overwrites it; an empty SessionID is the reliable failure signal.
		/// </summary>
		private string _errorMessage = Context.Current.GetResString("Operation.ValidateFailture");
		private int progress = 10;

		public GetSessionIDOperation(string serviceUrl,
			WebProxyConfig proxyConfig,
			ServiceToken token,
			int shopId)
		{
			_serviceUrl = serviceUrl;
			_token = token;
			_shopId = shopId;
			_proxyConfig = proxyConfig;
		}

		private void ReceiveOperationProgress(int percent)
		{
			foreach (IOperationSubscriber subscriber in subscriberList)
			{
				subscriber.ReceiveOperationProgress(percent);
			}
		}

		/// <summary>
		/// Parks the timer while subscribers are notified, then re-arms it in finally unless
		/// completion disposed it.
		/// </summary>
		private void UpdateOperationProgress(object state)
		{
			try
			{
				if (timer != null)
				{
					//设置为永远不触发
					timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
				}

				if (_execComplete)
				{
					ReceiveOperationProgress(100);
					if (timer != null)
					{
						timer.Dispose();
						timer = null;
					}
				}
				else
				{
					// Example: at 98 the tick sends 98; at 99 it sends 100 and then 0, and
					// counting resumes from 1.
					if (progress < 99)
					{
						this.ReceiveOperationProgress(progress++);
					}
					else
					{
						this.ReceiveOperationProgress(100);
						progress = 0;
						this.ReceiveOperationProgress(progress++);
					}
				}
			}
			finally
			{
				if (timer != null)
				{
					//继续等待触发
					timer.Change(200, 200);
				}
			}
		}

		#region IOperation 成员


		public string GetName()
		{
			return "GetSessionIDOperation";
		}

		public void ExecOperation()
		{
			timer = new System.Threading.Timer(new System.Threading.TimerCallback(this.UpdateOperationProgress), null, 0, 200);
			try
			{
				this.ReceiveOperationProgress(progress);

				SessionProxy sessionProxy = new SessionProxy(_serviceUrl, _proxyConfig, _token);
				// Synchronous call, so _sid can be read right after it returns.
				sessionProxy.GetSessionID(_shopId, false);
				_sid = sessionProxy.SessionID;
				if (sessionProxy.ReceiverException != null)
				{
					_errorMessage = sessionProxy.ReceiverException.Message;
				}
			}
			catch (Exception ex)
			{
				// There is no catch-all here, but the progress timer still stops because
				// _execComplete is set below on both paths.
				_errorMessage = ex.Message;
			}

			_execComplete = true;
		}

		public void RegisterOperationSubscriber(IOperationSubscriber subscriber)
		{
			subscriberList.Add(subscriber);
		}
		#endregion
	}
}
