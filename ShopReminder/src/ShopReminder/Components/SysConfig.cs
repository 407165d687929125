/*
 * Static settings store for the reminder client. Every getter first looks in one shared Hashtable.
 * On a miss it reads its key from the executable's .config file through AppConfig, or builds a
 * path or URL, and then caches the result. Setters put the new value in the cache and then save
 * the key to the config file, so the next read returns it without a file lookup. Several URLs are
 * built from BeldeVanApiServiceUrl and cached under their own keys, so they only pick up a changed
 * base URL after Reload clears the cache, which SetLoginConfigData does after saving login
 * settings.
 */
using System;
using System.IO;
using System.Collections;
using System.Net;


using System.Windows.Forms;

using ShopLib.Util;
using ShopLib.Proxy;
using ShopLib.Config;

using ShopUI;
using ZenvaDor.Protocol;

namespace ShopReminder.Components
{
	public class SysConfig
	{
		/// <summary>
		/// Hashtable 缓存
		/// </summary>
		private static Hashtable cache = new Hashtable();

		/// <summary>
		/// 应用程序配置文件
		/// </summary>
		private static AppConfig appConfig = new AppConfig(Application.ExecutablePath + ".config");


		/// <summary>
		/// 重新读取配置文件
		/// </summary>
		public static void Reload()
		{
			// Clearing the cache also drops every derived value, so the paths built on
			// Application.StartupPath and the URLs built on BeldeVanApiServiceUrl are rebuilt on
			// their next read.
			cache.Clear();
			// Re-reads the file named from Application.ExecutablePath plus ".config" (for example
			// ShopReminder.exe.config), so the emptied cache refills from the file's current
			// contents.
			appConfig.Reload();
		}

		#region WebService 相关配置..


		/// <summary>
		/// 读取系统数据配置文件
		/// </summary>
		public static dataConfig LoadDefaultDataConfig()
		{
			dataConfig dc = null;
			// Returns the same dataConfig instance on every call until Reload, so a caller that
			// edits it is editing the cached copy.
			if(cache["defaultDataConfig"] != null)
			{
				dc = (dataConfig)cache["defaultDataConfig"];
			}
			else
			{
				dc = new dataConfig();

				// ReadXml runs before cache.Add, so if reading defaultDataConfig.xml throws,
				// nothing is cached and the next call tries the file again.
				dc.ReadXml(DefaultDataConfigFile); //读取数据配置文件..
				cache.Add("defaultDataConfig",dc); //添加配置项...
			}
			return dc;
		}

		/// <summary>
		/// 读取实际运行环境下的数据初始化信息...
		/// </summary>
		public static dataConfig LoadDataConfig()
		{
			dataConfig dc = null;
			if(cache["dataConfig"] != null)
			{
				dc = (dataConfig)cache["dataConfig"];
			}
			else
			{
				dc = new dataConfig();

				// Same pattern as LoadDefaultDataConfig, but reads dataConfig.xml from the startup
				// folder and caches it under "dataConfig".
				dc.ReadXml(DataConfigFile); //读取数据配置文件..
				cache.Add("dataConfig",dc); //添加配置项...
			}
			return dc;
		}

		/// <summary>
		/// 设置数据配置
		/// </summary>
		public static void SaveDataConfig(dataConfig dc)
		{
			// Writes only the file and does not replace the cached "dataConfig" entry. Saving the
			// instance from LoadDataConfig keeps cache and file in step. Saving a different
			// instance leaves LoadDataConfig returning the old one until Reload.
			dc.WriteXml(DataConfigFile); //保存..
		}
		#region 登陆帐户信息

		/// <summary>
		/// 获取登陆相关配置
		/// </summary>
		public static LoginConfigData GetLoginConfigData()
		{
			// Each assignment reads through a cached property, so building this snapshot also
			// fills the cache for those keys.
			LoginConfigData data=new LoginConfigData();

			data.TipServiceUrl = TipServiceUrl;
			data.ServiceUrl = BeldeVanApiServiceUrl;
			data.LoginAs = ServerAdminLoginAs;
			data.LoginUser = ServerAdminUser;
			data.LoginPass = ServerAdminPassword;
			data.SaveAccount = SaveAccount;
			data.AutoLogin = AutoLogin;
			data.TokenFile = ServiceTokenFile;
			data.ProxyConfig = ProxyConfig;

			return data;
		}

		/// <summary>
		/// 设置登陆相关配置
		/// </summary>
		public static void SetLoginConfigData(LoginConfigData config)
		{
			// Locking the cache's SyncRoot serialises this multi-key update, and the Reload after
			// it, against other code that locks the same object.
			lock(cache.SyncRoot)
			{
				// Each property setter here writes both the cache and the config file. The cache
				// entries are thrown away moments later by Reload, but the file keeps the new
				// values.
				BeldeVanApiServiceUrl = config.ServiceUrl;
				ServerAdminLoginAs = config.LoginAs;
				ServerAdminUser = config.LoginUser;
				ServerAdminPassword = config.LoginPass;
				SaveAccount = config.SaveAccount;
				AutoLogin = config.AutoLogin;
				// ShopID is a plain static field, so this value is held in memory only and is not
				// written to the config file.
				ShopID = config.ShopID;
				// The ProxyConfig setter saves all six proxy keys in one go.
				ProxyConfig = config.ProxyConfig;

				//清理 cache..
				Reload();

				//是否保留用户名和密码...
				if(!SaveAccount)
				{

					// Runs after Reload, so SaveAccount here has just been re-read from the file.
					// The user name and password saved a few lines above are then blanked in the
					// file.
					appConfig.Save("ServerAdminUser",string.Empty,false,true);
					appConfig.Save("ServerAdminPassword",string.Empty,false,true);
				}
			}//lock
		}

		/// <summary>
		/// 获取或者设置 WebProxy 相关配置
		/// </summary>
		public static WebProxyConfig ProxyConfig
		{
			get
			{
				// A boxed WebProxyConfig stays cached until Reload. Without it, the object is
				// rebuilt from six config keys.
				if(cache["ProxyConfig"] != null)
				{
					return (WebProxyConfig)cache["ProxyConfig"];
				}
				WebProxyConfig obj = new WebProxyConfig();

				// The defaults passed to the Utils parsers are: no proxy, empty address, port 80,
				// no proxy login, and empty name and password.
				obj.UseProxy			= Utils.ParseBool(appConfig["useProxy"],false);

				obj.ProxyAddr			= Utils.ParseString(appConfig["proxyAddr"],"");
				obj.ProxyPort			= Utils.ParseInt(appConfig["proxyPort"],80);

				obj.ProxyNeedLogin		= Utils.ParseBool(appConfig["proxyNeedLogin"],false);
				obj.ProxyLoginName		= Utils.ParseString(appConfig["proxyLoginName"],"");
				obj.ProxyLoginPassword	= Utils.ParseString(appConfig["proxyLoginPassword"],"");

				//保存入cache
				cache["ProxyConfig"] = obj;
				return obj;
			}
			set
			{
				//保存入cache
				cache["ProxyConfig"] = value;

				// The cache now holds the caller's own object. Later edits to that object show up
				// in reads, but reach the file only through another set.
				appConfig.Save("useProxy",value.UseProxy.ToString());

				appConfig.Save("proxyAddr",value.ProxyAddr);
				appConfig.Save("proxyPort",value.ProxyPort.ToString());

				appConfig.Save("proxyNeedLogin",value.ProxyNeedLogin.ToString());
				appConfig.Save("proxyLoginName",value.ProxyLoginName);
				appConfig.Save("proxyLoginPassword",value.ProxyLoginPassword);
			}
		}

		/// <summary>
		/// 获取或者设置 是否保存用户名和密码
		/// </summary>
		public static bool SaveAccount
		{
			get
			{
				// The bool is boxed in the Hashtable, so null means "not read yet" and a cached
				// false still counts as a hit.
				if(cache["SaveAccount"] != null)
				{
					return (bool)cache["SaveAccount"];
				}

				// false is the default handed to Utils.ParseBool, so with no usable value the
				// account is not kept.
				bool configValue = Utils.ParseBool(appConfig["SaveAccount"],false);

				cache["SaveAccount"] = configValue ;
				return configValue ;
			}
			set
			{
				//保存入cache
				cache["SaveAccount"] = value;

				//保存至配置文件
				appConfig.Save("SaveAccount",value.ToString());
			}
		}

		/// <summary>
		/// 获取或者设置 是否自动登录
		/// </summary>
		public static bool AutoLogin
		{
			get
			{
				if(cache["AutoLogin"] != null)
				{
					return (bool)cache["AutoLogin"];
				}

				// Same read-parse-cache pattern as SaveAccount. false is the default passed to the
				// parser.
				bool configValue = Utils.ParseBool(appConfig["AutoLogin"],false);

				cache["AutoLogin"] = configValue ;
				return configValue ;
			}
			set
			{
				//保存入cache
				cache["AutoLogin"] = value;

				//保存至配置文件
				appConfig.Save("AutoLogin",value.ToString());
			}
		}

		/// <summary>
		/// OrderData 存放路径
		/// </summary>
		public static string OrderDataPath
		{
			get
			{
				if(cache["OrderDataPath"] != null)
				{
					return (string) cache["OrderDataPath"];
				}
				// The default "~/Data" makes the data folder relative to the executable's folder.
				string configValue		= Utils.ParseString(appConfig["OrderDataPath"],"~/Data");

				if(configValue.StartsWith("~/"))
				{
					// Substring(2, Length-2) strips the leading "~/". For example, "~/Data" (6
					// characters) becomes "Data", which is combined with Application.StartupPath.
					// A value without "~/" is used as given.
					configValue = Path.Combine(Application.StartupPath,configValue.Substring(2,configValue.Length-2));
				}
				//保存至 cache
				cache.Add("OrderDataPath",configValue );

				return configValue ;
			}
		}

		/// <summary>
		/// OrderIndex 存放文件
		/// </summary>
		public static string OrderIndexFile
		{
			get
			{
				if(cache["OrderIndexFile"] != null)
				{
					return (string) cache["OrderIndexFile"];
				}

				// Built on OrderDataPath, so it is orderIndex.dat inside that folder. It stays
				// cached together with the folder it came from until Reload.
				string indexFile=Path.Combine(OrderDataPath,"orderIndex.dat");

				//保存至 cache
				cache.Add("OrderIndexFile",indexFile );

				return indexFile;
			}
		}

		/// <summary>
		/// 数据配置档案..
		/// </summary>
		public static string DefaultDataConfigFile
		{
			get
			{	
				// A fixed file name next to the executable. No config key changes it.
				if(cache["DefaultDataConfigFile"] != null)
				{
					return (string) cache["DefaultDataConfigFile"] ;
				}

				//保存至 cache
				string path		= Path.Combine(Application.StartupPath,"defaultDataConfig.xml");
				cache.Add("DefaultDataConfigFile",path );

				return path;
			}
		}

		/// <summary>
		/// 数据配置档案..
		/// </summary>
		public static string DataConfigFile
		{
			get
			{	
				// Also a fixed file next to the executable. This is the file that both
				// LoadDataConfig and SaveDataConfig use.
				if(cache["DataConfigFile"] != null)
				{
					return (string) cache["DataConfigFile"] ;
				}

				//保存至 cache
				string path		= Path.Combine(Application.StartupPath,"dataConfig.xml");
				cache.Add("DataConfigFile",path );

				return path;
			}
		}
		/// <summary>
		/// 延迟上传Log时间
		/// </summary>
		public static int DelayLogSeconds
		{
			get
			{
				//延迟上传Log时间
				if(cache["DelayLogSeconds"] != null)
				{
					return (int)cache["DelayLogSeconds"] ;
				}
				// 300 seconds is the default handed to Utils.ParseInt. The interval and count
				// properties below repeat this pattern with their own defaults.
				int secs=Utils.ParseInt(appConfig["DelayLogSeconds"],300);
				cache.Add("DelayLogSeconds", secs);//保存入cache
				return secs;
			}
			set
			{
				// No range check is applied. Any int, including zero or a negative number, is
				// cached and saved as its decimal text.
				cache["DelayLogSeconds"] = value;//保存入cache
				appConfig.Save("DelayLogSeconds",value.ToString());
			}
		}

		/// <summary>
		/// 间隔执行监控的间隔时间（单位：秒）
		/// </summary>
		public static int MonitorIntervalSeconds
		{
			get
			{
				//每隔 ... 执行监控任务
				if(cache["MonitorIntervalSeconds"] != null)
				{
					return (int)cache["MonitorIntervalSeconds"] ;
				}
				// Default of 3 seconds between monitor runs.
				int secs=Utils.ParseInt(appConfig["MonitorIntervalSeconds"],3);
				cache.Add("MonitorIntervalSeconds", secs);//保存入cache
				return secs;
			}
			set
			{
				cache["MonitorIntervalSeconds"] = value;//保存入cache
				appConfig.Save("MonitorIntervalSeconds",value.ToString());
			}
		}

		/// <summary>
		/// 验证回话有效性间隔时间（单位：秒）
		/// </summary>
		public static int ValidateLoginIntervalSeconds
		{
			get
			{
				//验证登陆有效性的时间间隔..
				if(cache["ValidateLoginIntervalSeconds"] != null)
				{
					return (int)cache["ValidateLoginIntervalSeconds"] ;
				}
				// Default of 30 seconds between login validity checks.
				int secs=Utils.ParseInt(appConfig["ValidateLoginIntervalSeconds"],30);
				cache.Add("ValidateLoginIntervalSeconds", secs);//保存入cache
				return secs;
			}
			set
			{
				cache["ValidateLoginIntervalSeconds"] = value;//保存入cache
				appConfig.Save("ValidateLoginIntervalSeconds",value.ToString());
			}
		}

		/// <summary>
		/// 操作失败后重试的时间间隔（单位：秒）
		/// </summary>
		public static int TryAgainSeconds
		{
			get
			{
				//...重试的时间间隔

				if(cache["TryAgainSeconds"] != null)
				{
					return (int)cache["TryAgainSeconds"] ;
				}
				// Default of 30 seconds before a failed operation is tried again.
				int secs=Utils.ParseInt(appConfig["TryAgainSeconds"],30);
				cache.Add("TryAgainSeconds", secs);//保存入cache
				return secs;
			}
			set
			{
				cache["TryAgainSeconds"] = value;//保存入cache
				appConfig.Save("TryAgainSeconds",value.ToString());
			}
		}

		/// <summary>
		/// 重复尝试次数
		/// </summary>
		public static int DataFailTryAgainTimes
		{
			get
			{
				//重试次数
				if(cache["DataFailTryAgainTimes"] != null)
				{
					return (int)cache["DataFailTryAgainTimes"] ;
				}
				// A count, not seconds. The default is 3.
				int val=Utils.ParseInt(appConfig["DataFailTryAgainTimes"],3);
				cache.Add("DataFailTryAgainTimes", val);//保存入cache
				return val;
			}
			set
			{
				cache["DataFailTryAgainTimes"] = value;//保存入cache
				appConfig.Save("DataFailTryAgainTimes",value.ToString());
			}
		}

		/// <summary>
		/// 接收订单信息的时间间隔（秒）
		/// </summary>
		public static int ReceiveDataIntervalSeconds
		{
			get
			{
				if(cache["ReceiveDataIntervalSeconds"] != null)
				{
					return (int)cache["ReceiveDataIntervalSeconds"] ;
				}
				// Default of 20 seconds between order receives.
				int secs=Utils.ParseInt(appConfig["ReceiveDataIntervalSeconds"],20);
				cache.Add("ReceiveDataIntervalSeconds", secs);//保存入cache
				return secs;
			}
			set
			{
				cache["ReceiveDataIntervalSeconds"] = value;//保存入cache
				appConfig.Save("ReceiveDataIntervalSeconds",value.ToString());
			}
		}

		/// <summary>
		/// 接收订单信息的超时时间（秒）
		/// </summary>
		public static int ReceiveDataTimeoutSeconds
		{
			get
			{
				if(cache["ReceiveDataTimeoutSeconds"] != null)
				{
					return (int)cache["ReceiveDataTimeoutSeconds"] ;
				}
				// Default timeout of 30 seconds for receiving orders.
				int secs=Utils.ParseInt(appConfig["ReceiveDataTimeoutSeconds"],30);
				cache.Add("ReceiveDataTimeoutSeconds", secs);//保存入cache
				return secs;
			}
			set
			{
				cache["ReceiveDataTimeoutSeconds"] = value;//保存入cache
				appConfig.Save("ReceiveDataTimeoutSeconds",value.ToString());
			}
		}

		/// <summary>
		/// 后台数据检查的时间间隔（秒）
		/// </summary>
		public static int CheckIntervalSeconds
		{
			get
			{ 
				if(cache["CheckIntervalSeconds"] != null)
				{
					return (int)cache["CheckIntervalSeconds"] ;
				}
				// Default of 20 seconds between background checks.
				int secs=Utils.ParseInt(appConfig["CheckIntervalSeconds"],20);
				cache.Add("CheckIntervalSeconds", secs);//保存入cache
				return secs;
			}
			set
			{
				cache["CheckIntervalSeconds"] = value;//保存入cache
				appConfig.Save("CheckIntervalSeconds",value.ToString());
			}
		}

		/// <summary>
		/// 后台数据检查的任务超时时间（秒）
		/// </summary>
		public static int CheckTaskTimeoutSeconds
		{
			get
			{
				if(cache["CheckTaskTimeoutSeconds"] != null)
				{
					return (int)cache["CheckTaskTimeoutSeconds"] ;
				}
				// Default timeout of 30 seconds for a background check task.
				int secs=Utils.ParseInt(appConfig["CheckTaskTimeoutSeconds"],30);
				cache.Add("CheckTaskTimeoutSeconds", secs);//保存入cache
				return secs;
			}
			set
			{
				cache["CheckTaskTimeoutSeconds"] = value;//保存入cache
				appConfig.Save("CheckTaskTimeoutSeconds",value.ToString());
			}
		}

		/// <summary>
		/// 系统是否已经设置成功?
		/// </summary>
		public static bool IsConfigured
		{
			get
			{
				// Each operand reads through its cached property. Because && stops at the first
				// false operand, the token file is only looked for when the URL, user and password
				// are all non-empty. File.Exists is checked fresh on every call, while the path
				// itself comes from the cache.
				return BeldeVanApiServiceUrl   != string.Empty 
					&& ServerAdminUser != string.Empty 
					&& ServerAdminPassword != string.Empty
					&& File.Exists(ServiceTokenFile);
			}
		}

		/// <summary>
		/// 服务器网址
		/// </summary>
		public static string ServerUrl
		{
			get
			{
				if(cache["ServerUrl"] != null)
				{
					return (string)cache["ServerUrl"];
				}

				string serverUrl="";
				// Derived from the API URL and cached separately, so it keeps its old value after
				// that URL is set, until Reload.
				if(BeldeVanApiServiceUrl != string.Empty)
				{
					try
					{
						// If the URL cannot be parsed, the Uri constructor throws before serverUrl
						// is assigned. The empty catch swallows the exception, and the empty
						// string is cached.
						Uri uri=new Uri(BeldeVanApiServiceUrl);
						serverUrl=uri.Host;

						//如果带有端口，制加端口号...
						if(uri.Port != 80)
						{
							serverUrl = serverUrl + ":" + uri.Port ;
						}
					}
					catch{}
				}
				cache.Add("ServerUrl",serverUrl);
				return serverUrl;
			}
		}
		/// <summary>
		/// 后台管理员用户名称
		/// </summary>
		public static string ServerAdminUser
		{
			get
			{	

				if(cache["ServerAdminUser"] != null)
				{
					return  (string) cache["ServerAdminUser"] ;
				}
				// An empty string is the default, which makes IsConfigured false until a user is
				// saved.
				string val = Utils.ParseString(appConfig["ServerAdminUser"],string.Empty);
				cache.Add("ServerAdminUser",val);		//保存入cache中
				return val;
			}
			set
			{
				//保存入cache中
				cache["ServerAdminUser"] = value;
				//保存至配置文件
				appConfig.Save("ServerAdminUser",value.ToString());
			}
		}
		/// <summary>
		/// 后台管理员登陆密码
		/// </summary>
		public static string ServerAdminPassword
		{
			get
			{	

				if(cache["ServerAdminPassword"] != null)
				{
					return  (string) cache["ServerAdminPassword"] ;
				}
				// Stored in the config file as the given text. With SaveAccount off,
				// SetLoginConfigData blanks it again.
				string val = Utils.ParseString(appConfig["ServerAdminPassword"],string.Empty);
				cache.Add("ServerAdminPassword",val);		//保存入cache中
				return val;
			}
			set
			{
				//保存入cache中
				cache["ServerAdminPassword"] = value;
				//保存至配置文件
				appConfig.Save("ServerAdminPassword",value.ToString());
			}
		}

		/// <summary>
		/// 后台管理员登陆方式
		/// 0:使用 SSO 直接从客户端登陆
		/// 1:为了安全，使用密码加密登陆
		/// </summary>
		public static int ServerAdminLoginAs
		{
			get
			{	

				if(cache["ServerAdminLoginAs"] != null)
				{
					return  (int) cache["ServerAdminLoginAs"] ;
				}
				// 0 is the default passed to Utils.ParseInt when the key gives no number.
				int val = Utils.ParseInt(appConfig["ServerAdminLoginAs"],0);

				cache.Add("ServerAdminLoginAs",val);					//保存入cache中
				return val;
			}
			set
			{
				//保存入cache中
				cache["ServerAdminLoginAs"] = value;
				//保存至配置文件
				appConfig.Save("ServerAdminLoginAs",value.ToString());
			}
		}

		/// <summary>
		/// Token 文件路径
		/// </summary>
		public static string ServiceTokenFile
		{
			get
			{
				if(cache["ServiceTokenFile"] != null)
				{
					return (string)cache["ServiceTokenFile"];
				}

				// The default "~/token.cer" resolves to token.cer in the executable's folder.
				string val	= Utils.ParseString(appConfig["ServiceTokenFile"],"~/token.cer");

				if(val.StartsWith("~/"))
				{
					// Same "~/" rule as OrderDataPath. For example, "~/token.cer" (11 characters)
					// becomes Substring(2, 9), which is "token.cer".
					val = Path.Combine(Application.StartupPath,val.Substring(2,val.Length-2));
				}

				//保存入 cache..
				cache.Add("ServiceTokenFile",val);			

				return val ;
			}

		}

		/// <summary>
		/// 使用的票据
		/// </summary>
		public static ServiceToken ServiceToken
		{
			get
			{
				if(cache["ServiceToken"] != null)
				{
					return (ServiceToken)cache["ServiceToken"];
				}
				// Reads the token from ServiceTokenFile through TokenService.
				ServiceToken val = (new  TokenService()).GetServiceTokenFromFile(ServiceTokenFile);

				// A null result is replaced by EmptyServiceToken, so this getter does not return
				// null.
				if(val==null)
				{
					val = new EmptyServiceToken();
				}

				//保存入 cache..
				cache.Add("ServiceToken",val);			
				// The token is cached, so a token file written later is only read after Reload.
				return val ;
			}
		}

		/// <summary>
		/// 设置或者获取 API 的WebService地址...
		/// </summary>
		public static string BeldeVanApiServiceUrl
		{
			get
			{	
				if(cache["BeldeVanApiServiceUrl"] != null)
				{
					return  (string) cache["BeldeVanApiServiceUrl"] ;
				}
				// The getter and the setter both pass the value through Utils.FormalUrl, so the
				// cache and the file hold the same formatted URL.
				string val = Utils.ParseString(appConfig["BeldeVanApiServiceUrl"],"");

				//Format url..
				val = Utils.FormalUrl(val);

				cache.Add("BeldeVanApiServiceUrl",val);		//保存入cache中

				return val;
			}
			// Setting this does not clear the URLs derived from it (ServerUrl, the SOAP URL, the
			// admin pages and RedirectUrl). Those stay cached until Reload.
			set
			{
				//Format Url..
				string val = Utils.FormalUrl(value);

				//保存入cache中
				cache["BeldeVanApiServiceUrl"] = val;

				//保存入配置文件
				appConfig.Save("BeldeVanApiServiceUrl",val);
			}
		}

		/// <summary>
		/// 设置或者获取 BeldeVanTip 的WebService地址...
		/// </summary>
		public static string TipServiceUrl
		{
			get
			{
				if(cache["TipServiceUrl"] != null)
				{
					return  (string) cache["TipServiceUrl"] ;
				}
				// No setter: this URL comes only from the config file. SetLoginConfigData copies
				// it out but never writes it back.
				string val = Utils.ParseString(appConfig["TipServiceUrl"],"");

				//格式化网址：包括加入 http:// 和 去掉 /
				val = Utils.FormalUrl(val);

				cache.Add("TipServiceUrl",val);//保存入cache中
				return val;
			}
		}

		#endregion
		#endregion
		#region Soap Web Service...

		/// <summary>
		/// BeldeVan Api Soap
		/// </summary>
		public static string BeldeVanSoapApiServiceUrl
		{
			get
			{
				
				// Joins the path that Utils.GetUrlPath takes from BeldeVanApiServiceUrl with
				// "/api.php", then formats the result with Utils.FormalUrl in the same way as the
				// base URL.
				if(cache["BeldeVanSoapApiServiceUrl"] != null)
				{
					return  (string)cache["BeldeVanSoapApiServiceUrl"] ;
				}
				
				//Soap API..
				string val = Utils.CombineUrl(Utils.GetUrlPath(BeldeVanApiServiceUrl),"/api.php");

				//Format url..
				val = Utils.FormalUrl(val);

				//保存入cache中
				cache.Add("BeldeVanSoapApiServiceUrl",val);		
				return val ;
			}
		}



		#endregion

		#region 页面URL网址：

		/// <summary>
		/// 客户端统计..
		/// </summary>
		public static string BeldeVanClientStatUrl{
			get
			{
				// A constant that is neither read from the config file nor cached.
				return "http://stats.example/scripts/desktop.php";
			}
		}

		/// <summary>
		/// 订单管理URL..
		/// </summary>
		public static string AdminOrderUrl
		{
			get
			{
				//管理站点的订单链接...
				if(cache["AdminOrderUrl"] != null)
				{
					// Built by joining the API URL's path with a suffix starting "/../shopadmin/",
					// which steps up one level from the API path.
					return  (string) cache["AdminOrderUrl"] ;
				}
				//保存入cache中
				string val= Utils.CombineUrl(Utils.GetUrlPath(BeldeVanApiServiceUrl),"/../shopadmin/admin_order.php");
				cache.Add("AdminOrderUrl",val);
				return val;
			}
		}
		/// <summary>
		/// 消息通知页面...
		/// </summary>
		public static string AdminOrderMessageUrl
		{
			get
			{
				if(cache["AdminOrderMessageUrl"] != null)
				{
					// Same construction as AdminOrderUrl, ending in admin_userback.php.
					return  (string) cache["AdminOrderMessageUrl"] ;
				}
				//保存入cache中
				string val= Utils.CombineUrl(Utils.GetUrlPath(BeldeVanApiServiceUrl),"/../shopadmin/admin_userback.php");
				cache.Add("AdminOrderMessageUrl",val);//保存入cache中
				return val;
			}
		}

		/// <summary>
		/// 商品评论的管理页面...
		/// </summary>
		public static string AdminGoodsCommentUrl
		{
			get
			{
				if(cache["AdminGoodsCommentUrl"] != null)
				{
					// Same construction as AdminOrderUrl, ending in admin_comment.php.
					return  (string) cache["AdminGoodsCommentUrl"] ;
				}
				//保存入cache中
				string val= Utils.CombineUrl(Utils.GetUrlPath(BeldeVanApiServiceUrl),"/../shopadmin/admin_comment.php");
				cache.Add("AdminGoodsCommentUrl",val);//保存入cache中
				return val;
			}
		}

		/// <summary>
		/// 留言管理链接
		/// </summary>
		public static string AdminShopBbsUrl
		{
			get
			{
				if(cache["AdminShopBbsUrl"] != null)
				{
					// Same construction as AdminOrderUrl, ending in admin_bbs.php.
					return  (string) cache["AdminShopBbsUrl"] ;
				}
				//保存入cache中
				string val= Utils.CombineUrl(Utils.GetUrlPath(BeldeVanApiServiceUrl),"/../shopadmin/admin_bbs.php");
				cache.Add("AdminShopBbsUrl",val);//保存入cache中
				return val;
			}
		}
		#endregion

		#region 显示的配置

		/// <summary>
		/// Web Service消息通知任务后显示消息的时间
		/// </summary>
		public static int ShowMessageTipSeconds
		{
			get
			{
				if(cache["ShowMessageTipSeconds"] != null)
				{
					return  (int) cache["ShowMessageTipSeconds"] ;
				}
				// Default of 30 seconds.
				int val = Utils.ParseInt(appConfig["ShowMessageTipSeconds"],30);

				//保存入cacae
				cache.Add("ShowMessageTipSeconds",val);//保存入cache中
				return val;
			}
			set
			{
				//保存入cache中
				cache["ShowMessageTipSeconds"] = value;

				//保存入配置文件
				appConfig.Save("ShowMessageTipSeconds",value.ToString());
			}
		}
		/// <summary>
		/// 转向URL
		/// </summary>
		public static string RedirectUrl
		{
			get
			{
				if(cache["RedirectUrl"] != null)
				{
					return  (string) cache["RedirectUrl"] ;
				}
				// Joins the API path with "/redirect.php". Unlike the SOAP URL, the result is not
				// passed through Utils.FormalUrl.
				string val = Utils.CombineUrl(Utils.GetUrlPath(BeldeVanApiServiceUrl),"/redirect.php");

				//保存入cacae
				cache.Add("RedirectUrl",val);//保存入cache中
				return val;
			}
		}


		#endregion

		#region 检查时间
		/// <summary>
		/// 上次的检查订单的时间
		/// </summary>
		public static DateTime LastCheckOrderTime
		{
			get
			{
				if(cache["LastCheckOrderTime"] != null)
				{
					return  (DateTime) cache["LastCheckOrderTime"] ;
				}
				// Falls back to the Unix epoch value built here when no time has been saved.
				DateTime val = Utils.ParseDateTime(appConfig["LastCheckOrderTime"],
					new DateTime(1970,01,01,0,0,0,0));

				//保存入cache中
				cache["LastCheckOrderTime"] = val ;
				return val;

			}
			// Saved with DateTime.ToString(), whose format follows the current culture, and read
			// back through Utils.ParseDateTime.
			set
			{
				//保存入cache中
				cache["LastCheckOrderTime"] = value;

				//保存入配置文件
				appConfig.Save("LastCheckOrderTime",value.ToString());
			}
		}


		/// <summary>
		/// 上一次检查信息联系的时间
		/// </summary>
		public static DateTime LastCheckOrderMessageTime
		{
			get
			{
				if(cache["LastCheckOrderMessageTime"] != null)
				{
					return  (DateTime) cache["LastCheckOrderMessageTime"] ;
				}
				// Same epoch default and save format as LastCheckOrderTime.
				DateTime val = Utils.ParseDateTime(appConfig["LastCheckOrderMessageTime"],
					new DateTime(1970,01,01,0,0,0,0));

				//保存入cache中
				cache["LastCheckOrderMessageTime"] = val ;
				return val;
			}
			set
			{
				//保存入cache中
				cache["LastCheckOrderMessageTime"] = value;

				//保存入配置文件
				appConfig.Save("LastCheckOrderMessageTime",value.ToString());
			}
		}


		/// <summary>
		/// 上一次检查 留言本的时间
		/// </summary>
		public static DateTime LastCheckShopBBSTime
		{
			get
			{
				if(cache["LastCheckShopBBSTime"] != null)
				{
					return  (DateTime) cache["LastCheckShopBBSTime"] ;
				}
				// Same epoch default and save format as LastCheckOrderTime.
				DateTime val = Utils.ParseDateTime(appConfig["LastCheckShopBBSTime"],
					new DateTime(1970,01,01,0,0,0,0));

				//保存入cache中
				cache["LastCheckShopBBSTime"] = val ;
				return val;
			}
			set
			{
				//保存入cache中
				cache["LastCheckShopBBSTime"] = value;

				//保存入配置文件
				appConfig.Save("LastCheckShopBBSTime",value.ToString());
			}
		}


		/// <summary>
		/// 上一次检查 商品评论信息的时间
		/// </summary>
		public static DateTime LastCheckGoodsCommentTime
		{
			get
			{
				if(cache["LastCheckGoodsCommentTime"] != null)
				{
					return  (DateTime) cache["LastCheckGoodsCommentTime"] ;
				}
				// Same epoch default and save format as LastCheckOrderTime.
				DateTime val = Utils.ParseDateTime(appConfig["LastCheckGoodsCommentTime"],
					new DateTime(1970,01,01,0,0,0,0));

				//保存入cache中
				cache["LastCheckGoodsCommentTime"] = val ;
				return val;
			}
			set
			{
				//保存入cache中
				cache["LastCheckGoodsCommentTime"] = value;

				//保存入配置文件
				appConfig.Save("LastCheckGoodsCommentTime",value.ToString());
			}
		}


		#endregion

		#region 声音通知

		/// <summary>
		/// 提示用户有新订单后,至少有多少单时通知
		/// </summary>
		public static int NewOrderCountForNotify
		{
			get
			{
				if(cache["NewOrderCountForNotify"] != null)
				{
					return (int)cache["NewOrderCountForNotify"] ;
				}
				// 0 is the default passed to Utils.ParseInt.
				int val=Utils.ParseInt(appConfig["NewOrderCountForNotify"],0);
				cache.Add("NewOrderCountForNotify", val);//保存入cache
				return val;
			}
			set
			{
				cache["NewOrderCountForNotify"] = value;//保存入cache
				appConfig.Save("NewOrderCountForNotify",value.ToString());
			}
		}
		
		/// <summary>
		/// 声音文件 设置；default(系统默认)，file(通过FILE指定声音文件)
		/// </summary>
		/// <remarks>
		/// file下的声音文件可从参数 SoundFile 中获取...
		/// </remarks>
		public static string NotifySound
		{
			get
			{
				if(cache["NotifySound"] != null)
				{
					return (string)cache["NotifySound"];
				}
				// The default "default" makes GetSoundFile return notify.wav in the executable's
				// folder. Any other text is returned as a file path.
				string val=Utils.ParseString(appConfig["NotifySound"],"default");
				cache["NotifySound"] = val;
				return val;
			}
			set
			{
				cache["NotifySound"] = value;//保存入cache
				appConfig.Save("NotifySound",value.ToString());
			}
		}

		/// <summary>
		/// 消息通知声音 设置；default(系统默认)，file(通过FILE指定声音文件)
		/// </summary>
		/// <remarks>
		/// file下的声音文件可从参数 SoundFile 中获取...
		/// </remarks>
		public static string MessageNotifySound
		{
			get
			{
				if(cache["MessageNotifySound"] != null)
				{
					return (string)cache["MessageNotifySound"];
				}
				// The default here is an empty string, not "default", so GetSoundFile returns ""
				// unless a value has been saved.
				string val=Utils.ParseString(appConfig["MessageNotifySound"],"");
				cache["MessageNotifySound"] = val;
				return val;
			}
			set
			{
				cache["MessageNotifySound"] = value;//保存入cache
				appConfig.Save("MessageNotifySound",value.ToString());
			}
		}
		
		/// <summary>
		/// 获取声音文件名称...
		/// </summary>
		/// <param name="sound">default:系统默认声音文件，其它：指定声音文件</param>
		public static string GetSoundFile(string sound)
		{
			//系统默认声音文件

			if(sound=="default")
			{
				// Uses an exact, case-sensitive comparison, so "Default" is not matched and is
				// returned as a path.
				return DEFAULT_SOUND;
			}
			
			return sound; //指定声音文件...
		}

		/// <summary>
		/// 声音文件设置
		/// </summary>
		private static readonly string DEFAULT_SOUND = Path.Combine(Application.StartupPath,"notify.wav");
		#endregion

		#region 临时方案...
		/// <summary>
		/// 当前的 ShopID
		/// </summary>
		public static int ShopID=0;
		#endregion
	}
}
