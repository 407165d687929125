/*
 * Describes the GetRedirectSessionID request. The constructor names the command and creates the
 * matching GetRedirectSessionID_ResponseObject to be filled from the reply. Serialization emits
 * shopexapi with command, ver, clientid and maindata elements, using this command's namespace as
 * the default.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace ZenvaDor.Protocol
{
	/// <summary>
	/// 获得SessionID的请求对象
	/// </summary>
	[XmlRoot(ElementName="shopexapi")]
	public class GetRedirectSessionID_RequestObject : RequestObject, IXmlSerializable  
	{
		/// <summary>
		/// GetRedirectSessionIDRequest请求命名空间
		/// </summary>
		public const String Namespace = "http://api.beldevan.cn/get_redirect_sessionid.dtd";

		private GetRedirectSessionID_RequestMainData _maindata = new GetRedirectSessionID_RequestMainData();

		public GetRedirectSessionID_RequestObject()
		{
			_command = "GetRedirectSessionID";
			_response = new GetRedirectSessionID_ResponseObject();
		}


		public override String SerializeToXml()
		{
			return base.Serialize(Namespace);
		}

		public override Object DeserializeFromXml(string xml)
		{
			// Returns a new parsed object typed as RequestObject; this instance is not changed.
			return Deserialize(xml);
		}		


		/// <summary>
		/// 核心数据
		/// </summary>
		[XmlElement("maindata", Type=typeof(GetRedirectSessionID_RequestMainData))]
		public GetRedirectSessionID_RequestMainData MainData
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
