/*
 * Wraps two order API calls that share one receiver: CheckNewOrder asks for new order IDs since a
 * given time, and GetOrder fetches a single order. Each call first ends any running task and
 * resets the receiver. It then either posts once on the calling thread or has the scheduler repeat
 * the post at an interval with a per-run timeout. Repeated runs write into the same receiver
 * without resetting it, so Orders always reflects the latest response.
 */
using System;
using ZenvaDor.Schema;
using ZenvaDor.Protocol;
using ShopLib.Util;

namespace ShopLib.Proxy
{
	/// <summary>
	/// 订单API的代理
	/// </summary>
	public class OrderProxy : ProxyBase
	{
		/// <summary>
		/// Set only by GetOrder; CheckNewOrder leaves it at the previous order ID.
		/// </summary>
		private string _orderid;

		public string OrderIdOfReceiving
		{
			get
			{
				return _orderid;
			}
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="serviceUrl">公共API的url</param>
		/// <param name="proxyConfig">使用代理时的代理服务器配置</param>
		/// <param name="token">Token类</param>
		public OrderProxy(string serviceUrl, WebProxyConfig proxyConfig, ServiceToken token):base(serviceUrl, proxyConfig, token)
		{
		}

		/// <summary>
		/// 获取订单信息，如果没有成功接收则返回null
		/// </summary>
		public orders Orders
		{
			get
			{
				// A type test rather than a cast, so after CheckNewOrder, or before any response,
				// this returns null instead of throwing.
				if (_receiver.Response is GetOrderInfo_ResponseObject)
				{
					GetOrderInfo_ResponseObject resp = (GetOrderInfo_ResponseObject)_receiver.Response;
					if (resp != null && resp.ResultOK)
					{
						return resp.MainData.OrderData;
					}
				}

				return null;
			}
		}

		/// <summary>
		/// 检查是否有订单更新API
		/// </summary>
		/// <param name="shopId">店铺ID</param>
		/// <param name="lastCheckTime">最后一次检测时间</param>
		/// <param name="async">是否异步方式</param>
		/// <param name="intervalSeconds">请求间隔</param>
		/// <param name="timeoutSeconds">请求超时时间</param>
		public void CheckNewOrder(int shopId, DateTime lastCheckTime, bool async, 
			int intervalSeconds, int timeoutSeconds)
		{
			EndAsync();
			_receiver.Reset();
			// New
			GetNewOrderID_RequestObject newOrderObject = new GetNewOrderID_RequestObject();
			newOrderObject.ClientID = _token.ClientID;
			newOrderObject.Token = _token;
			newOrderObject.MainData.ShopID = shopId;
			// The last check time is sent as a second count produced by Utils.DateTimeToSeconds.
			newOrderObject.MainData.TimeID = Utils.DateTimeToSeconds(lastCheckTime);

			HttpPostService httpObject = new HttpPostService(this._serviceUrl, newOrderObject, _receiver, _proxyConfig);
			if (async)
			{
				// The scheduler starts a new post once the previous one has finished and more than
				// intervalSeconds have passed, and aborts any post that runs longer than
				// timeoutSeconds.
				_schd.BeginTaskInterval(new System.Threading.ThreadStart(httpObject.ExecWebService), 
					intervalSeconds, timeoutSeconds);
			}
			else
			{
				httpObject.ExecWebService();
			}
		}

		/// <summary>
		/// 获取订单信息
		/// </summary>
		/// <param name="shopId">店铺ID</param>
		/// <param name="orderid">订单ID</param>
		/// <param name="async">是否异步方式</param>
		/// <param name="intervalSeconds">请求间隔</param>
		/// <param name="timeoutSeconds">请求超时时间</param>
		public void GetOrder(int shopId, string orderid, bool async, int intervalSeconds, int timeoutSeconds)
		{
			EndAsync();
			_receiver.Reset();
			// Get
			GetOrderInfo_RequestObject getOrderObject = new GetOrderInfo_RequestObject();
			getOrderObject.ClientID = _token.ClientID;
			getOrderObject.Token = _token;
			getOrderObject.MainData.ShopID = shopId;
			getOrderObject.MainData.OrderID = orderid;

			// Recorded before sending so that OrderIdOfReceiving can be read while an asynchronous
			// run is still in progress.
			_orderid = orderid;

			HttpPostService httpObject = new HttpPostService(this._serviceUrl, getOrderObject, _receiver, _proxyConfig);
			if (async)
			{
				_schd.BeginTaskInterval(new System.Threading.ThreadStart(httpObject.ExecWebService), 
					intervalSeconds, timeoutSeconds);
			}
			else
			{
				// Synchronous path: the interval and timeout arguments are ignored and the
				// receiver is filled before this returns.
				httpObject.ExecWebService();
			}
		}
	}
}
