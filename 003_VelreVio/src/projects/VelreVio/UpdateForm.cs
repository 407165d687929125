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
		private System.Threading.Thread _t;
		private string _ver="";
		private string _newver="";
		private string _updateDir="";

		public UpdateForm(string ver,string newver,string updateDir)
		{
			_ver=ver;
			_newver=newver;
			_updateDir=updateDir;
			
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_t=new System.Threading.Thread(new System.Threading.ThreadStart(Task));
			_t.Start();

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
				lblInfo.Text="正在检测更新信息...";
				pgb.Value=10;
				System.Threading.Thread.Sleep(500);

				UpdateInfo newInfo=new UpdateInfo();
				newInfo.ReadXml(_newver,XmlReadMode.Auto);
				UpdateInfo oldInfo=new UpdateInfo();				
				oldInfo.ReadXml(_ver,XmlReadMode.Auto);
				pgb.Value=20;
				UpdateInfo.UpdateRow newrow=(UpdateInfo.UpdateRow)newInfo.Update.Rows[0];
				UpdateInfo.UpdateRow oldrow=(UpdateInfo.UpdateRow)oldInfo.Update.Rows[0];
				UpdateInfo._ItemRow[] olditems=oldrow.GetItemRows();
				Hashtable updateFile=new Hashtable();
				foreach(UpdateInfo._ItemRow row in newrow.GetItemRows())
				{
					bool hasadd=false;
					foreach(UpdateInfo._ItemRow olddr in olditems)
						if(olddr.File==row.File)
						{
							long verold=long.Parse(olddr.Ver.Replace(".",""));
							long vernew=long.Parse(row.Ver.Replace(".",""));
							if(verold < vernew) updateFile.Add(row.File,row.Url); 
							hasadd=true;
							break;
						}
					if(!hasadd) updateFile.Add(row.File,row.Url); 
				}

				string cache=Path.Combine(_updateDir,"cache");
				if(!Directory.Exists(cache)) Directory.CreateDirectory(cache);
				if(updateFile.Count>0)
				{
					int max=60/updateFile.Count;
					string bak=Path.Combine(_updateDir,"updatebak");
					if(!Directory.Exists(bak)) Directory.CreateDirectory(bak);
					foreach(string filename in updateFile.Keys)
					{
						lblInfo.Text="正在更新文件 "+filename+"...";
						pgb.Value+=max;
						System.Diagnostics.Trace.WriteLine(DateTime.Now.ToString() +" update file:"+filename);
						//备一份原文件
						string p1=Path.Combine(_updateDir,filename);
						if(File.Exists(p1)) File.Copy(p1,Path.Combine(bak,filename),true);					
						//将新文件放在对应位置,如文件不存在则直接创建
						string p2=Path.Combine(cache,filename);
						if(File.Exists(p2)) File.Copy(p2,p1,true);
					}
					//备一份版本文件
					File.Copy(_ver,Path.Combine(bak,Path.GetFileName(_ver)),true);
				}
				lblInfo.Text="正在更新版本信息...";
				pgb.Value=85;
				System.Threading.Thread.Sleep(300);
				newInfo.WriteXml(_ver);
				lblInfo.Text="正在清理更新缓存...";
				pgb.Value=90;
				File.Delete(_newver);
				foreach(string file in Directory.GetFiles(cache)) File.Delete(file);
				Directory.Delete(cache,true);
				pgb.Value=100;
				_complete=true;
				//更新成功返回结果
				this.DialogResult=DialogResult.OK;
			}
			catch(Exception e)
			{
				System.Diagnostics.Trace.WriteLine(DateTime.Now.ToString() +" exception:"+e.Message);
			}
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pgb = new System.Windows.Forms.ProgressBar();
			this.lblInfo = new System.Windows.Forms.Label();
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

		private void UpdateForm_Closed(object sender, System.EventArgs e)
		{
			//强制退出关闭线程
			if(!_complete)
			{
				if(_t!=null&&_t.IsAlive)	_t.Abort();
				_t=null;
			}
		}

	}
}
