/*
 * Holds the GetOrderInfo response payload, whose order data arrives as raw child elements of
 * maindata and is later parsed into an orders object.
 */
using System.Xml;
using System.Xml.Serialization;

using ZenvaDor.Schema;

namespace ZenvaDor.Protocol
{
	[XmlRoot(ElementName="maindata")]
    public class GetOrderInfo_ResponseMainData:ResponseMainData
    {
		private XmlElement[] _dataElements;
		private orders _order = null;

		/// <summary>
		/// XmlAnyElement collects each maindata child that no other member binds, which is every
		/// child except errorinfo.
		/// </summary>
		[XmlAnyElement()]
		public XmlElement[] DataElements
		{
			get
			{
				return _dataElements;
			}
			set
			{
				_dataElements = value;
			}
		}


		/// <summary>
		/// 获取内嵌的XML文档
		/// </summary>
		[XmlIgnore]
		public string InnerXml
		{
			get
			{
				// The captured elements are wrapped in one order root so the result parses as a
				// single-rooted document. With no elements the result is just an empty order
				// element.
				string xml = "<order>";
				if(_dataElements != null)
				{
					foreach(XmlElement e in _dataElements)
					{
						xml += e.OuterXml;
					}
				}
				xml += "</order>";
				return xml;
			}
		}


		/// <summary>
		/// This is not serialized; GetOrderInfo_ResponseObject.DeserializeFromXml fills it after
		/// the first parse.
		/// </summary>
		[XmlIgnore]
		public orders OrderData
		{
			get
			{
				return _order;
			}
			set
			{
				_order = value;
			}
		}
	}
}
