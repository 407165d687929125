/*
 * Drives the shared ShopUI forms on the test thread through UI. It covers ProgressForm with a
 * sleeping operation, ConfigForm in config and login mode against the ShopApi fixture, and
 * ColumnConfigForm on the column settings files. One API server is shared by all tests of the
 * class, while each test instance gets its own token folder. Dispose resets the Context culture
 * and both thread cultures, which the login test changes, and deletes that folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ShopLib;
using ShopLib.Config;
using ShopLib.Operation;
using ShopLib.Util;
using ShopUI;
using Xunit;

namespace ShopReminder.Tests
{
	/// <summary>
	/// 共用窗体：在测试线程上显示，由 UI 按步骤操作
	/// </summary>
	[Collection("Desktop")]
	public class ShopUITests : IClassFixture<ShopApi>, IDisposable
	{
		readonly ShopApi api;
		/// <summary>
		/// Empty URLs, user and password make ConfigForm start blank; each test fills in only what
		/// it needs.
		/// </summary>
		readonly LoginConfigData config = new LoginConfigData { TipServiceUrl = "", ServiceUrl = "", LoginUser = "", LoginPass = "" };
		readonly UI ui = new UI();
		/// <summary>
		/// Captured so that Dispose can restore them after a language switch.
		/// </summary>
		readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture, uiCulture = Thread.CurrentThread.CurrentUICulture;

		public ShopUITests(ShopApi api)
		{
			this.api = api;
			// The token path points into a new empty folder, so no certificate exists until a test
			// copies or imports one.
			config.TokenFile = Path.Combine(AppRun.Dir(), "token.cer");
		}

		public void Dispose()
		{
			Context.Current.InitCulture("");
			Thread.CurrentThread.CurrentCulture = culture;
			Thread.CurrentThread.CurrentUICulture = uiCulture;
			Directory.Delete(Path.GetDirectoryName(config.TokenFile), true);
		}

		/// <summary>
		/// The only work is a sleep; subscribers are ignored, so no progress is ever reported.
		/// </summary>
		class SleepOperation : IOperation
		{
			readonly int ms;
			public SleepOperation(int ms) { this.ms = ms; }
			public void ExecOperation() { Thread.Sleep(ms); }
			public void RegisterOperationSubscriber(IOperationSubscriber s) { }
			public string GetName() { return "sleep"; }
		}

		[Theory]
		[InlineData(100, 0, DialogResult.OK)]
		[InlineData(60000, 1, DialogResult.Cancel)]
		public void ProgressFormRunsOperationUntilDoneOrTimeout(int operationMs, int timeoutSeconds, DialogResult expected)
		{
			Stopwatch watch = Stopwatch.StartNew();
			Assert.Equal(expected, new ProgressForm("...", new SleepOperation(operationMs), timeoutSeconds).ShowDialog());
			// The first case sleeps 100 ms with timeout 0 and gives OK. The second sleeps 60 s
			// with a 1 s timeout and gives Cancel. The lower bound is the sleep for the short case
			// and the 1 s timeout for the long one; 10 s caps both.
			Assert.InRange(watch.ElapsedMilliseconds, operationMs < 1000 ? operationMs : 1000, 10000);
		}

		static string Res(string key) { return Context.Current.GetResString(key); }

		void Set(ConfigForm f, string box, string text) { UI.Field<TextBox>(f, box).Text = text; }

		/// <summary>系统配置：导入证书、打开并填写代理，确定后在 ProgressForm 下向 API 验证，Config 得到全部设置</summary>
		[Fact]
		public void ConfigModeImportsCertificateAndChecksAccount()
		{
			ConfigForm f = new ConfigForm(config);
			// Mono 的文件对话框会打开上次的目录（记在 ~/.mono/mwf_config），那个目录可能已不在
			UI.Field<OpenFileDialog>(f, "ofg").InitialDirectory = Path.GetDirectoryName(api.Token);
			string status = null;
			bool[] enabled = null;
			// Steps: post the import link click so the file dialog runs modally, pick the token in
			// it, read the status, open the proxy panel, tick both boxes and fill the fields, and
			// finally post OK, which runs the check.
			Assert.Equal(DialogResult.OK, ui.Drive(f,
				ui.Post(f, () => UI.Call(f, "lbtImportToken_LinkClicked", null, null)),
				UI.PickFile(UI.Field<OpenFileDialog>(f, "ofg"), api.Token),
				() =>
				{
					status = UI.Field<Label>(f, "lblTokenOK").Text;
					UI.Call(f, "btnProxyConfig_LinkClicked", null, null);
					UI.Field<CheckBox>(f, "chkUseProxy").Checked = true;
					UI.Field<CheckBox>(f, "chkProxyNeedLogin").Checked = true;
					// A client height over 313 is taken as the sign that the proxy panel opened.
					enabled = new[] { f.ClientSize.Height > 313, UI.Field<TextBox>(f, "txtProxyAddr").Enabled, UI.Field<TextBox>(f, "txtProxyLoginName").Enabled };
					Set(f, "txtProxyAddr", "127.0.0.1"); // 替身也接受代理式请求
					Set(f, "txtProxyPort", api.Port.ToString());
					Set(f, "txtDomain", api.Url);
					Set(f, "txtAdminUser", "admin");
					Set(f, "txtAdminPass", "admin");
					return true;
				},
				ui.Post(f, () => UI.Call(f, "OK"))));
			// Importing copies the certificate to config.TokenFile.
			Assert.Equal(File.ReadAllText(api.Token), File.ReadAllText(config.TokenFile));
			Assert.Equal(Res("ConfigForm.CertImported"), status);
			Assert.Equal(new[] { true, true, true }, enabled);
			LoginConfigData c = f.Config;
			// The password is kept as Utils.MD5 of the typed text, and ShopID 1 is set by the
			// successful check.
			Assert.Equal(new object[] { api.Url, "admin", Utils.MD5("admin"), 0, 1 }, new object[] { c.ServiceUrl, c.LoginUser, c.LoginPass, c.LoginAs, c.ShopID });
			Assert.Equal(new object[] { true, "127.0.0.1", api.Port, true }, new object[] { c.ProxyConfig.UseProxy, c.ProxyConfig.ProxyAddr, c.ProxyConfig.ProxyPort, c.ProxyConfig.ProxyNeedLogin });
		}

		/// <summary>没有证书、空的 API 地址、用户名、密码各以自己的提示拒绝；密码错误显示登录失败，窗体留着</summary>
		[Fact]
		public void ConfigModeRefusesMissingFieldsAndWrongPassword()
		{
			ConfigForm f = new ConfigForm(config);
			List<string> messages = new List<string>();
			// ok posts the OK handler; message records the text of the box this opens and closes
			// it, so each ok is followed by a message step.
			Func<bool> ok = ui.Post(f, () => UI.Call(f, "OK")), message = UI.Message(messages);
			Assert.Equal(DialogResult.Cancel, ui.Drive(f,
				ok, message,
				() => { File.Copy(api.Token, config.TokenFile); Set(f, "txtDomain", "http://"); return ok(); }, message,
				() => { Set(f, "txtDomain", api.Url); Set(f, "txtAdminUser", " "); return ok(); }, message,
				() => { Set(f, "txtAdminUser", "admin"); return ok(); }, message,
				() => { Set(f, "txtAdminPass", "wrong"); return ok(); }, message,
				() => { f.Close(); return true; }));
			Assert.Equal(new[] { "CertValidateMessage", "APIValidateMessage", "UsernameValidateMessage", "PasswordValidateMessage" }.Select(k => Res("ConfigForm." + k))
				.Concat(new[] { Res("Operation.LoginError") }), messages);
			// A failed check leaves ShopID at 0.
			Assert.Equal(0, f.Config.ShopID);
		}

		/// <summary>登录窗口：语言框切换全部文字；确定后不经 ProgressForm 登录，UM_CheckComplete 到达后以 OK 关闭</summary>
		[Fact]
		public void LoginModeSwitchesLanguageAndLogsIn()
		{
			File.Copy(api.Token, config.TokenFile);
			config.ServiceUrl = api.Url;
			config.LoginUser = "admin";
			config.LoginPass = Utils.MD5("admin");
			ConfigForm f = new ConfigForm(config) { TitleResKey = "LoginForm.Text", LanguageChangeEnabled = true };
			List<string> texts = new List<string>();
			Action read = () => texts.AddRange(new[] { f.Text, UI.Field<Label>(f, "lblUserName").Text });
			Assert.Equal(DialogResult.OK, ui.Drive(f,
				() =>
				{
					ComboBox lng = UI.Field<ComboBox>(f, "cmbLng");
					// Index 1 produces the first pair of expected texts and index 0 the second
					// pair.
					lng.SelectedIndex = 1;
					read();
					lng.SelectedIndex = 0;
					read();
					return true;
				},
				ui.Post(f, () => UI.Call(f, "OK"))));
			Assert.Equal(new[] { "登入 ShopEx小信使", "使用者名稱：", "登录 ShopEx小信使", "用户名称：" }, texts);
			// ShopID 1 shows that the login went through.
			Assert.Equal(1, f.Config.ShopID);
		}

		/// <summary>列选择：列表显示列标题；恢复默认、上移、移除、添加、下移，确定后写入 sort/visible</summary>
		[Fact]
		public void ColumnConfigFormResetsMovesAndSaves()
		{
			dataConfig dc = new dataConfig(), def = new dataConfig();
			dc.ReadXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dataConfig.xml"));
			def.ReadXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "defaultDataConfig.xml"));
			// Only the order table's columns are changed.
			dataConfig.columnConfigRow[] rows = dc.columnConfig.Rows.Cast<dataConfig.columnConfigRow>().Where(r => r.tableConfigRow.tableName == "order").ToArray();
			// Every column is hidden and its sort reversed as 99 - sort, so the free list should
			// show them in reverse of the file's order, with the caption 订单号 last.
			foreach (dataConfig.columnConfigRow r in rows) { r.visible = false; r.sort = 99 - r.sort; }
			string[] expectedCaptions = rows.OrderBy(r => r.sort).Select(r => Res("order." + r.columnName)).ToArray();

			ColumnConfigForm f = new ColumnConfigForm(dc, def, "order");
			ListBox free = UI.Field<ListBox>(f, "lstFree"), cur = UI.Field<ListBox>(f, "lstCur");
			Func<ListBox, string[]> captions = l => l.Items.Cast<object>().Select(i => i.ToString()).ToArray();
			// Selects exactly one item by index, then presses the named button.
			Action<ListBox, int, string> click = (l, i, button) => { l.ClearSelected(); l.SetSelected(i, true); UI.Field<Button>(f, button).PerformClick(); };
			string[] allCaptions = null, afterReset = null;
			Assert.Equal(DialogResult.OK, ui.Drive(f, () =>
			{
				allCaptions = captions(free);
				UI.Field<Button>(f, "btnReset").PerformClick();
				afterReset = captions(cur);
				// After the reset, ordertimevalue at index 1 moves up, is removed from the top,
				// the first free column is added at the end, and orderid moves down below name.
				// This gives the eight columns checked below.
				click(cur, 1, "btnUp");
				click(cur, 0, "btnRemove");
				click(free, 0, "btnAdd");
				click(cur, 0, "btnDown");
				UI.Field<Button>(f, "btnOK").PerformClick();
				return true;
			}));
			Assert.Equal(expectedCaptions, allCaptions);
			Assert.Equal("订单号", allCaptions.Last());
			string[] visible = { "orderid", "ordertimevalue", "name", "total_amount", "ordstatename", "paystatename", "ptypename", "ttypename" };
			Assert.Equal(visible.Select(c => Res("order." + c)), afterReset);
			Assert.Equal(new[] { "name", "orderid", "total_amount", "ordstatename", "paystatename", "ptypename", "ttypename", "areaname" },
				rows.Where(r => r.visible).OrderBy(r => r.sort).Select(r => r.columnName));
			// The visible columns end up with sort 0 to 7 and no gaps.
			Assert.Equal(Enumerable.Range(0, 8), rows.Where(r => r.visible).Select(r => r.sort).OrderBy(s => s));
		}
	}
}
