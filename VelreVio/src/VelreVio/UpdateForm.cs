/*
 * Shows a small progress dialog while a worker thread applies a downloaded update. The worker
 * picks changed files by comparing newver.xml with ver.xml, backs up the current copies into
 * updatebak and copies the cached files over them. It then rewrites ver.xml and removes newver.xml
 * and the cache. The worker only sets _info, _value and _result; a 50 ms timer on the form's
 * thread shows them and, once _result is set, assigns DialogResult, which closes the modal dialog
 * and returns that result from ShowDialog. Closing the dialog before completion aborts the worker.
 */
using System;
using System.IO;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace VelreVio
{
	/// <summary>
	/// Summary description for UpdateForm.
	/// </summary>
	public class UpdateForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ProgressBar pgb;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label lblInfo;
		private bool _complete=false;
		private System.Threading.Thread _thread;
		private string _verPath="";
		private string _newverPath="";
		private string _updateDir="";
		//更新线程的进度，由 timer1 在窗体线程中显示
		private string _info="";
		private int _value=0;
		private DialogResult _result=DialogResult.None;
		private System.Windows.Forms.Timer timer1;

		public UpdateForm(string verpath,string newverpath,string updateDir)
		{
			_verPath=verpath;
			_newverPath=newverpath;
			_updateDir=updateDir;
			
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The worker starts as soon as the form is built, before ShowDialog is called.
			_thread=new System.Threading.Thread(new System.Threading.ThreadStart(Task));
			_thread.Start();

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void Task()
		{
			try
			{
				_info="正在检测更新信息...";
				_value=10;
				System.Threading.Thread.Sleep(500);

				UpdateInfo newInfo=new UpdateInfo();
				newInfo.ReadXml(_newverPath,XmlReadMode.Auto);
				UpdateInfo oldInfo=new UpdateInfo();				
				oldInfo.ReadXml(_verPath,XmlReadMode.Auto);
				_value=20;
				UpdateInfo.UpdateRow newrow=(UpdateInfo.UpdateRow)newInfo.Update.Rows[0];
				UpdateInfo.UpdateRow oldrow=(UpdateInfo.UpdateRow)oldInfo.Update.Rows[0];
				UpdateInfo._ItemRow[] olditems=oldrow.GetItemRows();
				Hashtable updateFile=new Hashtable();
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

				// The cache folder is created even when nothing changed, so the cleanup's
				// Directory.GetFiles below finds a folder to list.
				string cache=Path.Combine(_updateDir,"cache");
				if(!Directory.Exists(cache)) Directory.CreateDirectory(cache);
				if(updateFile.Count>0)
				{
					// The files share 60 progress points. With 3 files, step is 20 and the bar
					// reads 40, 60 and 80. With more than 60 files, step is 0 and the bar stays at
					// 20 until it is set to 85 below.
					int step=60/updateFile.Count;
					string bak=Path.Combine(_updateDir,"updatebak");
					if(!Directory.Exists(bak)) Directory.CreateDirectory(bak);
					foreach(string filename in updateFile.Keys)
					{
						_info="正在更新文件 "+filename+"...";
						_value+=step;
						System.Diagnostics.Trace.WriteLine(DateTime.Now.ToString() +" update file:"+filename);
						//备一份原文件
						string targetFile=Path.Combine(_updateDir,filename);
						// The current file is copied to updatebak before being overwritten; a file
						// that does not exist yet gets no backup.
						if(File.Exists(targetFile)) File.Copy(targetFile,Path.Combine(bak,filename),true);					
						//将新文件放在对应位置,如文件不存在则直接创建
						string cachedFile=Path.Combine(cache,filename);
						// A file that is listed as changed but missing from the cache is skipped,
						// and its target stays unchanged.
						if(File.Exists(cachedFile)) File.Copy(cachedFile,targetFile,true);
					}
					//备一份版本文件
					File.Copy(_verPath,Path.Combine(bak,Path.GetFileName(_verPath)),true);
				}
				_info="正在更新版本信息...";
				_value=85;
				System.Threading.Thread.Sleep(300);
				// From here on, ver.xml holds the new item list, so later checks compare against
				// the newly installed versions.
				newInfo.WriteXml(_verPath);
				_info="正在清理更新缓存...";
				_value=90;
				File.Delete(_newverPath);
				foreach(string file in Directory.GetFiles(cache)) File.Delete(file);
				Directory.Delete(cache,true);
				_value=100;
				// _complete is set before _result, so when the timer closes the form,
				// UpdateForm_Closed sees the work as finished and does not abort the thread.
				_complete=true;
				//更新成功返回结果
				_result=DialogResult.OK;
			}
			catch(Exception e)
			{
				// An exception raised before newver.xml is deleted leaves it in place, so App
				// retries at its next start; the Abort result also keeps App from restarting the
				// target.
				System.Diagnostics.Trace.WriteLine(DateTime.Now.ToString() +" exception:"+e.Message);
				//更新失败，关闭窗口
				_result=DialogResult.Abort;
			}
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.pgb = new System.Windows.Forms.ProgressBar();
			this.lblInfo = new System.Windows.Forms.Label();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// pgb
			// 
			this.pgb.Location = new System.Drawing.Point(15, 47);
			this.pgb.Name = "pgb";
			this.pgb.Size = new System.Drawing.Size(368, 22);
			this.pgb.TabIndex = 0;
			// 
			// lblInfo
			// 
			this.lblInfo.Location = new System.Drawing.Point(20, 16);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(356, 24);
			this.lblInfo.TabIndex = 1;
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Interval = 50;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// UpdateForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(400, 80);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.pgb);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UpdateForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "ShopEx自动更新";
			this.Closed += new System.EventHandler(this.UpdateForm_Closed);
			this.ResumeLayout(false);

		}
		#endregion

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			lblInfo.Text=_info;
			pgb.Value=_value;
			// Assigning DialogResult to a modal form closes it, and ShowDialog returns that value
			// to App.
			if(_result!=DialogResult.None)
			{
				timer1.Enabled=false;
				this.DialogResult=_result;
			}
		}

		private void UpdateForm_Closed(object sender, System.EventArgs e)
		{
			//强制退出关闭线程
			if(!_complete)
			{
				// Closing the dialog early, for example with its close button, aborts the worker
				// even if it is partway through copying files.
				if(_thread!=null&&_thread.IsAlive)	_thread.Abort();
				_thread=null;
			}
		}

	}
}
