namespace ShopLib.Proxy
{
	/// <summary>
	/// 代理服务器配置
	/// </summary>
	public class WebProxyConfig
	{
		/// <summary>
		/// Plain holder with no validation. Until set, the flags are false, the port is 0 and the
		/// strings are null.
		/// </summary>
		private bool _useProxy;
		private string _proxyAddr;
		private int _proxyPort;
		private bool _proxyNeedLogin;
		private string _proxyLoginName;
		private string _proxyLoginPassword;

		/// <summary>
		/// 初始化 WebProxyConfig 新实例。
		/// </summary>
		public WebProxyConfig()
		{

		}

		/// <summary>
		/// 是否使用代理
		/// </summary>
		public bool UseProxy
		{
			get
			{
				return _useProxy;
			}

			set
			{
				_useProxy = value;
			}
		}

		/// <summary>
		/// 代理服务器地址
		/// </summary>
		public string ProxyAddr
		{
			get
			{
				return _proxyAddr;
			}

			set
			{
				_proxyAddr = value;
			}
		}

		/// <summary>
		/// 代理服务器端口
		/// </summary>
		public int ProxyPort
		{
			get
			{
				return _proxyPort;
			}

			set
			{
				_proxyPort = value;
			}
		}

		/// <summary>
		/// 代理服务器是否需要身份认证
		/// </summary>
		public bool ProxyNeedLogin
		{
			get
			{
				return _proxyNeedLogin;
			}

			set
			{
				_proxyNeedLogin = value;
			}
		}

		/// <summary>
		/// 代理服务器登陆用户名
		/// </summary>
		public string ProxyLoginName
		{
			get
			{
				return _proxyLoginName;
			}

			set
			{
				_proxyLoginName = value;
			}
		}

		/// <summary>
		/// 代理服务器登陆密码
		/// </summary>
		public string ProxyLoginPassword
		{
			get
			{
				return _proxyLoginPassword;
			}

			set
			{
				_proxyLoginPassword = value;
			}
		}
	}
}
