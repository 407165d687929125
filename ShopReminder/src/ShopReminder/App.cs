/*
 * Entry point: installs a UI-thread exception handler and may launch the updater. It then runs the
 * login flow and starts the prompt form's message loop only when login succeeds. Login first tries
 * a silent check of the saved account inside a progress dialog, and falls back to the interactive
 * configuration form.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ShopLib;
using ShopLib.Operation;
using ShopUI;
using ShopReminder.Components;

namespace ShopReminder
{
	/// <summary>
	/// 程序入口
	/// </summary>
	public class App
	{
		[STAThread]
		static void Main(string[] args)
		{
			Application.ThreadException += new ThreadExceptionEventHandler(new ThreadExceptionHandler().Application_ThreadException);

			//启动自动更新程序；已下载好新版本时退出，由更新程序完成更新后重新启动
			if (Array.IndexOf(args, "-noupdate") < 0)
			{
				// Reached only when "-noupdate" is absent; the updater receives this program's
				// quoted path.
				string updater = Path.Combine(Application.StartupPath, "VelreVio.exe");
				if (File.Exists(updater))
				{
					Process.Start(updater, "\"" + Application.ExecutablePath + "\"");
					if (File.Exists(Path.Combine(Application.StartupPath, "newver.xml")))
					{
						return;
					}
				}
			}

			if (Login())
			{
				Application.Run(new PromptForm());
			}
		}

		/// <summary>
		/// 登录：设置了自动登录时直接验证保存的帐户，否则(或验证失败时)显示登录窗口
		/// </summary>
		private static bool Login()
		{
			LoginConfigData config = SysConfig.GetLoginConfigData();
			if (SysConfig.AutoLogin && SysConfig.IsConfigured)
			{
				CheckConfigOperation op = new CheckConfigOperation(config.ServiceUrl, config.ProxyConfig,
					SysConfig.ServiceToken, config.LoginAs, config.LoginUser, config.LoginPass);
				ProgressForm prog = new ProgressForm(Context.Current.GetResString("ConnectingServer"), op, 60);
				// Both conditions are needed: the dialog must return OK and the operation must
				// report CheckOK, otherwise control falls through to the login form.
				if (prog.ShowDialog() == DialogResult.OK && op.CheckOK)
				{
					// The shop ID returned by the check is stored back into the saved
					// configuration.
					config.ShopID = op.ShopID;
					SysConfig.SetLoginConfigData(config);
					return true;
				}
			}

			// Shown when auto-login is off, nothing is configured, or the silent check failed;
			// cancelling it makes Main exit without starting the prompt form.
			ConfigForm frm = new ConfigForm(config);
			frm.TitleResKey = "LoginForm.Text";
			frm.LanguageChangeEnabled = true;
			if (frm.ShowDialog() == DialogResult.OK)
			{
				SysConfig.SetLoginConfigData(frm.Config);
				return true;
			}
			return false;
		}
	}
}
