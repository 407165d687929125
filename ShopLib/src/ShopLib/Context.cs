/*
 * Holds one process-wide context, created eagerly in a static field, that owns the log, the UI
 * culture and a resource lookup over the assembly's "ShopLib.Strings" resources. GetResString
 * reads the culture last set by InitCulture, so changing the culture changes every later lookup.
 */
using System;
using System.Globalization;
using System.IO;
using System.Resources;
using ShopLib.Log;

namespace ShopLib
{
	/// <summary>
	/// 应用程序上下文：日志、界面语言与资源字符串
	/// </summary>
	public class Context
	{
		private static Context _current = new Context();

		private IAppLog _appLog;
		private CultureInfo _culture;
		private ResourceManager _resManager;

		private Context()
		{
			_appLog = new AppLogBase("ShopEx小信使", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log"), true);
			_resManager = new ResourceManager("ShopLib.Strings", typeof(Context).Assembly);
			// An empty name selects zh-CN, so the culture is Simplified Chinese until InitCulture
			// is called again.
			InitCulture("");
		}

		/// <summary>
		/// 当前上下文
		/// </summary>
		public static Context Current
		{
			get
			{
				return _current;
			}
		}

		/// <summary>
		/// 日志
		/// </summary>
		public IAppLog AppLog
		{
			get
			{
				return _appLog;
			}
		}

		/// <summary>
		/// 界面语言
		/// </summary>
		public CultureInfo Culture
		{
			get
			{
				return _culture;
			}
		}

		/// <summary>
		/// 设置界面语言
		/// </summary>
		/// <param name="culture">""为中文简体，"zh-tw"为中文繁體</param>
		public void InitCulture(string culture)
		{
			_culture = new CultureInfo(culture == "" ? "zh-CN" : culture);
		}

		/// <summary>
		/// 获取当前语言的资源字符串
		/// </summary>
		public string GetResString(string key)
		{
			string val = _resManager.GetString(key, _culture);
			// A missing resource yields the key itself rather than null, so callers still get
			// displayable text.
			return val != null ? val : key;
		}
	}
}
