/*
 * Describes the GetNewOrderID request. The constructor fixes the command name and pairs the
 * request with a new GetNewOrderID_ResponseObject, which callers reach through the base Response
 * property. Serialization writes the shopexapi root with the maindata payload, using this
 * command's namespace as the default.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace ZenvaDor.Protocol
{

	/// <summary>
	/// 获得新订单号的请求对象
	/// </summary>
	[XmlRoot(ElementName="shopexapi")]
	public class GetNewOrderID_RequestObject : RequestObject, IXmlSerializable  
	{
		/// <summary>
		/// OrderID请求名称空间
		/// </summary>
		public const String Namespace = "http://api.beldevan.cn/get_neworderid.dtd";

		private GetNewOrderID_RequestMainData _maindata = new GetNewOrderID_RequestMainData();

		public GetNewOrderID_RequestObject()
		{
			_command = "GetNewOrderID";
			_response = new GetNewOrderID_ResponseObject();
		}


		public override String SerializeToXml()
		{
			// Serialize builds its XmlSerializer from the runtime type, so MainData is written
			// along with the inherited command, ver and clientid elements.
			return base.Serialize(Namespace);
		}

		public override Object DeserializeFromXml(string xml)
		{
			return Deserialize(xml);
		}		


		/// <summary>
		/// 核心数据
		/// </summary>
		[XmlElement("maindata", Type=typeof(GetNewOrderID_RequestMainData))]
		public GetNewOrderID_RequestMainData MainData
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
