/*
 * Acts as an updater started with the target program's path as its first argument, logging to
 * velrevio.log beside its own executable. If newver.xml sits beside the target, UpdateForm applies
 * it and the target is restarted. Otherwise the UpdateUrl in the local ver.xml is fetched, and if
 * the remote UpdateVer is higher, DownloadUpdateInfo puts the changed files in a cache folder and
 * writes newver.xml, so the next launch applies them.
 */
using System;
using System.IO;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.Xml;

namespace VelreVio
{
	/// <summary>
	/// Summary description for App.
	/// </summary>
	public class App
	{
		public App()
		{
			
		}

		[STAThread]
		static void Main()
		{			
			try
			{
				///记录日志
				System.Diagnostics.Trace.Listeners.Clear();
				System.Diagnostics.Trace.AutoFlush=true;
				string logPath=Path.Combine(System.Windows.Forms.Application.StartupPath,"velrevio.log");
				System.Diagnostics.Trace.Listeners.Add(new System.Diagnostics.TextWriterTraceListener(logPath));

				///获取更新路径
				string [] args=Environment.GetCommandLineArgs();
				string path="",updateDir="";
				// Without an argument, path and updateDir stay empty, so ver.xml and newver.xml
				// are looked up relative to the current directory and no restart can happen.
				if(args.Length>1)
				{
					path=args[1];
					updateDir=Path.GetDirectoryName(path);
				}
				string verpath=Path.Combine(updateDir,"ver.xml");
				string newverpath=Path.Combine(updateDir,"newver.xml");
				
				System.Diagnostics.Trace.WriteLine(DateTime.Now.ToString() +" start by:"+path);

				// A pending newver.xml takes priority over a version check; it is deleted only
				// after a successful apply, so a failed update is tried again on the next start.
				if(File.Exists(newverpath))
				{
					//系统更新
					System.Diagnostics.Trace.WriteLine(DateTime.Now.ToString() +" start updating");
					UpdateForm ufrm=new UpdateForm(verpath,newverpath,updateDir);
					//更新成功后重启目标进程；失败时不启动，下次启动时重新更新
					if(ufrm.ShowDialog()==DialogResult.OK && System.IO.File.Exists(path))
					{
						System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(path,"-noupdate");
		                System.Diagnostics.Process.Start(startInfo);		
					}
				}
				else if(File.Exists(verpath))
				{
					System.Diagnostics.Trace.WriteLine(DateTime.Now.ToString() +" check new version info");
					UpdateInfo info=new UpdateInfo();
					info.ReadXml(verpath);
					//检测新版本
					if(info.Update.Rows.Count>0)
					{					
						UpdateInfo.UpdateRow row=(UpdateInfo.UpdateRow)info.Update.Rows[0];
						string upstr=Util.Get(row.UpdateUrl);
						UpdateInfo newinfo=new UpdateInfo();
						// The string returned by Util.Get is parsed as XML document text, not
						// treated as a URL.
						newinfo.ReadXml(new XmlTextReader(upstr,XmlNodeType.Document,null));
						if(newinfo.Update.Rows.Count>0)
						 {
							UpdateInfo.UpdateRow newrow=(UpdateInfo.UpdateRow)newinfo.Update.Rows[0];
							//发现新版本
							if(newrow.UpdateVer>row.UpdateVer)
							{
								System.Diagnostics.Trace.WriteLine(DateTime.Now.ToString() +" start download new version");
								//读取更新文件
								//筛选应更新文件
								//下载更新如果连接不可用文件不变
								DownloadUpdateInfo(newinfo,info,newverpath,updateDir);
							}

						 }

					}
				}
			}
			catch(Exception e)
			{
				// Network, file and XML errors all end here with just a log line, and the updater
				// exits quietly.
				System.Diagnostics.Trace.WriteLine(DateTime.Now.ToString() +" exception:"+e.Message);
			}
			
		}

		private static void DownloadUpdateInfo(UpdateInfo newInfo,UpdateInfo oldInfo,string newverpath,string updateDir)
		{
			UpdateInfo.UpdateRow newrow=(UpdateInfo.UpdateRow)newInfo.Update.Rows[0];
			UpdateInfo.UpdateRow oldrow=(UpdateInfo.UpdateRow)oldInfo.Update.Rows[0];
			UpdateInfo._ItemRow[] olditems=oldrow.GetItemRows();
			Hashtable updateFile=new Hashtable();
			// A file is selected when it is absent from the old list or its old Ver is lower. For
			// example, old "1.2.9" against new "1.2.10" is selected because Version compares each
			// part as a number (9 < 10), whereas plain strings would order them the other way.
			foreach(UpdateInfo._ItemRow row in newrow.GetItemRows())
			{
				bool found=false;
				foreach(UpdateInfo._ItemRow olddr in olditems)
					if(olddr.File==row.File)
					{
						//按版本号各段的数值比较
						if(new Version(olddr.Ver) < new Version(row.Ver)) updateFile.Add(row.File,row.Url); 
						found=true;
						break;
					}
				if(!found) updateFile.Add(row.File,row.Url); 
			}
			if(updateFile.Count>0)
			{
				string cache=Path.Combine(updateDir,"cache");
				if(!Directory.Exists(cache)) Directory.CreateDirectory(cache);
				foreach(string filename in updateFile.Keys)
				{
					System.Diagnostics.Trace.WriteLine(DateTime.Now.ToString() +" donload file:"+filename);
					Util.DownloadFile(updateFile[filename].ToString(),Path.Combine(cache,filename));
					System.Threading.Thread.Sleep(500);
				}
				// newver.xml is written only after every download has returned, and not at all
				// when no file changed, so a failed download leaves nothing pending and the check
				// repeats next time.
				newInfo.WriteXml(newverpath,XmlWriteMode.IgnoreSchema);

				 
			}


		}
	}
}
