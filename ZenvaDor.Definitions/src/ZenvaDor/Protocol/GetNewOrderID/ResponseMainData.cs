/*
 * Defines the maindata payloads read from responses. The base class carries the errorinfo text
 * that every command payload inherits. The GetNewOrderID payload holds the returned order ids as
 * an orderlist array of string orderid items.
 */
using System;
using System.Xml.Serialization;
using System.Collections;

namespace ZenvaDor.Protocol
{
	/// <summary>
	/// 返回状态用的数据
	/// </summary>
	[XmlRoot(ElementName="maindata")]
	public class ResponseMainData
	{
		private string _errorinfo;


		/// <summary>
		/// 错误信息
		/// </summary>
		[XmlElement("errorinfo",Type=typeof(string))]
		public string ErrorInfo
		{
			get
			{
				return _errorinfo;
			}
			set
			{
				_errorinfo = value;
			}
		}
	}


	[XmlRoot(ElementName="maindata")]
    public class GetNewOrderID_ResponseMainData:ResponseMainData
    {
		private ArrayList _orderlist;

		/// <summary>
		/// 新订单ID集合
		/// </summary>
		[XmlArray("orderlist"),
		XmlArrayItem(ElementName="orderid", Type=typeof(string), IsNullable=true)]
		public ArrayList OrderIDList
		{
			get
			{
				// The list is created on first read, so callers get an empty list rather than null
				// when none has been assigned.
				if(_orderlist == null){_orderlist = new ArrayList();}
				return _orderlist;
			}
			set
			{
				_orderlist = value;
			}
		}
	}
}
