using System;
using System.Linq;
using System.Threading;
using System.Web.Services.Protocols;
using System.Xml;
using ShopLib;
using ShopLib.Operation;
using ShopLib.Proxy;
using ShopLib.Util;
using ZenvaDor.Protocol;
using ZenvaDor.Schema;
using Xunit;

namespace ShopReminder.Tests
{
	/// <summary>
	/// 协议（002）、ShopLib（004）与 SOAP 客户端（005）对网店 API 替身的工作；串行，因为会切换 Context 的语言
	/// </summary>
	[Collection("Desktop")]
	public class ShopLibTests : IClassFixture<ShopApi>
	{
		readonly ShopApi api;
		readonly ServiceToken token = new ServiceToken("shopreminder", "s3cr3t");
		static readonly DateTime Between = new DateTime(2026, 12, 10, 10, 0, 0); // 两个样例订单之间

		public ShopLibTests(ShopApi api) { this.api = api; }

		[Theory]
		[InlineData("admin", true, null)]
		[InlineData("wrong", true, "Operation.LoginError")]
		[InlineData("admin", false, "Proxy.ApiOrNetError")]
		public void CheckConfigOperation(string password, bool serverUp, string error)
		{
			string url = serverUp ? api.Url : "http://127.0.0.1:1/api/xml.php"; // 没有服务在听
			CheckConfigOperation op = new CheckConfigOperation(url, new WebProxyConfig(), token, 0, "admin", Utils.MD5(password));
			op.ExecOperation();
			Assert.Equal(error == null, op.CheckOK);
			Assert.Equal(error == null ? 1 : 0, op.ShopID);
			if (error != null) Assert.Equal(Context.Current.GetResString(error), op.ErrorMessage);
		}

		[Fact]
		public void WrongSignIsRefusedWithServersErrorInfo()
		{
			LoginProxy proxy = new LoginProxy(api.Url, new WebProxyConfig(), new ServiceToken("shopreminder", "wrong"));
			proxy.Login(0, "admin", Utils.MD5("admin"), false);
			Assert.False(proxy.LoginOK);
			Assert.Equal("签名错误", proxy.Receiver.Response.GetResponseMainData().ErrorInfo);
		}

		[Fact]
		public void NewOrderIdsThenWholeOrderSyncAndAsync()
		{
			OrderProxy proxy = new OrderProxy(api.Url, new WebProxyConfig(), token);
			proxy.CheckNewOrder(1, Between, false, 0, 0);
			Assert.Equal(new object[] { "2026121010320" }, ((GetNewOrderID_ResponseObject)proxy.Receiver.Response).MainData.OrderIDList.ToArray());

			proxy.GetOrder(1, "2026121009150", true, 20, 30); // 由 Scheduler 在后台线程里请求
			for (int i = 0; i < 100 && !proxy.Receiver.IsReceived; i++) Thread.Sleep(100);
			proxy.EndAsync();
			orders o = proxy.Orders;
			orders.orderRow order = o.order.Rows.Cast<orders.orderRow>().Single();
			Assert.Equal(new object[] { "2026121009150", "张三", 138m, "未处理" }, new object[] { order.orderid, order.name, order.total_amount, order.ordstatename });
			Assert.Equal("zhangsan", o.buyerinfo.Rows.Cast<orders.buyerinfoRow>().Single().user);
			Assert.Equal(new[] { "G1001:2", "G2002:1" }, o.orderitem.Rows.Cast<orders.orderitemRow>().Where(r => r.orderid == order.orderid).Select(r => r.bn + ":" + r.nums));
		}

		[Fact]
		public void GetSessionIDOperationGivesSessionId()
		{
			GetSessionIDOperation op = new GetSessionIDOperation(api.Url, new WebProxyConfig(), token, 1);
			op.ExecOperation();
			Assert.Matches("^[0-9a-f]{32}$", op.SessionID);
		}

		/// <summary>SOAP（api.php）：比给定时间新的最早一条；之后没有了；签名错的调用被拒</summary>
		[Fact]
		public void SoapGivesOrderMessageOnceThenNone()
		{
			string soapUrl = Utils.CombineUrl(Utils.GetUrlPath(api.Url), "/api.php");
			orderMessages first = Read(SoapProxy.ProxyFactory.GetApiProxy(soapUrl, token).GetNewOrderMessage(1, Utils.DateTimeToSeconds(Between)));
			orderMessages.orderMessageRow row = first.orderMessage.Rows.Cast<orderMessages.orderMessageRow>().Single();
			Assert.Equal("能否改成顺丰发货？", row.message);
			Assert.Equal("2026-12-10 11:05:00", row.uptimestring);
			int after = Utils.DateTimeToSeconds(Utils.ParseDateTime(row.uptimestring, Utils.MinSqlDateTime));
			Assert.Equal(0, Read(SoapProxy.ProxyFactory.GetApiProxy(soapUrl, token).GetNewOrderMessage(1, after)).orderMessage.Rows.Count);
			Assert.Throws<SoapException>(() => SoapProxy.ProxyFactory.GetApiProxy(soapUrl, new ServiceToken("shopreminder", "x")).GetNewOrderMessage(1, 0));
		}

		static orderMessages Read(string xml)
		{
			orderMessages m = new orderMessages();
			m.ReadXml(new XmlTextReader(xml, XmlNodeType.Document, null));
			return m;
		}

		[Fact]
		public void ContextStringsFollowCulture()
		{
			try
			{
				Assert.Equal("登录 ShopEx小信使", Context.Current.GetResString("LoginForm.Text"));
				Context.Current.InitCulture("zh-tw");
				Assert.Equal("登入 ShopEx小信使", Context.Current.GetResString("LoginForm.Text"));
				Assert.Equal("未發貨", Context.Current.GetResString("OrderStateType." + (OrderStateType)0));
			}
			finally { Context.Current.InitCulture(""); }
		}

		[Fact]
		public void UtilsParsingAndUrlRules()
		{
			Assert.Equal("http://shop.example/api", Utils.FormalUrl(" shop.example/api/ "));
			Assert.Equal("https://shop.example", Utils.FormalUrl("https://shop.example"));
			Assert.Equal("http://shop.example/shopadmin/api.php", Utils.CombineUrl(Utils.GetUrlPath("shop.example/shopadmin/xml.php"), "/api.php"));
			Assert.Equal("http://shop.example/api.php", Utils.CombineUrl(Utils.GetUrlPath("http://shop.example/"), "api.php"));
			Assert.Equal("21232f297a57a5a743894a0e4a801fc3", Utils.MD5("admin"));

			DateTime local = new DateTime(2026, 12, 10, 11, 5, 0, DateTimeKind.Local);
			Assert.Equal(new DateTimeOffset(local).ToUnixTimeSeconds(), Utils.DateTimeToSeconds(local));
			Assert.Equal(10, Utils.DateTimeToSeconds(new DateTime(1970, 1, 1, 0, 0, 10, DateTimeKind.Utc)));
			Assert.Equal(0, Utils.DateTimeToSeconds(DateTime.MinValue));

			Assert.Equal(local, Utils.ParseDateTime("2026-12-10 11:05:00", Utils.MinSqlDateTime));
			Assert.Equal(Utils.MinSqlDateTime, Utils.ParseDateTime("", Utils.MinSqlDateTime));
			Assert.Equal(12, Utils.ParseInt("12", 7));
			Assert.Equal(7, Utils.ParseInt("x", 7));
			Assert.True(Utils.ParseBool("True", false));
			Assert.True(Utils.ParseBool(null, true));
			Assert.Equal("d", Utils.ParseString(null, "d"));

			Assert.Equal("中文a..", Utils.GetByteLenString("中文abc", 5, ".."));
			Assert.Equal("中文", Utils.GetByteLenString("中文", 4, ".."));
			Assert.Equal("a", Utils.GetStringBeforeDelimiter("a@b@c", "@"));
			Assert.Equal("abc", Utils.GetStringBeforeDelimiter("abc", "@"));
			Assert.Equal("a\r\nb\r\nc", Utils.BR2RN("a<br>b<BR />c"));
		}
	}
}
