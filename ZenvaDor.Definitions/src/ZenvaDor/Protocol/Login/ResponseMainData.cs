/*
 * Holds the Login response payload: the shop number from a shopid element, 0 when absent, plus the
 * inherited errorinfo.
 */
using System;
using System.Xml.Serialization;

namespace ZenvaDor.Protocol
{
	[XmlRoot(ElementName="maindata")]
    public class Login_ResponseMainData:ResponseMainData
    {
		private int _shopid = 0;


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
	}
}
