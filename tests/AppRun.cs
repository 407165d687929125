/*
 * Helpers that run the built programs as a user would. Dir makes a fresh temp folder holding
 * copies of chosen files from the test output folder, Start launches a process there with a
 * prepared environment, and Wait or Mono block on it with a time limit. UpdateServer serves fixed
 * text over HTTP on a free loopback port and records each requested path. The Desktop collection
 * keeps the tests tagged with it from running in parallel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace ShopReminder.Tests
{
	/// <summary>
	/// 像用户一样运行程序：把 exe 复制到临时目录，用 mono 启动（界面在测试的 DISPLAY 上）
	/// </summary>
	static class AppRun
	{
		/// <summary>新建临时目录并复制给定的 exe（取自测试输出目录）</summary>
		public static string Dir(params string[] exes)
		{
			// A GUID in N format (32 hex digits, no dashes) keeps each call's folder apart from
			// every other.
			string dir = Path.Combine(Path.GetTempPath(), "sr-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			// Each name is both the source under the output folder and the target name, so
			// File.Copy throws if a name is missing or is given twice.
			foreach (string exe in exes)
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe), Path.Combine(dir, exe));
			return dir;
		}

		/// <summary>启动外部程序；本机不走代理，msiexec 替身的记录写到 dir/msiexec.log，浏览器替身（stubs/xdg-open）的写到 dir/browser.log</summary>
		public static Process Start(string dir, string file, string args)
		{
			ProcessStartInfo psi = new ProcessStartInfo(file, args) { WorkingDirectory = dir, UseShellExecute = false };
			psi.EnvironmentVariables.Remove("http_proxy");
			psi.EnvironmentVariables.Remove("HTTP_PROXY");
			psi.EnvironmentVariables["MSIEXEC_LOG"] = Path.Combine(dir, "msiexec.log");
			psi.EnvironmentVariables["SHOPREMINDER_BROWSER_LOG"] = Path.Combine(dir, "browser.log");
			// Putting the stubs folder first means programs there are found before same-named ones
			// elsewhere on PATH.
			psi.EnvironmentVariables["PATH"] = ShopApi.Stubs + ":" + psi.EnvironmentVariables["PATH"];
			return Process.Start(psi);
		}

		/// <summary>等进程结束，超时则杀掉并判失败；返回退出码</summary>
		public static int Wait(Process p, int ms = 60000)
		{
			// The process is killed before the failing assert, so a hung run does not outlive the
			// test; the arguments in the message show which run it was.
			if (!p.WaitForExit(ms)) { p.Kill(); Assert.Fail(p.StartInfo.Arguments + " did not end in " + ms + " ms"); }
			return p.ExitCode;
		}

		public static int Mono(string dir, string args) { return Wait(Start(dir, "mono", args)); }

		/// <summary>等文件出现（被启动的进程可能晚于父进程写完）</summary>
		public static string ReadWhenThere(string file)
		{
			// Polls up to 100 times at 100 ms, about 10 s in all; if the file is still absent,
			// ReadAllText throws.
			for (int i = 0; i < 100 && !File.Exists(file); i++) Thread.Sleep(100);
			return File.ReadAllText(file).Trim();
		}

		public static string[] Names(string dir)
		{
			// Ordinal sorting gives the same order under any culture.
			return Directory.GetFileSystemEntries(dir).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
		}
	}

	/// <summary>
	/// 127.0.0.1 上的更新服务器：按路径返回 Files 里的内容，记下被请求的路径
	/// </summary>
	class UpdateServer : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		public readonly Dictionary<string, string> Files = new Dictionary<string, string>();
		public readonly List<string> Asked = new List<string>();
		public readonly string Url;

		public UpdateServer()
		{
			// Port 0 lets the OS pick a free port; it is read and released so that HttpListener
			// can bind that port.
			TcpListener t = new TcpListener(IPAddress.Loopback, 0);
			t.Start();
			Url = "http://127.0.0.1:" + ((IPEndPoint)t.LocalEndpoint).Port + "/";
			t.Stop();
			listener.Prefixes.Add(Url);
			listener.Start();
			// A background thread does not keep the test process alive; Serve ends when Dispose
			// closes the listener and GetContext throws.
			new Thread(Serve) { IsBackground = true }.Start();
		}

		void Serve()
		{
			try
			{
				while (true)
				{
					HttpListenerContext c = listener.GetContext();
					string name = c.Request.Url.AbsolutePath.TrimStart('/'), text;
					// The lock serialises writes from the serving thread.
					lock (Asked) Asked.Add(name);
					if (Files.TryGetValue(name, out text))
					{
						byte[] b = Encoding.UTF8.GetBytes(text);
						c.Response.OutputStream.Write(b, 0, b.Length);
					}
					else c.Response.StatusCode = 404;
					c.Response.Close();
				}
			}
			catch (Exception) { }
		}

		/// <summary>更新信息 XML；items 为 "文件=版本"</summary>
		public string Info(int updateVer, params string[] items)
		{
			// UpdateUrl points back at update.xml on this same server.
			StringBuilder s = new StringBuilder("<UpdateInfo><Update><UpdateUrl>" + Url + "update.xml</UpdateUrl><UpdateVer>" + updateVer + "</UpdateVer>");
			foreach (string item in items)
			{
				// Example: Info(3, "a.exe=1.2") adds one Item with File a.exe, Ver 1.2 and Url
				// equal to Url + "a.exe". An item without '=' throws at fv[1], and text after a
				// second '=' is dropped.
				string[] fv = item.Split('=');
				s.Append("<Item><File>" + fv[0] + "</File><Ver>" + fv[1] + "</Ver><Url>" + Url + fv[0] + "</Url></Item>");
			}
			return s.Append("</Update></UpdateInfo>").ToString();
		}

		public void Dispose() { listener.Close(); }
	}

	/// <summary>带界面的测试串行运行，免得按键落到别的窗口</summary>
	[CollectionDefinition("Desktop", DisableParallelization = true)]
	public class DesktopCollection { }
}
