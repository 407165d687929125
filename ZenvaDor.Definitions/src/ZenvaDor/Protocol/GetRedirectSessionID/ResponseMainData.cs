/*
 * Holds the GetRedirectSessionID response payload: the session id read from a sessionid element,
 * alongside the inherited errorinfo. SessionID stays null when the reply has no sessionid.
 */
using System;
using System.Xml.Serialization;

namespace ZenvaDor.Protocol
{
    [XmlRoot(ElementName="maindata")]
	public class GetRedirectSessionID_ResponseMainData : ResponseMainData
    {
		private string _sessionId;


		/// <summary>
		/// SessionID
		/// </summary>
		[XmlElement("sessionid",Type=typeof(string))]
		public string SessionID
		{
			get
			{
				return _sessionId;
			}
			set
			{
				_sessionId = value;
			}
		}
	}
}
