/*
 * HTTP helpers for updating: one downloads a URL and decodes the bytes as UTF-8 whatever charset
 * the server declares, and the other saves a URL straight to a file.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace VelreVio
{
	/// <summary>
	/// 更新用的网络辅助类
	/// </summary>
	public class Util
	{
		/// <summary>
		/// 获取url的内容
		/// </summary>
		public static string Get(string url)
		{
			WebClient client=new WebClient();
			return Encoding.UTF8.GetString(client.DownloadData(url));
		}

		/// <summary>
		/// 下载url的内容保存到文件
		/// </summary>
		public static void DownloadFile(string url,string file)
		{
			WebClient client=new WebClient();
			client.DownloadFile(url,file);
		}
	}
}
