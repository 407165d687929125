/*
 * Static helpers for normalizing and joining URLs, opening a URL in the browser, lowercase-hex MD5
 * digests, Unix-second conversion, parsing that falls back to a default, and byte-length trimming.
 * The methods are independent, except that GetUrlPath normalizes its input through FormalUrl
 * first.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;

namespace ShopLib.Util
{
	/// <summary>
	/// 常用辅助方法
	/// </summary>
	public class Utils
	{
		private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);

		/// <summary>
		/// SQL Server 能保存的最小时间
		/// </summary>
		public static readonly DateTime MinSqlDateTime = new DateTime(1753, 1, 1);

		/// <summary>
		/// 规范url：补上http://，去掉末尾的/
		/// </summary>
		public static string FormalUrl(string url)
		{
			url = url.Trim();
			if (url.IndexOf("://") < 0)
			{
				url = "http://" + url;
			}
			return url.TrimEnd('/');
		}

		/// <summary>
		/// 获取url所在的目录(去掉最后一段)
		/// </summary>
		public static string GetUrlPath(string url)
		{
			url = FormalUrl(url);
			int pos = url.LastIndexOf('/');
			if (pos > url.IndexOf("://") + 2)
			{
				return url.Substring(0, pos);
			}
			return url;
		}

		/// <summary>
		/// 连接url的两部分
		/// </summary>
		public static string CombineUrl(string url, string path)
		{
			return url.TrimEnd('/') + "/" + path.TrimStart('/');
		}

		/// <summary>
		/// 在浏览器中打开url
		/// </summary>
		public static void GoUrl(string url)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				// On Unix the quoted URL is handed to xdg-open; on other platforms Process.Start
				// receives the URL directly.
				Process.Start("xdg-open", "\"" + url + "\"");
			}
			else
			{
				Process.Start(url);
			}
		}

		/// <summary>
		/// 字符串的MD5摘要(小写十六进制)
		/// </summary>
		public static string MD5(string text)
		{
			System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
			StringBuilder sb = new StringBuilder();
			foreach (byte b in hash)
			{
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}

		/// <summary>
		/// 时间转换为Unix时间(秒)
		/// </summary>
		public static int DateTimeToSeconds(DateTime time)
		{
			// Times at or before the Unix epoch return 0 rather than a negative count.
			if (time <= UnixEpoch)
			{
				return 0;
			}
			// Example: a UTC time exactly one day after the epoch gives 86400.
			return (int)(time.ToUniversalTime() - UnixEpoch).TotalSeconds;
		}

		/// <summary>
		/// Any parse failure, including null input, returns defaultValue; ParseBool and ParseInt
		/// behave the same way.
		/// </summary>
		public static DateTime ParseDateTime(string value, DateTime defaultValue)
		{
			try
			{
				return DateTime.Parse(value);
			}
			catch
			{
				return defaultValue;
			}
		}

		public static bool ParseBool(string value, bool defaultValue)
		{
			try
			{
				return bool.Parse(value);
			}
			catch
			{
				return defaultValue;
			}
		}

		public static int ParseInt(string value, int defaultValue)
		{
			try
			{
				return int.Parse(value);
			}
			catch
			{
				return defaultValue;
			}
		}

		public static string ParseString(string value, string defaultValue)
		{
			return value != null ? value : defaultValue;
		}

		/// <summary>
		/// 将&lt;br&gt;换成回车换行
		/// </summary>
		public static string BR2RN(string text)
		{
			// Matches <br>, <br/> and <br /> in any letter case.
			return Regex.Replace(text, @"<br\s*/?>", "\r\n", RegexOptions.IgnoreCase);
		}

		/// <summary>
		/// 取分隔符之前的部分
		/// </summary>
		public static string GetStringBeforeDelimiter(string text, string delimiter)
		{
			int pos = text.IndexOf(delimiter);
			return pos >= 0 ? text.Substring(0, pos) : text;
		}

		/// <summary>
		/// 按字节长度(汉字算两个字节)截取字符串，截断时加上后缀
		/// </summary>
		public static string GetByteLenString(string text, int byteLen, string tail)
		{
			int len = 0;
			for (int i = 0; i < text.Length; i++)
			{
				// Each char above 255 counts as two: "ab中" with byteLen 3 reaches 4 on the third
				// char and returns "ab" plus tail, and the tail is not counted against byteLen.
				len += text[i] > 255 ? 2 : 1;
				if (len > byteLen)
				{
					return text.Substring(0, i) + tail;
				}
			}
			return text;
		}
	}
}
