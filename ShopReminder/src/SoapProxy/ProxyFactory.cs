using System;
using System.Net;
using ShopLib.Proxy;
using ShopReminder.Components;
using ZenvaDor.Protocol;

namespace SoapProxy
{
	/// <summary>
	/// SOAP 接口代理的工厂
	/// </summary>
	public class ProxyFactory
	{
		/// <summary>
		/// The private constructor means the class is used only through its static method.
		/// </summary>
		private ProxyFactory()
		{
		}

		/// <summary>
		/// 得到商店 SOAP 接口（api.php）的代理，使用系统配置中的 WebProxy
		/// </summary>
		/// <param name="url">api.php 的网址</param>
		/// <param name="token">通讯密钥（ClientID 和 salt）</param>
		public static ShopApi GetApiProxy(string url, ServiceToken token)
		{
			ShopApi api = new ShopApi(url, token);
			WebProxyConfig proxyConfig = SysConfig.ProxyConfig;
			// Without UseProxy, the default proxy setting of the client stays in effect.
			// Credentials are attached only when ProxyNeedLogin is set.
			if (proxyConfig.UseProxy)
			{
				//使用代理
				WebProxy proxy = new WebProxy(proxyConfig.ProxyAddr, proxyConfig.ProxyPort);
				if (proxyConfig.ProxyNeedLogin)
				{
					proxy.Credentials = new NetworkCredential(proxyConfig.ProxyLoginName, proxyConfig.ProxyLoginPassword);
				}
				api.Proxy = proxy;
			}
			return api;
		}
	}
}
