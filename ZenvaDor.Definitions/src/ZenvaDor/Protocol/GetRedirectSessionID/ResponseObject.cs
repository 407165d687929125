/*
 * Describes the GetRedirectSessionID response. The matching request creates it empty, and
 * DeserializeFromXml parses a shopexapiresponse document into a new instance through the base
 * helper. The typed MainData carries the session id, while GetResponseMainData returns the same
 * object as the base type, so code holding only a ResponseObject can read ErrorInfo.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace ZenvaDor.Protocol
{
	/// <summary>
	/// GetRedirectSessionID命令的返回的对象
	/// </summary>
	[XmlRoot(ElementName="shopexapiresponse")]
	public class GetRedirectSessionID_ResponseObject : ResponseObject, IXmlSerializable 
	{
		/// <summary>
		/// GetRedirectSessionID Response的命名空间
		/// </summary>
		public const String Namespace = "http://api.beldevan.cn/response_get_redirect_sessionid.dtd";

		private GetRedirectSessionID_ResponseMainData _maindata = new GetRedirectSessionID_ResponseMainData();

		public GetRedirectSessionID_ResponseObject()
		{
			_command = "GetRedirectSessionID";
		}
		
		/// <summary>
		/// 从XML获得命令对象(反序列化为对象)
		/// </summary>
		public override object DeserializeFromXml(string xml)
		{
			// Callers must use the returned object, because the instance this is called on keeps
			// its own fields.
			return Deserialize(xml);
		}

		public override string SerializeToXml()
		{
			return Serialize(Namespace);
		}

		/// <summary>
		/// 核心数据
		/// </summary>
		[XmlElement("maindata", Type=typeof(GetRedirectSessionID_ResponseMainData))]
		public GetRedirectSessionID_ResponseMainData MainData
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


		public override ResponseMainData GetResponseMainData()
		{
			return _maindata;
		}
	}
}
