/*
 * Holds the Login request payload: an int account type written as loginas, a login name written as
 * loginname, and a password string written as passwdmd5.
 */
using System;
using System.Xml.Serialization;

namespace ZenvaDor.Protocol
{
    [XmlRoot(ElementName="maindata")]
	public class Login_RequestMainData:RequestMainData
    {
		/// <summary>
		/// No initializer is given, so an unset LoginAs is written as 0.
		/// </summary>
		private int _loginas;
		private string _loginname;
		/// <summary>
		/// The value is sent exactly as assigned, because this class does no hashing of its own.
		/// </summary>
		private string _passwdmd5;
		

		/// <summary>
		/// 登录账户类型
		/// </summary>
		[XmlElement("loginas",Type=typeof(int))]
		public int LoginAs
		{
			get
			{
				return _loginas;
			}
			set
			{
				_loginas = value;
			}
		}
		

		/// <summary>
		/// 登录名
		/// </summary>
		[XmlElement("loginname",Type=typeof(string))]
		public string LoginName
		{
			get
			{
				return _loginname;
			}
			set
			{
				_loginname = value;
			}
		}


		/// <summary>
		/// 登录密码
		/// </summary>
		[XmlElement("passwdmd5",Type=typeof(string))]
		public string PasswordMD5
		{
			get
			{
				return _passwdmd5;
			}
			set
			{
				_passwdmd5 = value;
			}
		}
	}
}
