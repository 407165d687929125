using Xunit;
namespace ShopReminder.Tests
{
	public class SmokeTest
	{
		[Fact]
		public void UpdateInfoReadsItems()
		{
			VelreVio.UpdateInfo info = new VelreVio.UpdateInfo();
			info.ReadXml(new System.IO.StringReader("<UpdateInfo><Update><UpdateUrl>u</UpdateUrl><UpdateVer>2</UpdateVer><Item><File>a</File><Ver>1.0</Ver><Url>x</Url></Item></Update></UpdateInfo>"));
			Assert.Single(((VelreVio.UpdateInfo.UpdateRow)info.Update.Rows[0]).GetItemRows());
		}
	}
}
