/*
 * Fetches one order synchronously through OrderProxy and exposes it as OrderInfo together with an
 * error message. ExecOperation runs the request on the calling thread, while a 200 ms timer feeds
 * a cycling progress percentage to subscribers until _execComplete is set; the next tick then
 * sends 100 and disposes the timer. OrderInfo stays null unless the proxy received an OK response
 * of the order type.
 */
using System;
using ShopLib.Proxy;
using ZenvaDor.Schema;
using ZenvaDor.Protocol;

namespace ShopLib.Operation
{
	/// <summary>
	/// 获取订单信息的操作
	/// </summary>
	public class GetOrderInfoOperation : IOperation
	{
		private System.Threading.Timer timer;
		private string _serviceUrl;
		private ServiceToken _token;
		private int _shopId;
		private string _orderid;
		/// <summary>
		/// Null until a successful response arrives; callers should test this rather than
		/// ErrorMessage to detect failure.
		/// </summary>
		private orders _orderInfo;
		private WebProxyConfig _proxyConfig;

		private System.Collections.ArrayList subscriberList =
			new System.Collections.ArrayList();

		/// <summary>
		/// Only an exception replaces this text, so when the server answers with a failed result
		/// the default message remains and OrderInfo is null.
		/// </summary>
		private string _errorMessage = Context.Current.GetResString("Operation.GetOrderInfoError");
		private bool _execComplete = false;

		public GetOrderInfoOperation(string serviceUrl, WebProxyConfig proxyConfig,
			ServiceToken token, int shopId, string orderid)
		{
			_serviceUrl = serviceUrl;
			_token = token;
			_shopId = shopId;
			_orderid = orderid;
			_proxyConfig = proxyConfig;
		}

		public orders OrderInfo
		{
			get
			{
				return _orderInfo;
			}
		}

		public string ErrorMessage
		{
			get
			{
				return _errorMessage;
			}
		}

		private int progress = 10;

		private void ReceiveOperationProgress(int percent)
		{
			foreach (IOperationSubscriber subscriber in subscriberList)
			{
				subscriber.ReceiveOperationProgress(percent);
			}
		}

		/// <summary>
		/// Timer callback: it parks the timer while it runs, reports either the final 100 or the
		/// next cycling value, and re-arms in finally unless it disposed the timer.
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
					// Below 99 the value is sent and then incremented; at 99 the bar jumps to 100
					// and restarts from 0.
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

		public void ExecOperation()
		{
			timer = new System.Threading.Timer(new System.Threading.TimerCallback(this.UpdateOperationProgress), null, 0, 200);
			try
			{
				this.ReceiveOperationProgress(progress);

				OrderProxy orderProxy = new OrderProxy(_serviceUrl, _proxyConfig, _token);
				// async is false, so the request completes before this returns and the interval
				// and timeout arguments of 0 are not used.
				orderProxy.GetOrder(_shopId, _orderid, false, 0, 0);
				// Read before checking for an exception; Orders returns null for any failure, so
				// this is safe to assign either way.
				_orderInfo = orderProxy.Orders;
				if (orderProxy.ReceiverException != null)
				{
					 _errorMessage = orderProxy.ReceiverException.Message;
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

			// Set on every path so the progress timer can finish and dispose itself.
			_execComplete = true;
		}

		public void RegisterOperationSubscriber(IOperationSubscriber subscriber)
		{
			subscriberList.Add(subscriber);
		}

		public string GetName()
		{
			return "GetOrderInfo";
		}
	}
}
