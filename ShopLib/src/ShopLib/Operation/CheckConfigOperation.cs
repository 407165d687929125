/*
 * Checks configured credentials by running one synchronous login through LoginProxy, then records
 * success and the returned shop ID, or an error message. While ExecOperation runs, a timer fires
 * every 200 ms on pool threads and pushes an advancing percentage to the registered subscribers,
 * so they see movement during the blocking call. Once _execComplete is set, the next tick reports
 * 100 and disposes the timer. Subscribers should be registered before ExecOperation, because
 * progress is reported from the first moment, both from the calling thread and from timer threads.
 */
using System;
using ShopLib.Proxy;

namespace ShopLib.Operation
{
	/// <summary>
	/// 检查配置项是否正确
	/// </summary>
	public class CheckConfigOperation : IOperation
	{
		private int _loginas;
		private string _loginname;
		private string _passwdmd5;
		private string _serviceUrl;
		private System.Threading.Timer timer;
		private ZenvaDor.Protocol.ServiceToken _token;
		private ShopLib.Proxy.WebProxyConfig _proxyConfig;

		private System.Collections.ArrayList subscriberList =
			new System.Collections.ArrayList();

		private bool _execComplete = false;
		/// <summary>
		/// Preset failure text, looked up when the object is constructed; it survives only if none
		/// of the branches in ExecOperation replaces it.
		/// </summary>
		private string _errorMessage = Context.Current.GetResString("Operation.CheckConfigError");
		private bool _checkOk = false;
		private int _shopId = 0;

		public CheckConfigOperation(string serviceUrl, WebProxyConfig proxyConfig,
			ZenvaDor.Protocol.ServiceToken token, int loginas, string loginname,
			string passwdmd5)
		{
			_serviceUrl = serviceUrl;
			_token = token;
			_loginas = loginas;
			_loginname = loginname;
			_passwdmd5 = passwdmd5;
			_proxyConfig = proxyConfig;
		}

		#region IOperation 成员

		public string ErrorMessage
		{
			get
			{
				return _errorMessage;
			}
		}

		public bool CheckOK
		{
			get
			{
				return _checkOk;
			}
		}

		public int ShopID
		{
			get
			{
				return _shopId;
			}
		}

		/// <summary>
		/// Next percentage to report; the first value, 10, is also sent once directly from
		/// ExecOperation.
		/// </summary>
		private int progress = 10;

		private void ReceiveOperationProgress(int percent)
		{
			foreach (IOperationSubscriber subscriber in subscriberList)
			{
				subscriber.ReceiveOperationProgress(percent);
			}
		}

		/// <summary>
		/// The timer is parked first so that ticks do not overlap while subscribers run; the
		/// finally re-arms it at 200 ms unless this tick disposed it and set it to null.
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
					// Example: progress 98 sends 98 and becomes 99; the next tick sends 100, then
					// 0, leaving 1, so the bar wraps around instead of stalling.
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

		public string GetName()
		{
			return "CheckConfigOperation";
		}

		public void ExecOperation()
		{
			// A due time of 0 makes the first tick fire immediately, so subscribers may receive
			// that tick alongside the direct report below.
			timer = new System.Threading.Timer(new System.Threading.TimerCallback(this.UpdateOperationProgress), null, 0, 200);
			try
			{
				this.ReceiveOperationProgress(progress);


				LoginProxy loginProxy = new LoginProxy(_serviceUrl, _proxyConfig, _token);
				loginProxy.Login(_loginas, _loginname, _passwdmd5, false);
				// LoginOK requires an OK result with a shop ID above zero, so a server-accepted
				// login with shop ID 0 falls through to the error branches.
				if (loginProxy.LoginOK)
				{
					_checkOk = true;
					_shopId = loginProxy.ShopID;
				}
				else if (loginProxy.ReceiverException != null)
				{
					_errorMessage = loginProxy.ReceiverException.Message;
				}
				else
				{
					_errorMessage = Context.Current.GetResString("Operation.LoginError");
				}
			}
			catch (Exception ex)
			{
				_errorMessage = ex.Message;
				Context.Current.AppLog.WriteException(ex);
			}
			catch
			{
				Context.Current.AppLog.WriteException(new ApplicationException("unknow error"));
			}

			// Set on every path, including after a caught exception, so the timer can always
			// finish with 100 and release itself.
			_execComplete = true;

			Context.Current.AppLog.WriteDebug("Check Config Result:" + _checkOk.ToString());
		}

		public void RegisterOperationSubscriber(IOperationSubscriber subscriber)
		{
			subscriberList.Add(subscriber);
		}

		#endregion
	}
}
