/*
 * Describes the Login response. DeserializeFromXml turns a shopexapiresponse document into a new
 * Login_ResponseObject, and SerializeToXml writes it back under this command's namespace. The
 * payload is reachable both as the typed MainData holding the shop number and through
 * GetResponseMainData as the base ResponseMainData.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace ZenvaDor.Protocol
{
	/// <summary>
	/// Login命令的返回的对象
	/// </summary>
	[XmlRoot(ElementName="shopexapiresponse")]
	public class Login_ResponseObject : ResponseObject, IXmlSerializable 
	{
		/// <summary>
		/// Login Response的命名空间
		/// </summary>
		public const String Namespace = "http://api.beldevan.cn/response_login.dtd";

		private Login_ResponseMainData _maindata = new Login_ResponseMainData();

		public Login_ResponseObject()
		{
			_command = "Login";
		}
		
		/// <summary>
		/// 从XML获得命令对象(反序列化为对象)
		/// </summary>
		public override object DeserializeFromXml(string xml)
		{
			return Deserialize(xml);
		}

		public override string SerializeToXml()
		{
			return Serialize(Namespace);
		}


		/// <summary>
		/// 核心数据
		/// </summary>
		[XmlElement("maindata", Type=typeof(Login_ResponseMainData))]
		public Login_ResponseMainData MainData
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

		/// <summary>
		/// Returns the same object that MainData holds, so changes through either path are shared.
		/// </summary>
		public override ResponseMainData GetResponseMainData()
		{
			return _maindata;
		}


	}
}
