using ZenvaDor.Protocol;
using ShopLib.Util;
using System.IO;

namespace ShopLib.Proxy
{
	/// <summary>
	/// 用于获取Token的服务类
	/// </summary>
	public class TokenService
	{
		/// <summary>
		/// 初始化 TokenService 新实例。
		/// </summary>
		public TokenService()
		{
		}

		/// <summary>
		/// 从文件中加载ServiceToken（仅用于调试!）
		/// </summary>
		/// <param name="tokenFile">存放ClientID和salt的文件</param>
		/// <returns>如果返回null代表读取失败</returns>
		/// <remarks>格式：
		/// 正确
		/// CLIENT_ID
		/// salt
		/// 错误
		/// CLIENT_ID
		/// CLIENT_ID
		/// </remarks>
		public ServiceToken GetServiceTokenFromFile(string tokenFile)
		{
			ServiceToken serviceToken = null;

			// A missing file returns null without throwing.
			if (File.Exists(tokenFile))
			{
				//创建文件流
				FileStream fs = new FileStream(tokenFile, FileMode.Open, FileAccess.Read);
				StreamReader sr = new StreamReader(fs);
				try
				{
					// Reads the first two lines in order. A short file passes null for a missing
					// line, and any exception leaves the result null.
					serviceToken = new ServiceToken(sr.ReadLine(), sr.ReadLine());
				}
				catch
				{
				}
			}

			return serviceToken;
		}
	}
}
