/*
 * Describes the Login request. The constructor sets the command to Login and creates an empty
 * Login_ResponseObject as its paired response. SerializeToXml writes the shopexapi document under
 * this command's namespace, including the login fields from MainData.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace ZenvaDor.Protocol
{

	/// <summary>
	/// Login请求的对象
	/// </summary>
	[XmlRoot(ElementName="shopexapi")]
	public class Login_RequestObject : RequestObject, IXmlSerializable  
	{
		/// <summary>
		/// LoginRequest请求命名空间
		/// </summary>
		public const String Namespace = "http://api.beldevan.cn/login.dtd";

		private Login_RequestMainData _maindata = new Login_RequestMainData();

		public Login_RequestObject()
		{
			_command = "Login";
			_response = new Login_ResponseObject();
		}


		public override String SerializeToXml()
		{
			return base.Serialize(Namespace);
		}

		public override Object DeserializeFromXml(string xml)
		{
			// The result is a new object typed as RequestObject.
			return Deserialize(xml);
		}		


		/// <summary>
		/// 核心数据
		/// </summary>
		[XmlElement("maindata", Type=typeof(Login_RequestMainData))]
		public Login_RequestMainData MainData
		{
			get
			{
				return _maindata;
			}
			set
			{
				_maindata = value;
			}
		}
	}
}
