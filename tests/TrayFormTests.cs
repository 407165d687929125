/*
 * Tests MainForm, OrderForm, MessageForm, SettingForm and the thread exception handler through a
 * driver D that references ShopReminder.exe and runs under mono in a temp folder. Each test writes
 * files under Data/ and the settings for D.exe.config, calls Run with a mode and its arguments,
 * and compares the lines D wrote to out.txt. Some tests also start a ShopApi and give D its URL
 * and token. Message boxes that appear are logged as msg: lines.
 */
using System;
using System.IO;
using System.Linq;
using ShopLib;
using ZenvaDor.Schema;
using Xunit;

namespace ShopReminder.Tests
{
	/// <summary>
	/// 托盘程序的窗体。它们经 SysConfig 读写程序旁的 Data/、.config 和 Log/，
	/// 所以由临时目录里的驱动程序（mcs 编译，引用 ShopReminder.exe）显示并操作，结果写到 out.txt
	/// </summary>
	[Collection("Desktop")]
	public class TrayFormTests : IDisposable
	{
		/// <summary>
		/// A new folder per test instance, holding the exe, its libraries and the column config
		/// files; Dispose deletes it.
		/// </summary>
		readonly string dir = AppRun.Dir("ShopReminder.exe", "ShopLib.dll", "ShopUI.dll", "ZenvaDor.Definitions.dll", "dataConfig.xml", "defaultDataConfig.xml");

		public void Dispose() { Directory.Delete(dir, true); }

		/// <summary>
		/// D.Run ticks every 300 ms. A message box on top is logged as msg:text and closed.
		/// Otherwise, when the form itself is on top and no step is pending, the next step runs
		/// through BeginInvoke and advances only when it returns true. After the last step, or on
		/// an exception logged as error:, Done writes out.txt and exits with 0, so failures show in
		/// the compared lines rather than in the exit code. D leaves the current month's node out
		/// of main's tree line, so output does not depend on today.
		/// </summary>
		const string Driver = @"using System; using System.Collections.Generic; using System.Data; using System.IO; using System.Linq; using System.Reflection; using System.Threading; using System.Windows.Forms; using ShopReminder; using ShopReminder.Components;
class D {
	static List<string> o = new List<string>();
	static T F<T>(object x, string n) { return (T)x.GetType().GetField(n, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(x); }
	static void C(object x, string n) { x.GetType().GetMethod(n, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(x, new object[] { null, EventArgs.Empty }); }
	static void Done() { File.WriteAllLines(""out.txt"", o); Environment.Exit(0); }
	static void Run(Form f, params Func<bool>[] steps) {
		int i = 0; bool busy = false;
		System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 300 };
		t.Tick += delegate {
			Form top = Application.OpenForms.Cast<Form>().Last();
			FieldInfo m = top.GetType().GetField(""msgbox_text"", BindingFlags.Instance | BindingFlags.NonPublic);
			if (m != null) { o.Add(""msg:"" + m.GetValue(top)); top.Close(); return; }
			if (busy || top != f) return;
			busy = true;
			f.BeginInvoke((MethodInvoker)delegate {
				try { if (i == steps.Length) Done(); else if (steps[i]()) i++; }
				catch (Exception e) { o.Add(""error:"" + e); Done(); }
				busy = false; });
		};
		t.Start(); f.ShowDialog(); Done();
	}
	static IEnumerable<TreeNode> Nodes(TreeNodeCollection c) { return c.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes))); }
	static Func<bool> Select(TreeView tv, string tag) { return () => { tv.SelectedNode = Nodes(tv.Nodes).First(n => (n.Tag ?? """").ToString() == tag); return true; }; }
	[STAThread] static void Main(string[] a) {
		SysConfig.ShopID = 1;
		if (a[0] == ""main"") {
			MainForm f = new MainForm();
			TreeView tv = F<TreeView>(f, ""trvDate"");
			DataGrid g = F<DataGrid>(f, ""dtgOrders"");
			f.BeforeDataSynchronize += delegate { o.Add(""before""); };
			f.AfterDataSynchronize += delegate { o.Add(""after""); };
			Run(f, Select(tv, a[1].Substring(0, 6)), Select(tv, a[1]), () => {
				o.Add(string.Join("","", Nodes(tv.Nodes).Where(n => (n.Tag ?? """").ToString() != DateTime.Now.ToString(""yyyyMM"")).Select(n => n.Text)));
				o.Add(g.CaptionText);
				foreach (string c in a.Skip(2)) {
					if (c == ""sync"") { ToolBarButton b = F<ToolBarButton>(f, ""tbtSyncOrders""); f.GetType().GetMethod(""toolBar1_ButtonClick"", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, new object[] { null, new ToolBarButtonClickEventArgs(b) }); o.Add(g.CaptionText); continue; }
					F<ComboBox>(f, c.Split('=')[0]).SelectedIndex = int.Parse(c.Split('=')[1]) + 1;
					DataView v = (DataView)g.DataSource;
					o.Add(v.RowFilter + ""|"" + string.Join("","", v.Cast<DataRowView>().Select(r => r[""orderid""])));
				}
				return true; });
		} else if (a[0] == ""order"") {
			LoadOrdersOperation op = new LoadOrdersOperation(a[1]);
			op.ExecOperation();
			OrderForm f = new OrderForm(op.Orders, false);
			Run(f, () => { foreach (string b in a.Skip(2)) { C(f, b + ""_Click""); o.Add(F<Label>(f, ""lblNavStatus"").Text + "" "" + F<Label>(f, ""lblOrderState"").Text); } return true; });
		} else if (a[0] == ""msg"") {
			MessageForm f = new MessageForm();
			Run(f, () => {
				f.NewMessageNotify(a[1], MessageType.ShopBBS);
				f.ViewNewMessageMonthData();
				o.Add(F<TreeView>(f, ""trvDate"").SelectedNode.Text + "" "" + F<TabControl>(f, ""tabControl1"").SelectedIndex);
				foreach (string n in new[] { ""dtgOrderMessage"", ""dtgShopBbs"", ""dtgGoodsComment"" }) {
					DataGrid g = F<DataGrid>(f, n); DataTable t = (DataTable)g.DataSource;
					o.Add(g.CaptionText + ""|"" + string.Join("","", t.Rows.Cast<DataRow>().Select(r => r[t.Columns.Contains(""message"") ? ""message"" : ""question""])));
				}
				C(f, ""cmiReply_Click"");
				return true; });
		} else if (a[0] == ""set"") {
			SettingForm f = new SettingForm();
			Func<string, DomainUpDown> u = n => F<DomainUpDown>(f, n);
			Func<string, ComboBox> c = n => F<ComboBox>(f, n);
			Run(f, () => {
				o.Add(u(""updCheckInterval"").Text + "" "" + c(""cmbCheckUnit"").SelectedIndex + "" "" + u(""updCheckTimeout"").Text + "" "" + c(""cmbTimeoutUnit"").SelectedIndex + "" "" + c(""cmbSound"").SelectedIndex);
				u(""updCheckInterval"").Text = ""0"";
				C(f, ""btnOK_Click"");
				u(""updCheckInterval"").Text = a[1]; c(""cmbCheckUnit"").SelectedIndex = 0;
				u(""updCheckTimeout"").Text = a[2]; c(""cmbTimeoutUnit"").SelectedIndex = 1;
				c(""cmbSound"").SelectedIndex = 0;
				C(f, ""btnOK_Click"");
				return true; }, () => false);
		} else if (a[0] == ""exc"") {
			Application.ThreadException += (ThreadExceptionEventHandler)Delegate.CreateDelegate(typeof(ThreadExceptionEventHandler),
				Activator.CreateInstance(typeof(App).Assembly.GetType(""ShopReminder.ThreadExceptionHandler"")), ""Application_ThreadException"");
			Form f = new Form();
			bool boom = false;
			f.Paint += delegate { if (boom) { boom = false; throw new ApplicationException(a[1]); } };
			Run(f, () => boom = true, () => { f.Invalidate(); return false; });
		}
	}
}
";

		string[] Run(string args, string config = "")
		{
			// Config text goes inside appSettings; the file is rewritten on every run so settings
			// from an earlier run do not carry over.
			File.WriteAllText(Path.Combine(dir, "D.exe.config"), "<configuration><appSettings>" + config + "</appSettings></configuration>");
			File.WriteAllText(Path.Combine(dir, "D.cs"), Driver);
			// D is written and compiled again on every run.
			Assert.Equal(0, AppRun.Wait(AppRun.Start(dir, "mcs", "-r:ShopReminder.exe -r:ShopLib.dll -r:ShopUI.dll -r:ZenvaDor.Definitions.dll -r:System.Windows.Forms.dll -r:System.Data.dll -r:System.Xml.dll -r:System.Drawing.dll -out:D.exe D.cs")));
			Assert.Equal(0, AppRun.Mono(dir, "D.exe " + args));
			return File.ReadAllLines(Path.Combine(dir, "out.txt"));
		}

		/// <summary>
		/// Example: Add("CheckIntervalSeconds", 120) gives &lt;add key="CheckIntervalSeconds"
		/// value="120" /&gt;.
		/// </summary>
		static string Add(string key, object value) { return "<add key=\"" + key + "\" value=\"" + value + "\" />"; }

		/// <summary>管理员帐户（密码为 md5）</summary>
		static readonly string Admin = Add("ServerAdminUser", "admin") + Add("ServerAdminPassword", "21116c86a1014b6bfdd29734201ca434");

		string Api(ShopApi api)
		{
			// Copies the token beside D and returns the URL setting; File.Copy throws on an
			// existing target, so call this once per folder.
			File.Copy(api.Token, Path.Combine(dir, "token.cer"));
			return Add("BeldeVanApiServiceUrl", api.Url);
		}

		string Write(string file, string xml)
		{
			// file is relative to Data/, and missing folders are created.
			file = Path.Combine(dir, "Data", file);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, xml);
			return file;
		}

		/// <summary>两个样例订单的旧记录（状态、商品都已过时）</summary>
		string Stale(string day)
		{
			// Example: Stale("20250310") writes Data/202503/20250310.dat. Both orders get state 旧,
			// pay state 旧, amount 1 and a single item "old", so any refreshed value stands out.
			return Write(day.Substring(0, 6) + "/" + day + ".dat", "<orders>" + string.Concat(new[] { "2026121009150", "2026121010320" }.Select(id =>
				"<order><orderid>" + id + "</orderid><ordstatename>旧</ordstatename><paystatename>旧</paystatename><total_amount>1</total_amount><orderitem><bn>old</bn></orderitem></order>")) + "</orders>");
		}

		static string[] Saved(string file)
		{
			orders o = new orders();
			o.ReadXml(file);
			// Each order becomes id:state:item bns joined by commas, in file order.
			return o.order.Rows.Cast<orders.orderRow>().Select(r => r.orderid + ":" + r.ordstatename + ":" + string.Join(",", r.GetorderitemRows().Select(i => i.bn))).ToArray();
		}

		/// <summary>
		/// Every order whose state text is 已确认 in the server data becomes 已发货; the sync and refresh
		/// tests expect the second order to come back with that state.
		/// </summary>
		static void ShipSecondOrder(ShopApi api) { api.Edit(s => s.Replace("\"ordstatename\": \"已确认\"", "\"ordstatename\": \"已发货\"")); }

		/// <summary>订单记录：月、日树取自 Data/；一天的订单及其数目、金额合计在标题中；订单状态、支付状态筛选</summary>
		[Fact]
		public void MainFormShowsDayOfOrdersAndFilters()
		{
			Write("202503/20250309.dat", "<orders />");
			// Orders as id,amount,ordstate,ifsk: A is 10.5, not shipped and not paid; B is 20,
			// shipped and paid; C is 1000, shipped and not paid.
			Write("202503/20250310.dat", "<orders>" + string.Concat(new[] { "A,10.5,0,0", "B,20,1,1", "C,1000,1,0" }.Select(o => o.Split(',')).Select(o =>
				"<order><orderid>" + o[0] + "</orderid><total_amount>" + o[1] + "</total_amount><ordstate>" + o[2] + "</ordstate><ifsk>" + o[3] + "</ifsk></order>")) + "</orders>");
			// The total is 10.5 + 20 + 1000 = 1,030.50. D sets each combo's SelectedIndex to value
			// + 1; ordstate=1 keeps B and C, and adding ifsk=0 keeps only C.
			Assert.Equal(new[] { "订单通知日期,2025年3月,3月10日,3月9日", "2025年03月10日  (订单数：3    订单总金额：1,030.50)", "ordstate=1|B,C", "ordstate=1 and  ifsk=0|C" },
				Run("main 20250310 cmbOrderState=1 cmbPayState=0"));
		}

		/// <summary>同步：当天的每个订单重新取自 API，文件改写；前后通知（监视停、启）；
		/// API 不回答时取不到的订单保留在文件里</summary>
		[Fact]
		public void MainFormSyncRefetchesTheDaysOrders()
		{
			using (ShopApi api = new ShopApi())
			{
				string file = Stale("20250310"), config = Api(api);
				ShipSecondOrder(api);
				string[] output = Run("main 20250310 sync", config);
				// Skip(2) drops the tree line and the first caption; the count stays 2 and the
				// total becomes 414.50 from the server's data.
				Assert.Equal(new[] { "before", "after", "2025年03月10日  (订单数：2    订单总金额：414.50)" }, output.Skip(2));
				Assert.Equal(new[] { "2026121009150:未处理:G1001,G2002", "2026121010320:已发货:B3003,B3004" }, Saved(file));
				// With the server stopped, a second sync leaves the file as the previous sync
				// wrote it.
				api.Stop();
				Assert.Equal(new[] { "before", "after", "2025年03月10日  (订单数：2    订单总金额：414.50)" }, Run("main 20250310 sync", config).Skip(2));
				Assert.Equal(new[] { "2026121009150:未处理:G1001,G2002", "2026121010320:已发货:B3003,B3004" }, Saved(file));
			}
		}

		/// <summary>订单详情：首、前、后、末；“处理订单”取得会话 ID 后在浏览器中经 redirect.php 打开该订单的管理页；
		/// “获取订单最新信息”只留下该订单（1/1）显示新状态，并经订单索引更新其日订单文件；管理员密码不进浏览器地址</summary>
		[Fact]
		public void OrderFormNavigatesAndRefreshesOrderIntoItsDayFile()
		{
			using (ShopApi api = new ShopApi())
			{
				string file = Stale("20250310");
				// The index entry maps the second order to the 20250310 file, which the refresh
				// then rewrites.
				Write("orderIndex.dat", "2026121010320=20250310\r\n");
				ShipSecondOrder(api);
				string[] output = Run("order 20250310 btnLast btnPrev btnNext btnFirst btnNext btnAdminOrder btnGetNewInfo", Api(api) + Admin);
				// Last, Prev, Next, First and Next move between 2/2 and 1/2; the admin button
				// keeps position 2/2.
				Assert.Equal(new[] { "2/2", "1/2", "2/2", "1/2", "2/2", "2/2" }, output.Take(6).Select(l => l.Split(' ')[0]));
				// The URL must end right after loginas=0, so no password is in it; the token is 32
				// hex digits, and the order page URL is encoded with lowercase escapes.
				Assert.Matches("^http://127.0.0.1:" + api.Port + "/api/redirect.php\\?token=[0-9a-f]{32}&url=http%3a%2f%2f127.0.0.1%3a" + api.Port
					+ "%2fapi%2f..%2fshopadmin%2fadmin_order.php%3fid%3d2026121010320&uid=admin&loginas=0$", AppRun.ReadWhenThere(Path.Combine(dir, "browser.log")));
				Assert.StartsWith("1/1 ", output[6]);
				Assert.EndsWith("订单状态：已发货 [已付款]", output[6]);
				// Only the second order is rewritten; the first keeps its stale values.
				Assert.Equal(new[] { "2026121009150:旧:old", "2026121010320:已发货:B3003,B3004" }, Saved(file));
			}
		}

		/// <summary>留言记录：跳到新留言（店铺留言）所在的月，三个列表显示该月的订单留言、店铺留言、商品评论；
		/// 回复在浏览器中经 redirect.php 打开店铺留言的管理页，管理员密码不进地址</summary>
		[Fact]
		public void MessageFormShowsTheMonthsThreeLists()
		{
			Write("202503/orderMessage.dat", "<orderMessages><orderMessage><message>m1</message></orderMessage></orderMessages>");
			Write("202503/shopBbs.dat", "<shopBbsList><shopBbs><id>7</id><question>q1</question></shopBbs><shopBbs><id>8</id><question>q2</question></shopBbs></shopBbsList>");
			Write("202503/goodsComment.dat", "<goodsComments><goodsComment><question>c1</question></goodsComment></goodsComments>");
			using (ShopApi api = new ShopApi())
			{
				// The month node is selected with tab 1, the tab of the shop message type being
				// notified, followed by the caption and texts of each of the three grids.
				Assert.Equal(new[] { "2025年3月 1", "2025年03月|m1", "2025年03月|q1,q2", "2025年03月|c1" }, Run("msg 202503", Api(api) + Admin));
				// id 7 is the first shop message in shopBbs.dat.
				Assert.Matches("^http://127.0.0.1:" + api.Port + "/api/redirect.php\\?token=[0-9a-f]{32}&url=http%3a%2f%2f127.0.0.1%3a" + api.Port
					+ "%2fapi%2f..%2fshopadmin%2fadmin_bbs.php%3fid%3d7&uid=admin&loginas=0$", AppRun.ReadWhenThere(Path.Combine(dir, "browser.log")));
			}
		}

		/// <summary>通知设置：读出 .config 中的间隔（2 分，appSettings 里有注释）；间隔 0 被拒；新间隔、超时（及单位）与无声音存入 .config</summary>
		[Fact]
		public void SettingFormRefusesZeroAndSavesToConfig()
		{
			// The stored 120 reads as 2 with unit index 1, timeout 30 with unit 0, and sound index
			// 1. Interval 0 gives the error box. Then 5 with unit 0 and 2 with unit 1 are saved as
			// 5 and 120 seconds, and sound index 0 is saved as empty.
			Assert.Equal(new[] { "2 1 30 0 1", "msg:" + Context.Current.GetResString("SettingForm.TimeIntervalErrorMessage") },
				Run("set 5 2", "<!-- 通知 -->" + Add("CheckIntervalSeconds", 120) + Add("NotifySound", "default")));
			string config = File.ReadAllText(Path.Combine(dir, "D.exe.config"));
			foreach (string kv in new[] { Add("CheckIntervalSeconds", 5), Add("CheckTaskTimeoutSeconds", 120), Add("NotifySound", "") })
				Assert.Contains(kv, config);
		}

		/// <summary>未处理的异常：ThreadExceptionHandler 记入 Log/yyyyMMdd.log，报告后退出</summary>
		[Fact]
		public void ThreadExceptionIsLoggedAndReported()
		{
			// exc mode throws boom-14 from Paint; the handler shows the exception message box,
			// which D records.
			Assert.Equal(new[] { "msg:" + Context.Current.GetResString("Application.ExceptionMessage") }, Run("exc boom-14"));
			// The handler's log entry must name the exception message.
			Assert.Matches(@"ERROR: \[.*\] boom-14", string.Concat(Directory.GetFiles(Path.Combine(dir, "Log"), "*.log").Select(File.ReadAllText)));
		}
	}
}
