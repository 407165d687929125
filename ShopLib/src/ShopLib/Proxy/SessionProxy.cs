/*
 * Calls the session API to obtain a redirect session ID for a shop, either on the calling thread
 * or on a one-shot scheduler thread. GetSessionID resets the shared receiver before posting, and
 * SessionID reads the result from it, returning an empty string until an OK response has arrived.
 */
using ZenvaDor.Protocol;

namespace ShopLib.Proxy
{
	/// <summary>
	/// Session相关API的代理
	/// </summary>
	public class SessionProxy : ProxyBase
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="serviceUrl">公共API的url</param>
		/// <param name="proxyConfig">使用代理时的代理服务器配置</param>
		/// <param name="token">Token类</param>
		public SessionProxy(string serviceUrl, WebProxyConfig proxyConfig, ServiceToken token):base(serviceUrl, proxyConfig, token)
		{
		}

		/// <summary>
		/// 返回获取的SessionID
		/// </summary>
		public string SessionID
		{
			get
			{
				if (_receiver.IsReceived)
				{
					// The cast relies on GetSessionID resetting the receiver, so any response held
					// here comes from the session request.
					GetRedirectSessionID_ResponseObject retObject = (GetRedirectSessionID_ResponseObject)_receiver.Response;
					if (retObject != null && retObject.ResultOK)
					{
						return retObject.MainData.SessionID;
					}
				}

				// An empty string, never null, covers no response yet, a failed result and an
				// exception alike.
				return string.Empty;
			}
		}

		/// <summary>
		/// 获取SessionID
		/// </summary>
		/// <param name="shopId">店铺ID</param>
		/// <param name="async">是否异步方式</param>
		public void GetSessionID(int shopId, bool async)
		{
			// Ends any earlier asynchronous run before resetting, so its thread cannot write an
			// old result into the cleared receiver.
			EndAsync();
			_receiver.Reset();

			GetRedirectSessionID_RequestObject sessionIDObject = new GetRedirectSessionID_RequestObject();
			sessionIDObject.ClientID = _token.ClientID;
			sessionIDObject.Token = _token;
			sessionIDObject.MainData.ShopID = shopId;

			HttpPostService httpObject = new HttpPostService(this._serviceUrl, sessionIDObject, _receiver, _proxyConfig);

			if (async)
			{
				_schd.BeginTaskOnce(new System.Threading.ThreadStart(httpObject.ExecWebService));
			}
			else
			{
				httpObject.ExecWebService();
			}
		}
	}
}
