namespace ZenvaDor.Protocol
{
	/// <summary>
	/// 可以与XML互相转换的协议对象
	/// </summary>
	public interface IXmlSerializable
	{
		/// <summary>
		/// 序列化为XML字符串
		/// </summary>
		string SerializeToXml();

		/// <summary>
		/// 从XML反序列化为对象
		/// </summary>
		object DeserializeFromXml(string xml);
	}
}
