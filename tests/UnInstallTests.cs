/*
 * Checks the uninstaller under Mono by answering its confirmation box with xdotool. Each test gets
 * a fresh directory seeded with leftover files and folders, and /msiexec.exe is linked to a stub
 * that writes its arguments to msiexec.log. Answering Yes must remove every leftover and call
 * msiexec; answering No must leave the directory unchanged.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace ShopReminder.Tests
{
	/// <summary>
	/// 卸载程序：确认框在测试的 DISPLAY 上，由 xdotool 点按钮回答
	/// </summary>
	[Collection("Desktop")]
	public class UnInstallTests : IDisposable
	{
		static readonly string[] Leftovers = { "Data", "Log", "cache", "updatebak", "token.cer", "velrevio.log", "reminderimport2.InstallState" };
		readonly string dir = AppRun.Dir("UnInstall.exe");
		Process app;

		public UnInstallTests()
		{
			// A name without a dot becomes a directory with a nested 200901 folder, so the
			// leftovers are non-empty. A name with a dot becomes a file containing "x".
			foreach (string name in Leftovers)
				if (name.IndexOf('.') < 0) Directory.CreateDirectory(Path.Combine(dir, name, "200901"));
				else File.WriteAllText(Path.Combine(dir, name), "x");
			// Mono 下 Environment.SystemDirectory + "\\msiexec.exe" 即 /msiexec.exe：接上 stubs/msiexec
			// （每次都接：Mono 的 File.Exists 对目标已不在的链接也是 true）
			AppRun.Wait(AppRun.Start(dir, "ln", "-sf \"" + Path.Combine(ShopApi.Stubs, "msiexec") + "\" /msiexec.exe"));
		}

		public void Dispose()
		{
			// The uninstaller may still be running if a test failed before it exited, so it is
			// killed before its directory is deleted.
			if (app != null && !app.HasExited) app.Kill();
			Directory.Delete(dir, true);
		}

		/// <summary>启动 UnInstall.exe，等确认框出现后点击按钮 button</summary>
		void Answer(string button)
		{
			app = AppRun.Start(dir, "mono", "UnInstall.exe");
			// --sync waits until a visible window whose name is exactly the button text appears,
			// then clicks 10,10 inside the first match (%1). The uninstaller then gets 30 seconds
			// to exit.
			AppRun.Wait(AppRun.Start(dir, "xdotool", "search --sync --onlyvisible --name ^" + button + "$ mousemove --window %1 10 10 click 1"), 30000);
			AppRun.Wait(app, 30000);
		}

		[Fact]
		public void YesRemovesLeftoversAndRunsMsiexec()
		{
			Answer("Yes");
			Assert.Equal("/uninstall {A5D3CEFF-DFCC-4EA4-B2F0-22E8997F64A7} /qb", AppRun.ReadWhenThere(Path.Combine(dir, "msiexec.log")));
			Assert.Equal(new[] { "UnInstall.exe", "msiexec.log" }, AppRun.Names(dir));
		}

		[Fact]
		public void NoTouchesNothing()
		{
			Answer("No");
			// Assert.Equal compares sequences in order, so the expected names are sorted ordinally
			// to match the order AppRun.Names returns.
			Assert.Equal(Leftovers.Concat(new[] { "UnInstall.exe" }).OrderBy(n => n, StringComparer.Ordinal), AppRun.Names(dir));
		}
	}
}
