/*
 * Calls the login API: builds a login request from the token and the credentials, posts it through
 * HttpPostService either on the calling thread or on a one-shot scheduler thread, and reads the
 * outcome from the inherited receiver. LoginOK and ShopID report false and 0 until a response has
 * arrived, so asynchronous callers must wait, for example until IsRunning turns false, before
 * reading them.
 */
using ZenvaDor.Protocol;

namespace ShopLib.Proxy
{
	/// <summary>
	/// 登陆API的代理
	/// </summary>
	public class LoginProxy : ProxyBase
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="serviceUrl">公共API的url</param>
		/// <param name="proxyConfig">使用代理时的代理服务器配置</param>
		/// <param name="token">Token类</param>
		public LoginProxy(string serviceUrl, WebProxyConfig proxyConfig, ServiceToken token):base(serviceUrl, proxyConfig, token)
		{
		}

		/// <summary>
		/// 是否成功登陆
		/// </summary>
		public bool LoginOK
		{
			get
			{
				// The cast assumes a login response, which holds because Login resets the receiver
				// before each request it sends.
				if (_receiver.IsReceived)
				{
					Login_ResponseObject retObject = (Login_ResponseObject)_receiver.Response;
					// An OK result with shop ID 0 still counts as a failed login.
					return retObject != null && retObject.ResultOK && retObject.MainData.ShopID > 0;
				}

				return false;
			}
		}

		/// <summary>
		/// 获取登陆获得的店铺ID
		/// </summary>
		public int ShopID
		{
			get
			{
				if (_receiver.IsReceived)
				{
					Login_ResponseObject retObject = (Login_ResponseObject)_receiver.Response;
					if (retObject != null && retObject.ResultOK)
					{
						// Unlike LoginOK, this returns the ID whenever the result is OK, even when
						// it is 0 or negative.
						return retObject.MainData.ShopID;
					}
				}

				return 0;
			}
		}

		/// <summary>
		/// 登陆API
		/// </summary>
		/// <param name="loginAs">登陆方式</param>
		/// <param name="loginName">登陆用户名</param>
		/// <param name="pwdmd5">登陆密码的md5摘要</param>
		/// <param name="async">是否异步方式调用API</param>

		public void Login(int loginAs, string loginName, string pwdmd5, bool async)
		{
			// Stops any earlier asynchronous run and clears the receiver so a stale response
			// cannot be read as the result of this call.
			EndAsync();
			_receiver.Reset();

			Login_RequestObject loginObject = new Login_RequestObject();
			loginObject.ClientID = _token.ClientID;
			loginObject.Token = _token;
			loginObject.MainData.LoginAs = loginAs;
			loginObject.MainData.LoginName = loginName;
			loginObject.MainData.PasswordMD5 = pwdmd5;

			HttpPostService httpObject = new HttpPostService(this._serviceUrl, loginObject, _receiver, _proxyConfig);

			if (async)
			{
				// The request runs once on a new thread and this method returns at once; the
				// receiver fills in later.
				_schd.BeginTaskOnce(new System.Threading.ThreadStart(httpObject.ExecWebService));
			}
			else
			{
				httpObject.ExecWebService();
			}
		}
	}
}
