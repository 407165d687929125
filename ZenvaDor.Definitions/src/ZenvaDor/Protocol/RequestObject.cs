/*
 * Base for every request sent to the service, holding the command name, version, client id, paired
 * response object and token, plus the XML helpers that subclasses call. A subclass sets _command
 * and _response in its constructor. It overrides SerializeToXml to call Serialize with its own
 * namespace, and DeserializeFromXml to call Deserialize.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.IO;
using System.Text;

namespace ZenvaDor.Protocol
{
	/// <summary>
	/// 发送的对象的基础类型
	/// </summary>
	[XmlRoot(ElementName="shopexapi")]
	public class RequestObject :  IXmlSerializable
	{
		/// <summary>
		/// 对应的返回对象
		/// </summary>
		protected ResponseObject _response = null;

		/// <summary>
		/// Left null until set, because the Token getter replaces null with an EmptyServiceToken on
		/// first read.
		/// </summary>
		protected ServiceToken _token = null;

		protected string _command = "";
		/// <summary>
		/// Written as the ver element; it stays 1.0 unless a caller or deserialized input changes
		/// it.
		/// </summary>
		protected string _ver = "1.0";
		protected string _clientid = "";

		public RequestObject()
		{
		}

		/// <summary>
		/// 序列化为字符串
		/// </summary>
		/// <param name="ns">命名空间</param>
		protected string Serialize(string ns)
		{
			MemoryStream ms = new MemoryStream();
			StreamWriter sw = new StreamWriter(ms, Encoding.UTF8);
			// The serializer is built from the runtime type, so a subclass's MainData and its own
			// XmlRoot are used.
			XmlSerializer xs = new XmlSerializer(GetType());

			// The single entry with an empty prefix makes ns the default namespace of the written
			// document.
			xs.Serialize(sw, this, new XmlSerializerNamespaces(new XmlQualifiedName[]{new XmlQualifiedName("",ns)}));

			//将MemoryStream的指针清零 
			ms.Position = 0;
			StreamReader sr = new StreamReader(ms, Encoding.UTF8);
			return sr.ReadToEnd();
			}

		/// <summary>
		/// 从XML文档反序列为对象
		/// </summary>
		protected RequestObject Deserialize(string xml)
		{
			// With XmlNodeType.Document, the string is parsed as the document text itself rather
			// than as a path.
			XmlTextReader xr = new XmlTextReader(xml, XmlNodeType.Document, null);
			// Without a resolver, external resources referenced by the document, such as a DTD,
			// are not fetched.
			xr.XmlResolver = null;
			XmlSerializer xs = new XmlSerializer(GetType());
			// The cast returns a new object of the runtime type, which subclasses return from
			// DeserializeFromXml.
			return (RequestObject)xs.Deserialize(xr);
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
		/// ClientID
		/// </summary>
		[XmlElement("clientid", Type=typeof(string))]
		public string ClientID
		{
			get
			{
				return _clientid;
			}
			set
			{
				_clientid = value;
			}
		}

		/// <summary>
		/// 得到对应的返回对象
		/// </summary>
		[XmlIgnore]
		public ResponseObject Response
		{
			get
			{
				return _response;
			}
		}

		/// <summary>
		/// 通关密钥信息
		/// </summary>
		[XmlIgnore]
		public ServiceToken Token
		{
			get
			{
				if(_token == null)
				{
					_token = new EmptyServiceToken();
				}
				return _token;
			}
			set
			{
				_token = value;
			}
		}

		/// <summary>
		/// The base returns null, and each command subclass overrides it.
		/// </summary>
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
