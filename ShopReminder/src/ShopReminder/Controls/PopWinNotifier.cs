/*
 * Tool-window popup that shows a title and clickable content at the bottom-right of the primary
 * screen's working area, and can hide itself with a timer. Callers attach Data for their
 * ContentClick handler to read, then call Show with a title and content.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ShopReminder.Components;

namespace ShopReminder.Controls
{
	/// <summary>
	/// 屏幕右下角弹出的提示窗口
	/// </summary>
	public class PopWinNotifier : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblContent;
		private System.Windows.Forms.Timer tmrHide;
		private object _data;

		/// <summary>
		/// 点击提示内容时发生
		/// </summary>
		public event EventHandler ContentClick;

		public PopWinNotifier()
		{
			InitializeComponent();
		}

		#region Windows 窗体设计器生成的代码
		private void InitializeComponent()
		{
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblContent = new System.Windows.Forms.Label();
			this.tmrHide = new System.Windows.Forms.Timer();

			this.lblTitle.Dock = DockStyle.Top;
			this.lblTitle.Height = 20;
			this.lblTitle.Font = new Font(this.Font, FontStyle.Bold);
			this.lblContent.Dock = DockStyle.Fill;
			this.lblContent.TextAlign = ContentAlignment.MiddleCenter;
			this.lblContent.ForeColor = Color.FromArgb(11, 93, 129);
			this.lblContent.Cursor = Cursors.Hand;
			this.lblContent.Click += new EventHandler(this.lblContent_Click);
			this.tmrHide.Tick += new EventHandler(this.tmrHide_Tick);

			this.Controls.Add(this.lblContent);
			this.Controls.Add(this.lblTitle);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.StartPosition = FormStartPosition.Manual;
			this.Size = new Size(220, 120);
		}
		#endregion

		/// <summary>
		/// 附带的数据
		/// </summary>
		public object Data
		{
			get
			{
				return _data;
			}
			set
			{
				_data = value;
			}
		}

		/// <summary>
		/// 显示提示
		/// </summary>
		/// <param name="title">标题</param>
		/// <param name="content">内容</param>
		/// <param name="stay">是否一直显示(直到被隐藏)，否则显示设定的提示时间</param>
		public void Show(string title, string content, bool stay)
		{
			// Uses no show or hide time; the stay time is the configured tip seconds converted to
			// milliseconds, so 5 seconds gives 5000.
			this.Show(title, content, 0, 0, stay, SysConfig.ShowMessageTipSeconds * 1000);
		}

		/// <summary>
		/// 显示提示
		/// </summary>
		/// <param name="title">标题</param>
		/// <param name="content">内容</param>
		/// <param name="timeToShow">弹出所用时间(毫秒)</param>
		/// <param name="timeToHide">隐藏所用时间(毫秒)</param>
		/// <param name="stay">是否一直显示(直到被隐藏)</param>
		/// <param name="timeToStay">显示时间(毫秒)</param>
		public void Show(string title, string content, int timeToShow, int timeToHide, bool stay, int timeToStay)
		{
			this.lblTitle.Text = title;
			// An empty title hides the title label so the content fills the window.
			this.lblTitle.Visible = title != "";
			this.lblContent.Text = content;

			Rectangle area = Screen.PrimaryScreen.WorkingArea;
			// Positions the window 2 pixels inside the working area's bottom-right corner.
			this.Location = new Point(area.Right - this.Width - 2, area.Bottom - this.Height - 2);

			// The timer restarts on every call, so a second Show replaces the pending hide. With
			// stay set or a non-positive stay time, the popup remains until hidden elsewhere.
			this.tmrHide.Enabled = false;
			if (!stay && timeToStay > 0)
			{
				// Example: 0 + 5000 + 0 gives a 5000 ms interval before hiding.
				this.tmrHide.Interval = timeToShow + timeToStay + timeToHide;
				this.tmrHide.Enabled = true;
			}
			this.Show();
		}

		private void lblContent_Click(object sender, EventArgs e)
		{
			if (this.ContentClick != null)
			{
				this.ContentClick(this, e);
			}
		}

		private void tmrHide_Tick(object sender, EventArgs e)
		{
			// Stopping the timer on its first tick makes it one-shot.
			this.tmrHide.Enabled = false;
			this.Hide();
		}
	}
}
