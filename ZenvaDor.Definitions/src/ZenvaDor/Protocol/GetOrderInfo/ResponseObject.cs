/*
 * Describes the GetOrderInfo response and parses it in two passes. First the serializer builds the
 * object and gathers the order elements found inside maindata. Then InnerXml rewraps those
 * elements as one document, and an orders object from ZenvaDor.Schema reads them. The typed
 * MainData and GetResponseMainData both return the same payload.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

using ZenvaDor.Schema;

namespace ZenvaDor.Protocol
{
	/// <summary>
	/// GetOrderInfo命令的返回的对象
	/// </summary>
	[XmlRoot(ElementName="shopexapiresponse")]
	public class GetOrderInfo_ResponseObject : ResponseObject, IXmlSerializable 
	{
		/// <summary>
		/// GetOrderInfo Response的命名空间
		/// </summary>
		public const String Namespace = "http://api.beldevan.cn/get_orderinfo.dtd";

		private GetOrderInfo_ResponseMainData _maindata = new GetOrderInfo_ResponseMainData();

		public GetOrderInfo_ResponseObject()
		{
			_command = "GetOrderInfo";
		}
		
		/// <summary>
		/// 从XML获得命令对象(反序列化为对象)
		/// </summary>
		public override object DeserializeFromXml(string xml)
		{
			// The parsed result is a new instance, and the order data is attached to that instance
			// rather than to this one.
			GetOrderInfo_ResponseObject resp = (GetOrderInfo_ResponseObject)Deserialize(xml);

			// A fresh orders object is created on each call, so it depends only on the elements
			// captured in this parse.
			resp.MainData.OrderData = new orders();
			resp.MainData.OrderData.ReadXml(new XmlTextReader(resp.MainData.InnerXml, XmlNodeType.Document, null));

			return resp;
		}

		public override string SerializeToXml()
		{
			return Serialize(Namespace);
		}


		/// <summary>
		/// 核心数据
		/// </summary>
		[XmlElement("maindata", Type=typeof(GetOrderInfo_ResponseMainData))]
		public GetOrderInfo_ResponseMainData MainData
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
