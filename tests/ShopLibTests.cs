using ShopLib;
using ShopLib.Operation;
using ShopLib.Proxy;
using ShopLib.Util;
using ZenvaDor.Protocol;
using Xunit;

namespace ShopReminder.Tests
{
	/// <summary>
	/// ShopLib（004）对网店 API 的检查；串行，因为别的测试会切换 Context 的语言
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
	}
}
