/*
 * Asks the user to confirm, then deletes data folders and leftover files in the folder of the
 * running executable and starts the Windows Installer to remove the installed product. The
 * deletions run before the installer is started, and the program does not wait for the installer
 * to finish.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Reflection;

namespace uninst
{
    class UnInstall
    {
        [STAThread]
        static void Main(string[] args)
        {
            if (MessageBox.Show("确定要卸载ShopEx小信使吗？", "卸载", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Any exception here, such as one from a locked file, skips the remaining
                // deletions, but the uninstaller below still starts.
                try
                {
                    // Paths are resolved against the folder holding this executable, not the
                    // current working directory.
                    string apppath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    string DataPath = Path.Combine(apppath, "Data");
                    if (Directory.Exists(DataPath))
                    {
                        // The recursive delete removes the folder with all its contents, and the
                        // existence check avoids an exception when the folder is absent.
                        Directory.Delete(DataPath, true);
                    }
                    string updatebakPath = Path.Combine(apppath, "updatebak");
                    if (Directory.Exists(updatebakPath))
                    {
                        Directory.Delete(updatebakPath, true);
                    }
                    string cachePath = Path.Combine(apppath, "cache");
                    if (Directory.Exists(cachePath))
                    {
                        Directory.Delete(cachePath, true);
                    }
                    string logPath = Path.Combine(apppath, "Log");
                    if (Directory.Exists(logPath))
                    {
                        Directory.Delete(logPath, true);
                    }

                    string tokenFile = Path.Combine(apppath, "token.cer");
                    if (File.Exists(tokenFile))
                    {
                        File.Delete(tokenFile);
                    }
                    string InstallStateFile = Path.Combine(apppath, "reminderimport2.InstallState");
                    if (File.Exists(InstallStateFile))
                    {
                        File.Delete(InstallStateFile);
                    }
                    string updatelogFile = Path.Combine(apppath, "velrevio.log");
                    if (File.Exists(updatelogFile))
                    {
                        File.Delete(updatelogFile);
                    }
                }
                catch
                { }
                ProcessStartInfo p = new ProcessStartInfo();
                p.FileName = Environment.SystemDirectory + "\\msiexec.exe";
                // The /qb switch runs the uninstall with a basic progress UI and no prompts, and
                // the braced value is the product code of the package to remove.
                p.Arguments = "/uninstall  {A5D3CEFF-DFCC-4EA4-B2F0-22E8997F64A7}  /qb";
                // The started process is not awaited, so this program returns while the uninstall
                // continues.
                Process.Start(p);
            }
        }
    }
}
