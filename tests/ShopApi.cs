/*
 * ShopApi starts stubs/shopapi/shopapi.py with python3 on a free loopback port. The server reads a
 * copy of sample.json that tests change through Edit, and ShopApi exposes its URL, port and token
 * path. UI shows a form modally on the test thread and feeds it steps from a timer, reaching
 * private controls, message text and file dialog fields through reflection. The first exception
 * from any step closes all forms and is rethrown once ShowDialog has returned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace ShopReminder.Tests
{
	/// <summary>
	/// 网店 API 替身（stubs/shopapi）：空闲的本机端口，数据为 sample.json 的临时副本；Dispose 时停掉
	/// </summary>
	public class ShopApi : IDisposable
	{
		/// <summary>
		/// Located once per test process by walking up from the output folder.
		/// </summary>
		public static readonly string Stubs = FindStubs();
		/// <summary>
		/// AppRun.Dir with no names gives an empty folder; the constructor adds the data copy.
		/// </summary>
		public readonly string Dir = AppRun.Dir();
		public readonly int Port;
		public readonly string Url;
		public readonly string Token = Path.Combine(Stubs, "shopapi/token.cer");
		Process server;

		public ShopApi()
		{
			File.Copy(Path.Combine(Stubs, "shopapi/sample.json"), Path.Combine(Dir, "data.json"));
			TcpListener t = new TcpListener(System.Net.IPAddress.Loopback, 0);
			t.Start();
			Port = ((System.Net.IPEndPoint)t.LocalEndpoint).Port;
			t.Stop();
			Url = "http://127.0.0.1:" + Port + "/api/xml.php";
			Start();
		}

		/// <summary>（再）启动替身，端口不变</summary>
		public void Start()
		{
			// The server runs in Dir, so "--data data.json" names the copy, never sample.json
			// itself.
			server = AppRun.Start(Dir, "python3", "\"" + Path.Combine(Stubs, "shopapi/shopapi.py") + "\" --data data.json --port " + Port);
			// Tries a TCP connection up to 100 times, 100 ms apart (about 10 s); if none succeeds,
			// Start returns anyway without an error.
			for (int i = 0; i < 100; i++)
			{
				try { new TcpClient("127.0.0.1", Port).Close(); return; }
				catch (SocketException) { Thread.Sleep(100); }
			}
		}

		static string FindStubs()
		{
			// Climbs parent folders until one holds stubs/shopapi. TrimEnd('/') drops a trailing
			// slash so that GetDirectoryName moves up a level instead of only removing the slash.
			// Above the root GetDirectoryName returns null, and Path.Combine then throws.
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!Directory.Exists(Path.Combine(dir, "stubs/shopapi"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
			return Path.Combine(dir, "stubs");
		}

		/// <summary>改写数据文件（替身每次请求都重读）</summary>
		public void Edit(Func<string, string> edit)
		{
			string file = Path.Combine(Dir, "data.json");
			// edit receives the whole JSON text, and its return value replaces the file.
			File.WriteAllText(file, edit(File.ReadAllText(file)));
		}

		public void Stop()
		{
			// Kills only a running server, then waits for it to end so that Start can reuse the
			// same port.
			if (!server.HasExited) server.Kill();
			server.WaitForExit();
		}

		public void Dispose()
		{
			Stop();
			Directory.Delete(Dir, true);
		}
	}

	/// <summary>
	/// 在测试线程上模态显示窗体，每 200 ms 做下一步（返回 false 的步骤稍后再试）；
	/// 会打开模态框的动作用 Post 排入消息队列；出错或 60 s 未完则关闭全部窗体，错误在 Drive 返回后抛出
	/// </summary>
	class UI
	{
		/// <summary>
		/// Holds only the first exception; later ones are dropped.
		/// </summary>
		Exception error;

		public DialogResult Drive(Form form, params Func<bool>[] steps)
		{
			int next = 0;
			// One 60 s deadline covers all steps together.
			DateTime end = DateTime.Now.AddSeconds(60);
			System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 200 };
			t.Tick += delegate
			{
				Try(() =>
				{
					if (DateTime.Now > end) throw new TimeoutException("step " + next + " of " + steps.Length);
					// next moves on before the step runs and moves back if the step returns false,
					// so that step runs again on the next tick. After the last step the ticks do
					// nothing until the form closes or the deadline throws.
					if (next < steps.Length && !steps[next++]()) next--;
				});
				// Stopping the timer keeps the closed forms from being driven further.
				if (error != null) t.Stop();
			};
			t.Start();
			// ShowDialog runs a message loop on this thread, so the timer's ticks and steps also
			// run on the test thread while it blocks here.
			DialogResult r = form.ShowDialog();
			t.Dispose();
			// Capture keeps the exception's original stack trace.
			if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
			return r;
		}

		void Try(Action a)
		{
			try { a(); }
			catch (Exception ex)
			{
				if (error == null) error = ex;
				// Forms close newest first, so modal boxes go before their owners; ToArray takes a
				// snapshot because closing changes OpenForms.
				foreach (Form f in Application.OpenForms.Cast<Form>().Reverse().ToArray()) f.Close();
			}
		}

		public Func<bool> Post(Form form, Action a)
		{
			// BeginInvoke returns at once, so the tick ends and later ticks can drive the modal
			// box the action opens. The step always counts as done.
			return () => { form.BeginInvoke((MethodInvoker)(() => Try(a))); return true; };
		}

		/// <summary>
		/// The last open form is taken to be the one on top.
		/// </summary>
		static Form Top() { return Application.OpenForms.Cast<Form>().Last(); }

		/// <summary>等到 MessageBox 在最上面时记下其文字并关掉</summary>
		public static Func<bool> Message(List<string> into)
		{
			return () =>
			{
				// A top form without a private msgbox_text field is not yet a message box, so the
				// step is tried again.
				FieldInfo text = Top().GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
				if (text == null) return false;
				into.Add((string)text.GetValue(Top()));
				Top().Close();
				return true;
			};
		}

		/// <summary>等到文件对话框 dialog 打开时填上文件名并按“打开”</summary>
		public static Func<bool> PickFile(FileDialog dialog, string file)
		{
			return () =>
			{
				// Waits until the top form's type is named DialogForm.
				if (Top().GetType().Name != "DialogForm") return false;
				// The fields are looked up on FileDialog, the type given here, rather than on the
				// dialog's own runtime type.
				Field<ComboBox>(dialog, "fileNameComboBox", typeof(FileDialog)).Text = file;
				Field<Button>(dialog, "openSaveButton", typeof(FileDialog)).PerformClick();
				return true;
			};
		}

		public static T Field<T>(object o, string name, Type type = null)
		{
			// type lets a private field of a base class be read. A missing field makes GetField
			// return null, and the call then throws NullReferenceException.
			return (T)(type ?? o.GetType()).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
		}

		public static void Call(object o, string name, params object[] args)
		{
			// Finds a non-public instance method by name and passes args unchanged.
			o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
		}
	}
}
