/*
 * Checks the updater VelreVio.exe against a local UpdateServer. The temporary directory holds a
 * fake ShopReminder.exe, ver.xml at update version 1, and two libraries, while the server offers
 * version 2. The first run compares versions, downloads only newer files into cache and writes
 * newver.xml. A second run applies the update: it backs up to updatebak, replaces the files,
 * removes cache and newver.xml, and restarts the target with -noupdate. server.Asked records every
 * file the updater requested.
 */
using System;
using System.IO;
using Xunit;

namespace ShopReminder.Tests
{
	/// <summary>
	/// 更新程序：VelreVio.exe 与目标程序同在一个临时目录，更新信息由本机服务器给出
	/// </summary>
	[Collection("Desktop")]
	public class VelreVioTests : IDisposable
	{
		readonly UpdateServer server = new UpdateServer();
		readonly string dir = AppRun.Dir("VelreVio.exe");
		readonly string target;

		public VelreVioTests()
		{
			// 目标程序：记下自己被启动时的参数
			target = Path.Combine(dir, "ShopReminder.exe");
			// The fake target writes its arguments to started.log beside itself, so that file
			// appears only when the updater starts it.
			File.WriteAllText(target, "#!/bin/sh\necho \"$*\" > \"$(dirname \"$0\")/started.log\"\n");
			AppRun.Wait(AppRun.Start(dir, "chmod", "+x ShopReminder.exe"));
			File.WriteAllText(Path.Combine(dir, "ver.xml"), server.Info(1, "ShopLib.dll=1.0.10", "ShopUI.dll=1.0.1"));
			File.WriteAllText(Path.Combine(dir, "ShopLib.dll"), "old lib");
			File.WriteAllText(Path.Combine(dir, "ShopUI.dll"), "ui");
			// ShopLib 1.0.10 to 1.1.0 is newer because the second segment goes from 0 to 1.
			// readme.txt is new and ShopUI.dll stays at 1.0.1, so only those two files should be
			// fetched.
			server.Files["update.xml"] = server.Info(2, "ShopLib.dll=1.1.0", "ShopUI.dll=1.0.1", "readme.txt=1.0.0"); // 版本按各段数值比较
			server.Files["ShopLib.dll"] = "new lib";
			server.Files["ShopUI.dll"] = "new ui";
			server.Files["readme.txt"] = "readme";
		}

		/// <summary>
		/// The server is disposed first, and an IOException while deleting the directory is
		/// swallowed.
		/// </summary>
		public void Dispose() { server.Dispose(); try { Directory.Delete(dir, true); } catch (IOException) { } }

		string Read(string name) { return File.ReadAllText(Path.Combine(dir, name)).Trim(); }

		/// <summary>
		/// The target path is passed quoted as the updater's only argument.
		/// </summary>
		int Velrevio() { return AppRun.Mono(dir, "VelreVio.exe \"" + target + "\""); }

		[Fact]
		public void CheckDownloadsOnlyChangedFilesToCache()
		{
			Assert.Equal(0, Velrevio());
			Assert.Equal(new[] { "ShopLib.dll", "readme.txt" }, AppRun.Names(Path.Combine(dir, "cache")));
			Assert.Equal("new lib", Read("cache/ShopLib.dll"));
			Assert.Contains("<UpdateVer>2</UpdateVer>", Read("newver.xml"));
			Assert.Equal("old lib", Read("ShopLib.dll"));
			Assert.DoesNotContain("ShopUI.dll", server.Asked);
		}

		[Fact]
		public void FileNotNewerIsNotDownloaded()
		{
			// ShopLib is equal and ShopUI 0.9.10 is lower than 1.0.1, so nothing is newer and only
			// update.xml is requested.
			server.Files["update.xml"] = server.Info(2, "ShopLib.dll=1.0.10", "ShopUI.dll=0.9.10");
			Assert.Equal(0, Velrevio());
			Assert.Equal(new[] { "update.xml" }, server.Asked);
			Assert.False(Directory.Exists(Path.Combine(dir, "cache")));
			Assert.False(File.Exists(Path.Combine(dir, "newver.xml")));
		}

		[Fact]
		public void ApplyReplacesFilesAndRestartsTarget()
		{
			Assert.Equal(0, Velrevio());
			// The second run finds newver.xml and the cache from the first run and applies them.
			Assert.Equal(0, Velrevio()); // UpdateForm 须自行关闭，否则超时
			Assert.Equal("new lib", Read("ShopLib.dll"));
			Assert.Equal("readme", Read("readme.txt"));
			Assert.Equal("ui", Read("ShopUI.dll"));
			Assert.Equal("old lib", Read("updatebak/ShopLib.dll"));
			Assert.Contains("<UpdateVer>1</UpdateVer>", Read("updatebak/ver.xml"));
			Assert.Contains("<UpdateVer>2</UpdateVer>", Read("ver.xml"));
			Assert.False(Directory.Exists(Path.Combine(dir, "cache")));
			Assert.False(File.Exists(Path.Combine(dir, "newver.xml")));
			Assert.Equal("-noupdate", AppRun.ReadWhenThere(Path.Combine(dir, "started.log")));
			Assert.Contains("update file:ShopLib.dll", Read("velrevio.log"));
		}

		/// <summary>更新出错（ver.xml 已不在）：UpdateForm 自行关闭，目标程序不被当作已更新而重启，newver.xml 留待下次</summary>
		[Fact]
		public void FailedApplyClosesWithoutRestartingTarget()
		{
			Assert.Equal(0, Velrevio());
			// Removing ver.xml makes the apply step fail.
			File.Delete(Path.Combine(dir, "ver.xml"));
			Assert.Equal(0, Velrevio());
			Assert.Contains("exception:", Read("velrevio.log"));
			Assert.True(File.Exists(Path.Combine(dir, "newver.xml")));
			// The target would be started by a separate process, so the test waits before
			// asserting that started.log is absent.
			System.Threading.Thread.Sleep(2000);
			Assert.False(File.Exists(Path.Combine(dir, "started.log")));
		}
	}
}
