/*
 * Carries the client id and salt pair that a request holds as its token. The parameterless
 * constructor and EmptyServiceToken both start with both fields empty. RequestObject.Token returns
 * an EmptyServiceToken when none was set.
 */
namespace ZenvaDor.Protocol
{
	/// <summary>
	/// 通讯密钥信息
	/// </summary>
	public class ServiceToken
	{
		private string _clientId;
		private string _salt;

		public ServiceToken():this("", "")
		{}


		public ServiceToken(string clientId, string salt)
		{
			_clientId = clientId;
			_salt = salt;
		}


		public string ClientID
		{
			get
			{
				return _clientId;
			}
			set
			{
				_clientId = value;
			}
		}


		public string Salt
		{
			get
			{
				return _salt;
			}
			set
			{
				_salt = value;
			}
		}
	}


	public class EmptyServiceToken : ServiceToken
	{
		public EmptyServiceToken() : base("", "")
		{}
	}
}
