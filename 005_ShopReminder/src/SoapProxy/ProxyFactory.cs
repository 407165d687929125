using System;
using ZenvaDor.Protocol;

namespace SoapProxy
{
	/// <summary>
	/// SOAP 接口代理的工厂
	/// </summary>
	public class ProxyFactory
	{
		/// <summary>
		/// 调用超时时间（毫秒）
		/// </summary>
		public const int TimeoutMilliseconds = 30000;

		private ProxyFactory()
		{
		}

		/// <summary>
		/// 得到商店 SOAP 接口（api.php）的代理
		/// </summary>
		/// <param name="url">api.php 的网址</param>
		/// <param name="token">通讯密钥（ClientID 和 salt）</param>
		public static ShopApi GetApiProxy(string url, ServiceToken token)
		{
			ShopApi api = new ShopApi(url, token);
			api.Timeout = TimeoutMilliseconds;
			return api;
		}
	}
}
