/*
 * Base for every reply from the service, holding the command name, version and result flag, with
 * serialization helpers that mirror RequestObject's. Subclasses set _command in their constructors
 * and wrap Deserialize and Serialize with their own namespace. They also override
 * GetResponseMainData to expose their payload as ResponseMainData.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.IO;
using System.Text;


namespace ZenvaDor.Protocol
{
	/// <summary>
	/// 所有返回Response的基类
	/// </summary>
	[XmlRoot(ElementName="shopexapiresponse")]
	public class ResponseObject : IXmlSerializable
	{
		public ResponseObject(){}

		/// <summary>
		/// 命令名
		/// </summary>
		protected string _command = "";
		protected string _ver = "1.0";
		/// <summary>
		/// Stays false until a result element is read or a caller sets it.
		/// </summary>
		protected bool _result = false;
		

		/// <summary>
		/// 从XML获得命令对象(反序列化为对象)
		/// </summary>
		protected ResponseObject Deserialize(string xml)
		{
			XmlTextReader xr = new XmlTextReader(xml, XmlNodeType.Document, null);
			// The string is the XML content, and clearing the resolver keeps external resources
			// from being loaded.
			xr.XmlResolver = null;
			XmlSerializer xs = new XmlSerializer(GetType());
			return (ResponseObject)xs.Deserialize(xr);
		}

		/// <summary>
		/// 序列化为字符串
		/// </summary>
		/// <param name="ns">命名空间</param>
		protected string Serialize(string ns)
		{
			MemoryStream ms = new MemoryStream();
			StreamWriter sw = new StreamWriter(ms, Encoding.UTF8);
			XmlSerializer xs = new XmlSerializer(GetType());

			// An empty prefix makes ns the default namespace of the output.
			xs.Serialize(sw, this, new XmlSerializerNamespaces(new XmlQualifiedName[]{new XmlQualifiedName("",ns)}));

			//将MemoryStream的指针清零 
			ms.Position = 0;
			StreamReader sr = new StreamReader(ms, Encoding.UTF8);
			return sr.ReadToEnd();
		}

		/// <summary>
		/// The base returns null, so a plain ResponseObject yields no payload.
		/// </summary>
		public virtual ResponseMainData GetResponseMainData()
		{
			return null;
		}

		/// <summary>
		/// 命令名
		/// </summary>
		[XmlElement("command", Type=typeof(string))]
		public string Command
		{
			get
			{
				return _command;
			}
			set
			{
				_command = value;
			}
		}

		/// <summary>
		/// 版本
		/// </summary>
		[XmlElement("ver", Type=typeof(string))]
		public string Version
		{
			get
			{
				return _ver;
			}
			set
			{
				_ver = value;
			}
		}

		/// <summary>
		/// The result element is read as xs:boolean text, so true, false, 1 and 0 are accepted.
		/// </summary>
		[XmlElement("result", Type=typeof(bool))]
		public bool ResultOK
		{
			get
			{
				return _result;
			}
			set
			{
				_result = value;
			}
		}


		public virtual string SerializeToXml()
		{
			return null;
		}

		public virtual object DeserializeFromXml(string xml)
		{
			return null;
		}
	}
}
