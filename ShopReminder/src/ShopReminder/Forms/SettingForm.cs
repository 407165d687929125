/*
 * Edits three shared settings in SysConfig: the check interval, the task timeout and the
 * notification sound. On Load, the two up-down lists are filled with the values 60 down to 1, and
 * each stored second count is shown as a value plus a unit. OK validates the inputs, converts each
 * pair back to seconds as value × 60^unit index, writes the results to SysConfig and sets
 * DialogResult. Cancel only sets DialogResult. Key filters and Leave handlers keep the typed
 * numbers digit-only and re-express them in the largest whole unit.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ShopLib;
using ShopLib.Util;

namespace ShopReminder
{
	public class SettingForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;

		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.ComboBox cmbTimeoutUnit;
		private System.Windows.Forms.DomainUpDown updCheckTimeout;
		private System.Windows.Forms.DomainUpDown updCheckInterval;
		private System.Windows.Forms.ComboBox cmbCheckUnit;
		private System.Windows.Forms.Button btnPlaySound;
		private System.Windows.Forms.ComboBox cmbSound;
		private System.Windows.Forms.Button btnBrowerSound;
		private System.Windows.Forms.TextBox txtSound;
		private System.Windows.Forms.OpenFileDialog ofg;
		private System.Windows.Forms.GroupBox gbxMonitor;
		private System.Windows.Forms.GroupBox gbxSound;
		private System.Windows.Forms.Label lblZX;
		private System.Windows.Forms.Label lblMG;
		private System.Windows.Forms.Label lblCS;
		private System.Windows.Forms.Label lblJC;
		private System.Windows.Forms.Label lblSound;

		public SettingForm()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();

			// Localized texts replace the designer captions, so the resource strings are what the
			// user sees.
			this.Text = Context.Current.GetResString("SettingForm.Text");
			this.gbxMonitor.Text = Context.Current.GetResString("SettingForm.gbxMonitor.Text");
			this.gbxSound.Text = Context.Current.GetResString("SettingForm.gbxSound.Text");
			this.lblMG.Text = Context.Current.GetResString("SettingForm.lblMG.Text");
			this.lblZX.Text = Context.Current.GetResString("SettingForm.lblZX.Text");
			this.lblJC.Text = Context.Current.GetResString("SettingForm.lblJC.Text");
			this.lblCS.Text = Context.Current.GetResString("SettingForm.lblCS.Text");
			this.lblSound.Text = Context.Current.GetResString("SettingForm.lblSound.Text");
			this.btnPlaySound.Text = Context.Current.GetResString("SettingForm.btnPlaySound.Text");
			this.btnOK.Text = Context.Current.GetResString("Form.OK");
			this.btnCancel.Text = Context.Current.GetResString("Form.Cancel");
			this.btnBrowerSound.Text = Context.Current.GetResString("SettingForm.btnBrowerSound.Text");

			// The designer's items are cleared and re-added in a fixed order, because code
			// everywhere reads SelectedIndex as 0 = no sound, 1 = default sound, 2 = custom file.
			this.cmbSound.Items.Clear();
			this.cmbSound.Items.Add(Context.Current.GetResString("SettingForm.cmbSound.Text1"));
			this.cmbSound.Items.Add(Context.Current.GetResString("SettingForm.cmbSound.Text2"));
			this.cmbSound.Items.Add(Context.Current.GetResString("SettingForm.cmbSound.Text3"));

			// Both unit lists must keep the order seconds, minutes, hours, since index i is turned
			// into the factor 60^i.
			this.cmbCheckUnit.Items.Clear();
			this.cmbCheckUnit.Items.Add(Context.Current.GetResString("TimeUnit.Second"));
			this.cmbCheckUnit.Items.Add(Context.Current.GetResString("TimeUnit.Minute"));
			this.cmbCheckUnit.Items.Add(Context.Current.GetResString("TimeUnit.Hour"));
            
			this.cmbTimeoutUnit.Items.Clear();
			this.cmbTimeoutUnit.Items.Add(Context.Current.GetResString("TimeUnit.Second"));
			this.cmbTimeoutUnit.Items.Add(Context.Current.GetResString("TimeUnit.Minute"));
			this.cmbTimeoutUnit.Items.Add(Context.Current.GetResString("TimeUnit.Hour"));
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitControl()
		{
			// The values are added in descending order, so value v sits at index 60 - v;
			// SetTimeControl depends on that layout.
			for (int i=60; i>0; i--)
			{
				this.updCheckInterval.Items.Add(i);
				this.updCheckTimeout.Items.Add(i);
			}
		}

		/// <summary>
		/// Chooses the largest unit with a nonzero whole count and drops any remainder: 5400 s
		/// gives h = 1, so hours with index 59; 90 s gives m = 1, so one minute. Requires
		/// InitControl to have filled the list first. An out-of-range index throws and is
		/// swallowed, leaving the previous selection, for example seconds = 0 gives index 60.
		/// </summary>
		private void SetTimeControl(System.Windows.Forms.DomainUpDown updTime, System.Windows.Forms.ComboBox cmbUnit, int seconds)
		{
			int m = seconds / 60;
			int h = seconds / 3600;

			if (h > 0)
			{
				cmbUnit.SelectedIndex = 2;
				try
				{
					// Hours are capped at 60 because the list holds no larger value. Minutes never
					// exceed 59 here, since 3600 s or more takes the hours branch.
					if (h > 60)
                        h = 60;
					updTime.SelectedIndex = 60 - h;
				}
				catch
				{
				}
			}
			else if (m > 0)
			{
				cmbUnit.SelectedIndex = 1;
				try
				{
					updTime.SelectedIndex = 60 - m;
				}
				catch
				{
				}
			}
			else
			{
				cmbUnit.SelectedIndex = 0;
				try
				{
					updTime.SelectedIndex = 60 - seconds;
				}
				catch
				{
				}
			}
		}

		private void SetSoundControl()
		{
			// The path box and the Browse button apply only to a custom sound; Play is disabled
			// only for "no sound".
			bool isCustomSound = (this.cmbSound.SelectedIndex == 2);
			this.txtSound.Visible = isCustomSound;
			this.btnBrowerSound.Visible = isCustomSound;
			this.btnPlaySound.Enabled = !(this.cmbSound.SelectedIndex == 0);
		}

		private void LoadData()
		{
			SetTimeControl(updCheckInterval, cmbCheckUnit, ShopReminder.Components.SysConfig.CheckIntervalSeconds);
			SetTimeControl(updCheckTimeout, cmbTimeoutUnit, ShopReminder.Components.SysConfig.CheckTaskTimeoutSeconds);

			// The stored NotifySound string encodes the choice: empty means no sound, "default"
			// means the default sound, and any other value is taken as a file path. Setting
			// SelectedIndex here raises SelectedIndexChanged, which refreshes the sound controls.
			if (ShopReminder.Components.SysConfig.NotifySound == "")
			{
				this.cmbSound.SelectedIndex = 0;
			}
			else if (ShopReminder.Components.SysConfig.NotifySound == "default")
			{
				this.cmbSound.SelectedIndex = 1;
			}
			else
			{
				this.cmbSound.SelectedIndex = 2;
				this.txtSound.Text = ShopReminder.Components.SysConfig.NotifySound;
			}
		}
		
		private void SaveData()
		{
			double units = this.cmbCheckUnit.SelectedIndex;
			// ParseInt falls back to 0 on non-numeric text. For example, 5 with minutes (index 1)
			// gives 5 × 60 = 300 s. A result of 0 or less leaves the stored value unchanged.
			int checkintervalsec = (int)(ShopLib.Util.Utils.ParseInt(this.updCheckInterval.Text, 0) * Math.Pow(60d, units));
			if (checkintervalsec > 0)
				ShopReminder.Components.SysConfig.CheckIntervalSeconds = checkintervalsec;

			units = this.cmbTimeoutUnit.SelectedIndex;
			int checktimeoutsec = (int)(ShopLib.Util.Utils.ParseInt(this.updCheckTimeout.Text, 0) * Math.Pow(60d, units));
			if (checktimeoutsec > 0)
				ShopReminder.Components.SysConfig.CheckTaskTimeoutSeconds = checktimeoutsec;
		
			// Mirrors the encoding read in LoadData, so a later LoadData restores the same choice.
			if (this.cmbSound.SelectedIndex == 0)
			{
				ShopReminder.Components.SysConfig.NotifySound = "";
			}
			else if (this.cmbSound.SelectedIndex == 1)
			{
				ShopReminder.Components.SysConfig.NotifySound = "default";
			}
			else
			{
				ShopReminder.Components.SysConfig.NotifySound = this.txtSound.Text;
			}
		}

		#region Windows 窗体设计器生成的代码
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SettingForm));
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.gbxMonitor = new System.Windows.Forms.GroupBox();
			this.lblZX = new System.Windows.Forms.Label();
			this.lblCS = new System.Windows.Forms.Label();
			this.cmbTimeoutUnit = new System.Windows.Forms.ComboBox();
			this.updCheckTimeout = new System.Windows.Forms.DomainUpDown();
			this.lblJC = new System.Windows.Forms.Label();
			this.lblMG = new System.Windows.Forms.Label();
			this.updCheckInterval = new System.Windows.Forms.DomainUpDown();
			this.cmbCheckUnit = new System.Windows.Forms.ComboBox();
			this.gbxSound = new System.Windows.Forms.GroupBox();
			this.btnPlaySound = new System.Windows.Forms.Button();
			this.cmbSound = new System.Windows.Forms.ComboBox();
			this.btnBrowerSound = new System.Windows.Forms.Button();
			this.txtSound = new System.Windows.Forms.TextBox();
			this.lblSound = new System.Windows.Forms.Label();
			this.ofg = new System.Windows.Forms.OpenFileDialog();
			this.gbxMonitor.SuspendLayout();
			this.gbxSound.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Image = ((System.Drawing.Image)(resources.GetObject("btnCancel.Image")));
			this.btnCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnCancel.Location = new System.Drawing.Point(356, 272);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 32);
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "取消";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.Image = ((System.Drawing.Image)(resources.GetObject("btnOK.Image")));
			this.btnOK.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnOK.Location = new System.Drawing.Point(252, 272);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 32);
			this.btnOK.TabIndex = 6;
			this.btnOK.Text = "确定";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// gbxMonitor
			// 
			this.gbxMonitor.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.lblZX,
																					 this.lblCS,
																					 this.cmbTimeoutUnit,
																					 this.updCheckTimeout,
																					 this.lblJC,
																					 this.lblMG,
																					 this.updCheckInterval,
																					 this.cmbCheckUnit});
			this.gbxMonitor.Location = new System.Drawing.Point(16, 8);
			this.gbxMonitor.Name = "gbxMonitor";
			this.gbxMonitor.Size = new System.Drawing.Size(424, 120);
			this.gbxMonitor.TabIndex = 26;
			this.gbxMonitor.TabStop = false;
			this.gbxMonitor.Text = "监控设置";
			// 
			// lblZX
			// 
			this.lblZX.Location = new System.Drawing.Point(16, 76);
			this.lblZX.Name = "lblZX";
			this.lblZX.Size = new System.Drawing.Size(80, 16);
			this.lblZX.TabIndex = 35;
			this.lblZX.Text = "执行";
			this.lblZX.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblCS
			// 
			this.lblCS.Location = new System.Drawing.Point(276, 75);
			this.lblCS.Name = "lblCS";
			this.lblCS.Size = new System.Drawing.Size(132, 16);
			this.lblCS.TabIndex = 34;
			this.lblCS.Text = "后超时";
			// 
			// cmbTimeoutUnit
			// 
			this.cmbTimeoutUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbTimeoutUnit.Items.AddRange(new object[] {
																"秒",
																"分钟",
																"小时"});
			this.cmbTimeoutUnit.Location = new System.Drawing.Point(192, 72);
			this.cmbTimeoutUnit.Name = "cmbTimeoutUnit";
			this.cmbTimeoutUnit.Size = new System.Drawing.Size(72, 20);
			this.cmbTimeoutUnit.TabIndex = 3;
			// 
			// updCheckTimeout
			// 
			this.updCheckTimeout.Location = new System.Drawing.Point(104, 72);
			this.updCheckTimeout.Name = "updCheckTimeout";
			this.updCheckTimeout.Size = new System.Drawing.Size(80, 21);
			this.updCheckTimeout.TabIndex = 2;
			this.updCheckTimeout.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.updCheckTimeout_KeyPress);
			this.updCheckTimeout.Leave += new System.EventHandler(this.updCheckTimeout_Leave);
			// 
			// lblJC
			// 
			this.lblJC.Location = new System.Drawing.Point(276, 38);
			this.lblJC.Name = "lblJC";
			this.lblJC.Size = new System.Drawing.Size(132, 16);
			this.lblJC.TabIndex = 29;
			this.lblJC.Text = "检查一次新订单";
			// 
			// lblMG
			// 
			this.lblMG.Location = new System.Drawing.Point(16, 39);
			this.lblMG.Name = "lblMG";
			this.lblMG.Size = new System.Drawing.Size(80, 16);
			this.lblMG.TabIndex = 28;
			this.lblMG.Text = "每隔";
			this.lblMG.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// updCheckInterval
			// 
			this.updCheckInterval.Location = new System.Drawing.Point(104, 32);
			this.updCheckInterval.Name = "updCheckInterval";
			this.updCheckInterval.Size = new System.Drawing.Size(80, 21);
			this.updCheckInterval.TabIndex = 0;
			this.updCheckInterval.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.updCheckInterval_KeyPress);
			this.updCheckInterval.Leave += new System.EventHandler(this.updCheckInterval_Leave);
			// 
			// cmbCheckUnit
			// 
			this.cmbCheckUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbCheckUnit.Items.AddRange(new object[] {
															  "秒",
															  "分钟",
															  "小时"});
			this.cmbCheckUnit.Location = new System.Drawing.Point(192, 32);
			this.cmbCheckUnit.Name = "cmbCheckUnit";
			this.cmbCheckUnit.Size = new System.Drawing.Size(72, 20);
			this.cmbCheckUnit.TabIndex = 1;
			// 
			// gbxSound
			// 
			this.gbxSound.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.btnPlaySound,
																				   this.cmbSound,
																				   this.btnBrowerSound,
																				   this.txtSound,
																				   this.lblSound});
			this.gbxSound.Location = new System.Drawing.Point(16, 136);
			this.gbxSound.Name = "gbxSound";
			this.gbxSound.Size = new System.Drawing.Size(424, 120);
			this.gbxSound.TabIndex = 28;
			this.gbxSound.TabStop = false;
			this.gbxSound.Text = "声音设置";
			// 
			// btnPlaySound
			// 
			this.btnPlaySound.Location = new System.Drawing.Point(273, 40);
			this.btnPlaySound.Name = "btnPlaySound";
			this.btnPlaySound.TabIndex = 5;
			this.btnPlaySound.Text = "播放";
			this.btnPlaySound.Click += new System.EventHandler(this.btnPlaySound_Click);
			// 
			// cmbSound
			// 
			this.cmbSound.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSound.Items.AddRange(new object[] {
														  "无",
														  "默认",
														  "自定义"});
			this.cmbSound.Location = new System.Drawing.Point(144, 41);
			this.cmbSound.Name = "cmbSound";
			this.cmbSound.Size = new System.Drawing.Size(121, 20);
			this.cmbSound.TabIndex = 4;
			this.cmbSound.SelectedIndexChanged += new System.EventHandler(this.cmbSound_SelectedIndexChanged);
			// 
			// btnBrowerSound
			// 
			this.btnBrowerSound.Location = new System.Drawing.Point(328, 80);
			this.btnBrowerSound.Name = "btnBrowerSound";
			this.btnBrowerSound.TabIndex = 9;
			this.btnBrowerSound.Text = "浏览...";
			this.btnBrowerSound.Click += new System.EventHandler(this.btnBrowerSound_Click);
			// 
			// txtSound
			// 
			this.txtSound.Location = new System.Drawing.Point(22, 80);
			this.txtSound.Name = "txtSound";
			this.txtSound.Size = new System.Drawing.Size(298, 21);
			this.txtSound.TabIndex = 8;
			this.txtSound.Text = "";
			// 
			// lblSound
			// 
			this.lblSound.Location = new System.Drawing.Point(24, 45);
			this.lblSound.Name = "lblSound";
			this.lblSound.Size = new System.Drawing.Size(112, 16);
			this.lblSound.TabIndex = 0;
			this.lblSound.Text = "通知声音：";
			this.lblSound.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// ofg
			// 
			this.ofg.Filter = "声音文件(*.wav)|*.wav";
			// 
			// SettingForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(456, 320);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.gbxSound,
																		  this.gbxMonitor,
																		  this.btnCancel,
																		  this.btnOK});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SettingForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "通知设置";
			this.Load += new System.EventHandler(this.SettingForm_Load);
			this.gbxMonitor.ResumeLayout(false);
			this.gbxSound.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void SettingForm_Load(object sender, System.EventArgs e)
		{
			// The order matters: the lists must be filled before LoadData selects indices in them.
			InitControl();
			SetSoundControl();
			LoadData();
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// A zero or unparsable value blocks saving, and focus moves to the offending field.
			if (ShopLib.Util.Utils.ParseInt(this.updCheckInterval.Text, 0) == 0)
			{
				MessageBox.Show(Context.Current.GetResString("SettingForm.TimeIntervalErrorMessage"));
				this.updCheckInterval.Focus();
				return;
			}

			if (ShopLib.Util.Utils.ParseInt(this.updCheckTimeout.Text, 0) == 0)
			{
				MessageBox.Show(Context.Current.GetResString("SettingForm.TimeoutErrorMessage"));
				this.updCheckTimeout.Focus();
				return;
			}

			// Custom sound needs a non-blank path; other choices ignore txtSound.
			if (this.cmbSound.SelectedIndex == 2 && this.txtSound.Text.Trim() == "")
			{
				MessageBox.Show(Context.Current.GetResString("SettingForm.SelectCustomSound"));
				this.txtSound.Focus();
				return;
			}

			this.SaveData();
			// Setting DialogResult closes a modally shown form and reports OK to the caller.
			this.DialogResult = DialogResult.OK;
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		private void btnBrowerSound_Click(object sender, System.EventArgs e)
		{
			if (this.ofg.ShowDialog() == DialogResult.OK)
			{
				this.txtSound.Text = this.ofg.FileName;
			}
		}

		private void updCheckInterval_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			int s = e.KeyChar;

			// Only backspace (8) and the digits '0'–'9' (48–57) get through; every other key is
			// marked handled and discarded.
			if (s!=8 && (s<48 || s>57))
				e.Handled = true;
		}

		private void updCheckTimeout_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			int s = e.KeyChar;

			if (s!=8 && (s<48 || s>57))
				e.Handled = true;
		}

		private void updCheckInterval_Leave(object sender, System.EventArgs e)
		{
			// Converts the typed value to seconds and shows it again in normalized form, so 90
			// seconds becomes 1 minute and 120 minutes becomes 2 hours. A zero value restores the
			// stored setting.
			int sec = ShopLib.Util.Utils.ParseInt(this.updCheckInterval.Text, 0);
			double units = this.cmbCheckUnit.SelectedIndex;
			sec = (int)(sec * Math.Pow(60d, units));
			if (sec <= 0)
				sec = ShopReminder.Components.SysConfig.CheckIntervalSeconds;
			SetTimeControl(updCheckInterval, cmbCheckUnit, sec);
		}

		private void updCheckTimeout_Leave(object sender, System.EventArgs e)
		{
			// Same normalization as the interval field, with the stored task timeout as the
			// fallback.
			int sec = ShopLib.Util.Utils.ParseInt(this.updCheckTimeout.Text, 0);
			double units = this.cmbTimeoutUnit.SelectedIndex;
			sec = (int)(sec * Math.Pow(60d, units));
			if (sec <= 0)
				sec = ShopReminder.Components.SysConfig.CheckTaskTimeoutSeconds;
			SetTimeControl(updCheckTimeout, cmbTimeoutUnit, sec);
		}

		private void btnPlaySound_Click(object sender, System.EventArgs e)
		{
			// Both choices resolve a file through SysConfig.GetSoundFile; "no sound" (index 0)
			// plays nothing.
			if (this.cmbSound.SelectedIndex == 1)
			{
				SoundHelper.Play(ShopReminder.Components.SysConfig.GetSoundFile("default"));
			}
			else if (this.cmbSound.SelectedIndex == 2)
			{
				SoundHelper.Play(ShopReminder.Components.SysConfig.GetSoundFile(this.txtSound.Text));
			}
		}

		private void cmbSound_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			SetSoundControl();
		}
	}
}
