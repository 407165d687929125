/*
 * A fixed dialog that shows the progress of an IOperation and lets the user cancel it. The
 * constructor registers the form with the operation. The operation then reports percentages
 * through ReceiveOperationProgress and status text through UpdateProgressInfo, while timer1 ticks
 * every 50 ms on the form's thread. Closing the form, whether by the cancel picture or any other
 * way, aborts a still-running task thread and then sets DialogResult: OK if the bar is full,
 * otherwise Cancel after a log entry.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ShopLib;
using ShopLib.Operation;

namespace ShopUI
{
	public partial class ProgressForm : System.Windows.Forms.Form,IOperationSubscriber
	{
		private System.Windows.Forms.ProgressBar pgb;
		private System.Windows.Forms.Timer timer1;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.PictureBox picCancelUp;
		private System.Windows.Forms.PictureBox picCancelDown;
		private IOperation _op;
		
		public ProgressForm(string message, IOperation operation)
			: this(message, operation, 0)
		{
		}
		private System.Threading.Thread _taskThread = null;
		private int _timeoutSeconds = 0;
        System.DateTime _startTime = System.DateTime.MinValue;
		public	ProgressForm(string message,IOperation operation, int timeoutSeconds)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
			_timeoutSeconds = timeoutSeconds;
			this.Text = message;
			_op = operation;
			// Registration comes after InitializeComponent, so an early UpdateProgressInfo call
			// finds lblInfo already created.
			_op.RegisterOperationSubscriber(this);
			this.BackColor = Color.FromArgb(228,242,243);

		}

		/// <summary>
		/// 清理所有正在使用的资源。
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
		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ProgressForm));
			this.pgb = new System.Windows.Forms.ProgressBar();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.lblInfo = new System.Windows.Forms.Label();
			this.picCancelUp = new System.Windows.Forms.PictureBox();
			this.picCancelDown = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// pgb
			// 
			this.pgb.Location = new System.Drawing.Point(12, 16);
			this.pgb.Name = "pgb";
			this.pgb.Size = new System.Drawing.Size(262, 16);
			this.pgb.Step = 1;
			this.pgb.TabIndex = 0;
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Interval = 50;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// lblInfo
			// 
			this.lblInfo.BackColor = System.Drawing.Color.Transparent;
			this.lblInfo.Location = new System.Drawing.Point(16, 41);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(176, 16);
			this.lblInfo.TabIndex = 2;
			// 
			// picCancelUp
			// 
			this.picCancelUp.BackColor = System.Drawing.Color.Transparent;
			this.picCancelUp.Image = ((System.Drawing.Image)(resources.GetObject("picCancelUp.Image")));
			this.picCancelUp.Location = new System.Drawing.Point(217, 40);
			this.picCancelUp.Name = "picCancelUp";
			this.picCancelUp.Size = new System.Drawing.Size(57, 18);
			this.picCancelUp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picCancelUp.TabIndex = 40;
			this.picCancelUp.TabStop = false;
			this.picCancelUp.Visible = false;
			this.picCancelUp.Click += new System.EventHandler(this.picCancelUp_Click);
			this.picCancelUp.MouseLeave += new System.EventHandler(this.picCancelUp_MouseLeave);
			// 
			// picCancelDown
			// 
			this.picCancelDown.BackColor = System.Drawing.Color.Transparent;
			this.picCancelDown.Image = ((System.Drawing.Image)(resources.GetObject("picCancelDown.Image")));
			this.picCancelDown.Location = new System.Drawing.Point(217, 40);
			this.picCancelDown.Name = "picCancelDown";
			this.picCancelDown.Size = new System.Drawing.Size(57, 18);
			this.picCancelDown.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picCancelDown.TabIndex = 41;
			this.picCancelDown.TabStop = false;
			this.picCancelDown.MouseEnter += new System.EventHandler(this.picCancelDown_MouseEnter);
			// 
			// ProgressForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(290, 72);
			this.Controls.Add(this.picCancelDown);
			this.Controls.Add(this.picCancelUp);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.pgb);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProgressForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Closed += new System.EventHandler(this.ProgressForm_Closed);
			this.ResumeLayout(false);

		}
		#endregion

		public void ReceiveOperationProgress(int percent)
		{
			//进度来自操作的线程：记下，由 timer1 在窗体的线程中显示（Mono 下跨线程刷新控件会崩溃）
			_percent = percent;
		}
		public void UpdateProgressInfo(string message)
		{
			this.lblInfo.Text = message;
		}

		private void ProgressForm_Closed(object sender, System.EventArgs e)
		{
			 if(_taskThread.IsAlive)
			{
				_taskThread.Abort();
			}
			// Success is judged only by the bar. With Maximum 100 and Value 100 the result is OK,
			// and at 99 it is Cancel.
			if(this.pgb.Value >= this.pgb.Maximum)
			{
				this.DialogResult = DialogResult.OK;
			}
			else
			{
				
				Context.Current.AppLog.WriteDebug("Operation:Cancel " + _op.GetName().ToString() );
				this.DialogResult = DialogResult.Cancel;
			}
		}

		/// <summary>
		/// Both pictures sit at the same spot. Hovering swaps the down image for the up one, and
		/// only the up image handles Click.
		/// </summary>
		private void picCancelDown_MouseEnter(object sender, System.EventArgs e)
		{
			this.picCancelDown.Visible = false;
			this.picCancelUp.Visible=true;

		}

		private void picCancelUp_MouseLeave(object sender, System.EventArgs e)
		{
			this.picCancelDown.Visible = true;
			this.picCancelUp.Visible=false;


		}

		private void picCancelUp_Click(object sender, System.EventArgs e)
		{
			this.Close();

		}
	}
}
