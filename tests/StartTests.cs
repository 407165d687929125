/*
 * Runs the real ShopReminder.exe under mono in a temp folder that holds its libraries, config
 * files, zh-TW resources and the fixture's token. Config writes ShopReminder.exe.config from
 * key=value pairs, and WaitFor polls until a condition holds. Results are checked through files:
 * saved orders, the order index and messages under Data/, the config after login, status lines in
 * Log/, and the logs from the updater and from a script put in place of the new version. Dispose
 * kills the program if it is still running before deleting the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using ShopReminder.Components;
using ZenvaDor.Schema;
using Xunit;

namespace ShopReminder.Tests
{
	/// <summary>
	/// 像用户一样启动 ShopReminder.exe：程序和它的文件在临时目录，API 为替身
	/// </summary>
	[Collection("Desktop")]
	public class StartTests : IClassFixture<ShopApi>, IDisposable
	{
		readonly ShopApi api;
		readonly string dir = AppRun.Dir("ShopReminder.exe", "ShopLib.dll", "ShopUI.dll", "ZenvaDor.Definitions.dll", "dataConfig.xml", "defaultDataConfig.xml", "notify.wav");
		/// <summary>
		/// Taken once, so the file names and the edited order times agree even across midnight.
		/// </summary>
		readonly DateTime today = DateTime.Now;
		/// <summary>
		/// The host in the API URL; the proxy test replaces it with a name that only the proxy path
		/// can reach.
		/// </summary>
		string host = "127.0.0.1";
		Process app;

		public StartTests(ShopApi api)
		{
			this.api = api;
			Directory.CreateDirectory(Path.Combine(dir, "zh-TW"));
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "zh-TW/ShopLib.resources.dll"), Path.Combine(dir, "zh-TW/ShopLib.resources.dll"));
			File.Copy(api.Token, Path.Combine(dir, "token.cer"));
		}

		public void Dispose()
		{
			if (app != null && !app.HasExited) app.Kill();
			if (app != null) app.WaitForExit();
			Directory.Delete(dir, true);
		}

		string Config(bool autoLogin, string password, params string[] more)
		{
			string file = Path.Combine(dir, "ShopReminder.exe.config");
			// Each pair is split at '=' and only the first two parts are used, so a value
			// containing '=' is cut. Example: autoLogin true becomes <add key="AutoLogin"
			// value="True" />.
			File.WriteAllText(file, "<configuration><appSettings>" + string.Concat(new[] {
				"BeldeVanApiServiceUrl=" + api.Url.Replace("127.0.0.1", host), "ServerAdminUser=admin", "ServerAdminPassword=" + password,
				"SaveAccount=True", "AutoLogin=" + autoLogin, "CheckIntervalSeconds=5" }.Concat(more)
				.Select(kv => "<add key=\"" + kv.Split('=')[0] + "\" value=\"" + kv.Split('=')[1] + "\" />")) + "</appSettings></configuration>");
			return file;
		}

		static bool WaitFor(Func<bool> done, int seconds)
		{
			// Checks every 500 ms for up to seconds * 2 tries, then once more, so the final state
			// decides the result.
			for (int i = 0; i < seconds * 2 && !done(); i++) Thread.Sleep(500);
			return done();
		}

		/// <summary>自动登录后监视：新订单连同商品存入今天的订单文件（与已有的合并）并记入索引，订单留言存入 orderMessage.dat；
		/// 设了代理时 API 和 SOAP 的请求都经代理（替身也接受代理式请求；API 的主机名只有经代理才到得了）</summary>
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void AutoLoginWatchesAndSavesNewOrdersAndMessages(bool throughProxy)
		{
			// .invalid is a reserved top-level domain that never resolves, so the API can be
			// reached only through the proxy at 127.0.0.1.
			if (throughProxy) host = "shop.invalid";
			// Both cases pass the same proxy address and port; only useProxy differs.
			Config(true, "21232f297a57a5a743894a0e4a801fc3", "useProxy=" + throughProxy, "proxyAddr=127.0.0.1", "proxyPort=" + api.Port);
			// Sets every order time to today so that the orders belong in today's day file.
			api.Edit(s => Regex.Replace(s, "\"ordertimevalue\": \"[^\"]*\"", "\"ordertimevalue\": \"" + today.ToString("yyyy-MM-dd HH:mm:ss") + "\""));
			string month = Path.Combine(dir, "Data", today.ToString("yyyyMM")), day = Path.Combine(month, today.ToString("yyyyMMdd") + ".dat");
			OrderControl earlier = new OrderControl();
			orders.orderRow row = earlier.Orders.order.NeworderRow();
			row.orderid = "EARLIER";
			earlier.Orders.order.AddorderRow(row);
			// An order already in today's file checks that new orders are merged with it rather
			// than replacing it.
			earlier.SaveOrdersToFile(day);

			app = AppRun.Start(dir, "mono", "ShopReminder.exe -noupdate");
			// Waits up to 90 s for the messages file and for the second order's id in the day
			// file.
			Assert.True(WaitFor(() => File.Exists(Path.Combine(month, "orderMessage.dat")) && File.ReadAllText(day).Contains("2026121010320"), 90), "no orders/messages saved");
			// The extra second lets writes that follow these files settle before they are read.
			Thread.Sleep(1000);

			orders saved = new orders();
			saved.ReadXml(day);
			Assert.Equal(new[] { "2026121009150", "2026121010320", "EARLIER" }, saved.order.Rows.Cast<orders.orderRow>().Select(r => r.orderid).OrderBy(s => s));
			// Items are compared in file order, not sorted.
			Assert.Equal(new[] { "G1001", "G2002", "B3003", "B3004" }, saved.orderitem.Rows.Cast<orders.orderitemRow>().Select(r => r.bn));
			string[] index = File.ReadAllLines(Path.Combine(dir, "Data/orderIndex.dat"));
			// Index lines have the form orderid=yyyyMMdd.
			Assert.Contains("2026121010320=" + today.ToString("yyyyMMdd"), index);
			orderMessages messages = new orderMessages();
			messages.ReadXml(Path.Combine(month, "orderMessage.dat"));
			Assert.Equal("能否改成顺丰发货？", ((orderMessages.orderMessageRow)messages.orderMessage.Rows[0]).message);
		}

		/// <summary>没有自动登录时显示登录窗口；输入密码回车即登录，帐户存入配置文件</summary>
		[Fact]
		public void WithoutAutoLoginTheLoginDialogLogsIn()
		{
			string config = Config(false, "");
			app = AppRun.Start(dir, "mono", "ShopReminder.exe -noupdate");
			// Waits for a visible window matching the name, focuses it, pauses 1 s and types
			// admin; Return then submits the dialog.
			Assert.Equal(0, AppRun.Wait(AppRun.Start(dir, "xdotool", "search --sync --onlyvisible --name ShopEx windowfocus --sync %1 sleep 1 type admin"), 30000));
			Assert.Equal(0, AppRun.Wait(AppRun.Start(dir, "xdotool", "key Return"), 30000));
			// Login succeeded once the saved password hash appears in the config; the config text
			// serves as the failure message.
			Assert.True(WaitFor(() => File.ReadAllText(config).Contains("21232f297a57a5a743894a0e4a801fc3"), 30), File.ReadAllText(config));
			Assert.False(app.HasExited);
		}

		/// <summary>在线状态：替身停掉时监视改为 Offline，再回答时改回 Online（见 Log/ 中的日志）</summary>
		[Fact]
		public void MonitorGoesOfflineWhenApiStopsAndOnlineWhenItAnswers()
		{
			// Intervals of 1 s make status changes appear within the waits below.
			Config(true, "21232f297a57a5a743894a0e4a801fc3", "ValidateLoginIntervalSeconds=1", "TryAgainSeconds=1", "MonitorIntervalSeconds=1");
			// Counts "Monitor:Status Changed To" lines for status across all files in Log/, or 0
			// while the folder does not exist yet.
			Func<string, int> count = status => Directory.Exists(Path.Combine(dir, "Log")) ? Regex.Matches(string.Concat(Directory.GetFiles(Path.Combine(dir, "Log"))
				.Select(File.ReadAllText)), "Monitor:Status Changed To " + status).Count : 0;
			app = AppRun.Start(dir, "mono", "ShopReminder.exe -noupdate");
			try
			{
				Assert.True(WaitFor(() => count("Online") == 1, 60), "not online");
				// The finally restarts the server on the same port even if an assert fails,
				// because other tests share the fixture.
				api.Stop();
				Assert.True(WaitFor(() => count("Offline") == 1, 30), "not offline");
			}
			finally { api.Start(); }
			Assert.True(WaitFor(() => count("Online") == 2, 30), "not online again");
		}

		/// <summary>不带 -noupdate：以本程序的路径启动 VelreVio；已有 newver.xml 时程序退出，由 VelreVio 更新后以 -noupdate 重启</summary>
		[Fact]
		public void WithoutNoUpdateTheUpdaterGetsTheProgramsPath()
		{
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VelreVio.exe"), Path.Combine(dir, "VelreVio.exe"));
			// ver.xml holds version 1 and newver.xml version 2, so an update is already pending at
			// start.
			Func<int, string> info = v => "<UpdateInfo><Update><UpdateUrl>-</UpdateUrl><UpdateVer>" + v + "</UpdateVer><Item><File>ShopReminder.exe</File><Ver>1.0." + v + "</Ver><Url>-</Url></Item></Update></UpdateInfo>";
			File.WriteAllText(Path.Combine(dir, "ver.xml"), info(1));
			File.WriteAllText(Path.Combine(dir, "newver.xml"), info(2));
			Directory.CreateDirectory(Path.Combine(dir, "cache")); // 新版本是个记下启动参数的脚本
			// The new ShopReminder.exe is a shell script that writes its arguments to started.log
			// in its own folder.
			File.WriteAllText(Path.Combine(dir, "cache/ShopReminder.exe"), "#!/bin/sh\necho \"$*\" > \"$(dirname \"$0\")/started.log\"\n");
			AppRun.Wait(AppRun.Start(dir, "chmod", "+x ShopReminder.exe cache/ShopReminder.exe"));
			// The program must exit with code 0 within 30 s instead of running on.
			Assert.Equal(0, AppRun.Wait(app = AppRun.Start(dir, "mono", "ShopReminder.exe"), 30000));
			// The restarted program must receive -noupdate.
			Assert.Equal("-noupdate", AppRun.ReadWhenThere(Path.Combine(dir, "started.log")));
			Assert.Contains("start by:" + Path.Combine(dir, "ShopReminder.exe"), File.ReadAllText(Path.Combine(dir, "velrevio.log")));
		}
	}
}
