/*
 * Tests the order components in two ways. OrderControl is used directly in the test process.
 * LoadOrdersOperation and OrderIndexControl are run by D, a small program compiled with mcs into
 * the temp folder, and Run returns what D wrote to out.txt. Order and Orders build orders datasets
 * from XML text, and Items flattens item rows into sorted "orderid:bn" strings for comparison.
 */
using System;
using System.IO;
using System.Linq;
using ShopReminder.Components;
using ZenvaDor.Schema;
using Xunit;

namespace ShopReminder.Tests
{
	/// <summary>
	/// 订单组件。LoadOrdersOperation 与 OrderIndexControl 经 SysConfig 在程序旁的 Data/ 里读写，
	/// 所以由临时目录里的小驱动程序（mcs 编译，引用 ShopReminder.exe）像程序自己那样运行
	/// </summary>
	public class OrderComponentTests : IDisposable
	{
		/// <summary>
		/// Each test instance gets its own folder holding the exe and the two libraries D
		/// references; Dispose deletes it recursively.
		/// </summary>
		readonly string dir = AppRun.Dir("ShopReminder.exe", "ShopLib.dll", "ZenvaDor.Definitions.dll");

		public void Dispose() { Directory.Delete(dir, true); }

		/// <summary>
		/// The first argument picks a mode. index adds an order row for each remaining id and
		/// indexes them under the date in a[1]. get writes each id's index followed by ';'. Any
		/// other mode loads a[1] and writes ids, item count and the last progress value, joined by
		/// '|'. Example: "load 20261210" gives "C|2|100".
		/// </summary>
		const string Driver = @"using System; using System.IO; using System.Linq; using ShopReminder.Components; using ZenvaDor.Schema;
class D : ShopLib.Operation.IOperationSubscriber {
	int last = -1;
	public void ReceiveOperationProgress(int p) { last = p; }
	static void Main(string[] a) {
		string output = """";
		if (a[0] == ""index"") {
			orders o = new orders();
			foreach (string id in a.Skip(2)) { orders.orderRow r = o.order.NeworderRow(); r.orderid = id; o.order.AddorderRow(r); }
			OrderIndexControl.instance.UpdateIndex(o, a[1]);
		} else if (a[0] == ""get"") {
			foreach (string id in a.Skip(1)) output += OrderIndexControl.instance.GetOrderIndex(id) + "";"";
		} else {
			D d = new D(); LoadOrdersOperation op = new LoadOrdersOperation(a[1]);
			op.RegisterOperationSubscriber(d); op.ExecOperation();
			output = string.Join("","", op.Orders.order.Rows.Cast<orders.orderRow>().Select(r => r.orderid)) + ""|"" + op.Orders.orderitem.Rows.Count + ""|"" + d.last;
		}
		File.WriteAllText(""out.txt"", output);
	}
}";

		string Run(string args)
		{
			// The folder belongs to one test instance, so D.exe is compiled on that test's first
			// Run and reused by its later Runs.
			if (!File.Exists(Path.Combine(dir, "D.exe")))
			{
				File.WriteAllText(Path.Combine(dir, "D.cs"), Driver);
				File.WriteAllText(Path.Combine(dir, "D.exe.config"), "<configuration><appSettings /></configuration>");
				Assert.Equal(0, AppRun.Wait(AppRun.Start(dir, "mcs", "-r:ShopReminder.exe -r:ZenvaDor.Definitions.dll -r:ShopLib.dll -r:System.Data.dll -r:System.Xml.dll -out:D.exe D.cs")));
			}
			// out.txt is overwritten on every run, so the text returned is this run's output.
			Assert.Equal(0, AppRun.Mono(dir, "D.exe " + args));
			return File.ReadAllText(Path.Combine(dir, "out.txt"));
		}

		static string Order(string id, string time, string state)
		{
			// Each order has two items, bn id-1 and id-2, and a buyer named "b" + id; the
			// assertions below rely on both.
			return "<order><orderid>" + id + "</orderid><ordertimevalue>" + time + "</ordertimevalue><ordstatename>" + state + "</ordstatename>"
				+ "<buyerinfo><name>b" + id + "</name></buyerinfo><orderitem><bn>" + id + "-1</bn></orderitem><orderitem><bn>" + id + "-2</bn></orderitem></order>";
		}

		static orders Orders(params string[] order)
		{
			orders o = new orders();
			o.ReadXml(new StringReader("<orders>" + string.Concat(order) + "</orders>"));
			return o;
		}

		/// <summary>
		/// Sorting makes comparisons independent of row order.
		/// </summary>
		static string[] Items(orders o) { return o.orderitem.Rows.Cast<orders.orderitemRow>().Select(r => r.orderid + ":" + r.bn).OrderBy(s => s).ToArray(); }

		[Fact]
		public void OrderControlMergesClonesAndSaves()
		{
			OrderControl c = new OrderControl();
			c.Push(Orders(Order("A", "2026-12-10 9:15:00", "new"), Order("B", "2026-12-10 10:32:00", "new")));
			// Pushing A again with state done must replace it rather than add a copy: still 2
			// orders, 4 items and 2 buyers, and A's state becomes done.
			c.Push(Orders(Order("A", "2026-12-10 9:15:00", "done")));
			Assert.Equal(2, c.OrderCount);
			Assert.Equal(new[] { "A:A-1", "A:A-2", "B:B-1", "B:B-2" }, Items(c.Orders));
			Assert.Equal(2, c.Orders.buyerinfo.Rows.Count);
			Assert.Equal("done", c.Orders.order.FindByorderid("A").ordstatename);

			orders b = c.CloneOrdersByOrderID("B");
			Assert.Equal(new[] { "B:B-1", "B:B-2" }, Items(b));
			Assert.Equal("bB", ((orders.buyerinfoRow)b.buyerinfo.Rows[0]).name);
			orders first = c.CloneOrdersByOrderIndex(0);
			Assert.Equal(((orders.orderRow)c.Orders.order.Rows[0]).orderid, first.order.Rows.Cast<orders.orderRow>().Single().orderid);
			Assert.Equal(2, first.orderitem.Rows.Count);
			// Index 2 is past the two orders and X is unknown; both give an empty dataset instead
			// of throwing.
			Assert.Equal(0, c.CloneOrdersByOrderIndex(2).order.Rows.Count);
			Assert.Equal(0, c.CloneOrdersByOrderID("X").order.Rows.Count);
			// The latest ordertimevalue is B's 10:32.
			Assert.Equal(new DateTime(2026, 12, 10, 10, 32, 0), c.GetLastOrderTime());

			string file = Path.Combine(dir, "Data/202612/20261210.dat");
			c.SaveOrdersToFile(file);
			orders saved = new orders();
			saved.ReadXml(file);
			Assert.Equal(Items(c.Orders), Items(saved));
		}

		[Fact]
		public void LoadOrdersOperationReadsDayOrMonth()
		{
			OrderControl c = new OrderControl();
			// Empty times and states are enough here, because only ids and items are checked.
			c.Push(Orders(Order("A", "", ""), Order("B", "", "")));
			c.SaveOrdersToFile(Path.Combine(dir, "Data/202612/20261209.dat"));
			c.Clear();
			c.Push(Orders(Order("C", "", "")));
			c.SaveOrdersToFile(Path.Combine(dir, "Data/202612/20261210.dat"));
			// A month load is expected to read both day files (A and B from the 9th, C from the
			// 10th, 6 items), while orderMessage.dat beside them adds no orders.
			File.WriteAllText(Path.Combine(dir, "Data/202612/orderMessage.dat"), "<orderMessages />");

			// Output reads ids|item count|last progress; the progress ends at 100 in every case,
			// even when no file matches.
			Assert.Equal("C|2|100", Run("load 20261210"));
			Assert.Equal("A,B,C|6|100", Run("load 202612"));
			// A day or a month that has no files yields no orders and no items.
			Assert.Equal("|0|100", Run("load 20261211"));
			Assert.Equal("|0|100", Run("load 202611"));
		}

		[Fact]
		public void OrderIndexRoundTrip()
		{
			// B is indexed on both days and the later call wins, so B maps to 20261210; X was
			// never indexed and gives an empty entry.
			Run("index 20261209 A B");
			Run("index 20261210 B C");
			Assert.Equal("20261209;20261210;20261210;;", Run("get A B C X"));
			// Trimming removes a byte order mark that may begin the first line, so A=20261209
			// matches on any line.
			Assert.Contains("A=20261209", File.ReadAllLines(Path.Combine(dir, "Data/orderIndex.dat")).Select(l => l.Trim('\uFEFF')));
		}
	}
}
