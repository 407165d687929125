/*
 * Checks ShopLib against its API. A login check against a closed port fails with the
 * API-or-network message and ShopID 0. A login name containing &, +, % and = still signs in
 * through the local server. A Scheduler interval task runs only once in 4.5 s.
 */
using System.Threading;
using ShopLib;
using ShopLib.Operation;
using ShopLib.Proxy;
using ShopLib.Task;
using ShopLib.Util;
using ZenvaDor.Protocol;
using Xunit;

namespace ShopReminder.Tests
{
	/// <summary>
	/// ShopLib对网店 API 的检查；串行，因为别的测试会切换 Context 的语言
	/// </summary>
	[Collection("Desktop")]
	public class ShopLibTests
	{
		/// <summary>服务器不回答时检查不通过，给出“API 或网络错误”</summary>
		[Fact]
		public void CheckConfigOperationFailsWhenServerIsDown()
		{
			string url = "http://127.0.0.1:1/api/xml.php"; // 没有服务在听
			CheckConfigOperation op = new CheckConfigOperation(url, new WebProxyConfig(), new ServiceToken("shopreminder", "s3cr3t"), 0, "admin", Utils.MD5("admin"));
			op.ExecOperation();
			Assert.False(op.CheckOK);
			Assert.Equal(0, op.ShopID);
			Assert.Equal(Context.Current.GetResString("Proxy.ApiOrNetError"), op.ErrorMessage);
		}

		/// <summary>用户名里有表单的特殊字符（&amp; + % =）时，请求按表单编码送出，服务器照样解出、验签并登录</summary>
		[Fact]
		public void CheckConfigOperationSendsFormCharactersEncoded()
		{
			using (ShopApi api = new ShopApi())
			{
				// Only the server data's login name changes, so the check passes only if the name
				// arrives intact after encoding.
				api.Edit(s => s.Replace("\"loginname\": \"clerk\"", "\"loginname\": \"a&b+c%d=e\""));
				CheckConfigOperation op = new CheckConfigOperation(api.Url, new WebProxyConfig(), new ServiceToken("shopreminder", "s3cr3t"), 1, "a&b+c%d=e", Utils.MD5("clerk"));
				op.ExecOperation();
				Assert.True(op.CheckOK, op.ErrorMessage);
				Assert.Equal(1, op.ShopID);
			}
		}

		/// <summary>按间隔循环的任务：做完的任务等满间隔才再启动，不因超时（短于间隔）提前重启</summary>
		[Fact]
		public void IntervalTaskWaitsTheIntervalNotTheTimeout()
		{
			int runs = 0;
			Scheduler schd = new Scheduler();
			// The increment is Interlocked because the task runs on another thread. Sleeping 4.5
			// s, shorter than the interval of 5 but longer than the timeout of 1, leaves room for
			// the first run only.
			schd.BeginTaskInterval(() => Interlocked.Increment(ref runs), 5, 1);
			Thread.Sleep(4500);
			schd.EndTask();
			Assert.Equal(1, runs);
		}
	}
}
