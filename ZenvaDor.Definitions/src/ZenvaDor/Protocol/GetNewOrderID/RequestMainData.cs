/*
 * Defines the maindata payloads sent inside requests. An empty base class is extended by each
 * command's payload. The GetNewOrderID payload's two integers are written as shopid and timeid
 * elements and default to 0.
 */
using System;
using System.Xml.Serialization;

namespace ZenvaDor.Protocol
{
	/// <summary>
	/// 请求用的数据
	/// </summary>
	[XmlRoot(ElementName="maindata")]
	public class RequestMainData
	{
		public RequestMainData(){}
	}


    [XmlRoot(ElementName="maindata")]
	public class GetNewOrderID_RequestMainData:RequestMainData
    {
		/// <summary>
		/// An int element is written even when unset, so an unset value goes out as 0.
		/// </summary>
		private int _shopid = 0;
		private int _timeid = 0;
		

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
		/// Timeid
		/// </summary>
		[XmlElement("timeid",Type=typeof(int))]
		public int TimeID
		{
			get
			{
				return _timeid;
			}
			set
			{
				_timeid = value;
			}
		}

	}
}
