/*
 * Holds the settings a login needs: service addresses, login mode, user and password, token file
 * path, account-saving and auto-login flags, shop id and proxy settings. Each property reads or
 * writes its backing field directly, with no checks.
 */
using ShopLib.Proxy;

namespace ShopUI
{
	public class LoginConfigData
	{
		private string _tipServiceUrl;
		private string _serviceUrl ;
		private int _loginas;
		private string _loginuser; 
		private string _loginpass;
		private string _tokenFile;
		private bool _saveAccount;
		private bool _autoLogin;
		private int _shopId;
		/// <summary>
		/// Starts as a new WebProxyConfig, so its members can be read without a null check unless
		/// the setter is later given null.
		/// </summary>
		private WebProxyConfig _proxyConfig = new WebProxyConfig();

		public string TipServiceUrl
		{
			get
			{
				return this._tipServiceUrl;
			}
			set
			{
				this._tipServiceUrl = value;
			}
		}

		public string ServiceUrl
		{
			get
			{
				return this._serviceUrl;
			}
			set
			{
				this._serviceUrl = value;
			}
		}
		
		public int LoginAs
		{
			get
			{
				return this._loginas;
			}
			set
			{
				this._loginas = value;
			}
		}

		public string LoginUser
		{
			get
			{
				return this._loginuser;
			}
			set
			{
				this._loginuser = value;
			}
		}

		public string LoginPass
		{
			get
			{
				return this._loginpass;
			}
			set
			{
				this._loginpass = value;
			}
		}

		public string TokenFile
		{
			get
			{
				return this._tokenFile;
			}
			set
			{
				this._tokenFile = value;
			}
		}

		public bool SaveAccount
		{
			get
			{
				return this._saveAccount;
			}
			set
			{
				this._saveAccount = value;
			}
		}

		public bool AutoLogin
		{
			get
			{
				return this._autoLogin;
			}
			set
			{
				this._autoLogin = value;
			}
		}

		public int ShopID
		{
			get
			{
				return this._shopId;
			}
			set
			{
				this._shopId = value;
			}
		}
		public WebProxyConfig ProxyConfig
		{
			get { return _proxyConfig; }
			set { _proxyConfig = value; }
		}
				

	}
}
