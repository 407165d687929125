/*
 * Describes the GetOrderInfo request. Construction sets the command name and attaches an empty
 * GetOrderInfo_ResponseObject as the expected reply. SerializeToXml writes the shopexapi document
 * with the command fields and the maindata payload, using this command's namespace as the default.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace ZenvaDor.Protocol
{

	/// <summary>
	/// GetOrderInfo请求的对象
	/// </summary>
	[XmlRoot(ElementName="shopexapi")]
	public class GetOrderInfo_RequestObject : RequestObject, IXmlSerializable  
	{
		/// <summary>
		/// GetOrderInfoRequest请求命名空间
		/// </summary>
		public const String Namespace = "http://api.beldevan.cn/get_orderinfo.dtd";

		private GetOrderInfo_RequestMainData _maindata = new GetOrderInfo_RequestMainData();

		public GetOrderInfo_RequestObject()
		{
			_command = "GetOrderInfo";
			_response = new GetOrderInfo_ResponseObject();
		}


		public override String SerializeToXml()
		{
			return base.Serialize(Namespace);
		}

		public override Object DeserializeFromXml(string xml)
		{
			// The result is typed as RequestObject, so callers cast it back to
			// GetOrderInfo_RequestObject to reach MainData.
			return Deserialize(xml);
		}		


		/// <summary>
		/// 核心数据
		/// </summary>
		[XmlElement("maindata", Type=typeof(GetOrderInfo_RequestMainData))]
		public GetOrderInfo_RequestMainData MainData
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
