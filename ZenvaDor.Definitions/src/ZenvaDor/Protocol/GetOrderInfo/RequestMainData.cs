/*
 * Holds the GetOrderInfo request payload: the shop number as an int shopid element and the order
 * number as a string orderid element. ShopID defaults to 0, while a null OrderID is left out of
 * the XML by the serializer.
 */
using System;
using System.Xml.Serialization;

namespace ZenvaDor.Protocol
{
    [XmlRoot(ElementName="maindata")]
	public class GetOrderInfo_RequestMainData:RequestMainData
    {
		private int _shopid = 0;
		private string _orderid;
		

		/// <summary>
		/// 商城编号
		/// </summary>
		[XmlElement("shopid",Type=typeof(int))]
		public int ShopID
		{
			get
			{
				return _shopid;
			}
			set
			{
				_shopid = value;
			}
		}
		

		/// <summary>
		/// 订单编号
		/// </summary>
		[XmlElement("orderid",Type=typeof(string))]
		public string OrderID
		{
			get
			{
				return _orderid;
			}
			set
			{
				_orderid = value;
			}
		}

	}
}
