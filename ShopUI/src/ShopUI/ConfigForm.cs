/*
 * Shows a dialog that gathers the API address, login identity, user name, password, certificate
 * file and proxy settings, checks them with a CheckConfigOperation, and on success writes them
 * into the LoginConfigData given to the constructor. While TitleResKey is "ConfigForm.Text" the
 * dialog is in config mode, and the check runs inside a modal ProgressForm. In the other mode the
 * check runs on a worker thread, and a threading timer polls _taskComplete once a second. When the
 * worker finishes, the timer sends UM_CheckComplete through SendMessage, and WndProc handles it on
 * the form thread by calling OkTask. Pairs of picture boxes act as buttons, swapping visibility on
 * mouse enter and leave.
 */
namespace ShopUI
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Resources;
	using System.Threading;
	using System.Runtime.InteropServices;

	public class ConfigForm : System.Windows.Forms.Form
	{
		#region Win32 API函数

		//Mono下user32.dll的SendMessage不会投递消息，改为在窗体线程中同步调用WndProc
		public int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam)
		{
			// Invoke blocks the calling thread until WndProc has finished on the form thread, so
			// OkTask (including any MessageBox it shows) completes before the caller resumes; the
			// return value is always 0.
			this.Invoke(new MessageHandler(this.DeliverMessage), new object[] {Message.Create(hwnd, wMsg, wParam, lParam)});
			return 0;
		}

		private delegate void MessageHandler(Message m);

		private void DeliverMessage(Message m)
		{
			this.WndProc(ref m);
		}

		#endregion

		const int WM_USER = 1024;
		/// <summary>
		/// 1024 + 100 = 1124; only MonitorTask sends it, and only WndProc reacts to it.
		/// </summary>
		const int UM_CheckComplete = WM_USER + 100;

		#region 窗体控件定义


		private System.Windows.Forms.TextBox txtDomain;
		private System.Windows.Forms.TextBox txtAdminUser;
		private System.Windows.Forms.TextBox txtAdminPass;
		private System.Windows.Forms.RadioButton rbtNormalAdmin;
		private System.Windows.Forms.RadioButton rbtSystemAdmin;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.LinkLabel lbtImportToken;
		private System.Windows.Forms.Label lblTokenOK;
		private System.Windows.Forms.OpenFileDialog ofg;
		private System.Windows.Forms.CheckBox chkSaveAccount;
		private System.Windows.Forms.CheckBox chkAutoLogin;
		private System.Windows.Forms.Label lblApiUrl;
		private System.Windows.Forms.Label lblUserName;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.Label lblLoginAs;
		private System.Windows.Forms.Label lblServerToken;
		private System.Windows.Forms.LinkLabel btnProxyConfig;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.PictureBox picProxyDown;
		private System.Windows.Forms.PictureBox picProxyUp;
		private System.Windows.Forms.PictureBox picTokenOK;
		private System.Windows.Forms.PictureBox picOKDown;
		private System.Windows.Forms.PictureBox picOKUp;
		private System.Windows.Forms.PictureBox picCancelDown;
		private System.Windows.Forms.PictureBox picCancelUp;
		private System.Windows.Forms.TextBox txtProxyLoginPwd;
		private System.Windows.Forms.TextBox txtProxyLoginName;
		private System.Windows.Forms.TextBox txtProxyPort;
		private System.Windows.Forms.TextBox txtProxyAddr;
		private System.Windows.Forms.Label lblProxyLoginPwd;
		private System.Windows.Forms.Label lblProxyLoginName;
		private System.Windows.Forms.CheckBox chkProxyNeedLogin;
		private System.Windows.Forms.Label lblProxyPort;
		private System.Windows.Forms.Label lblProxyAddr;
		private System.Windows.Forms.CheckBox chkUseProxy;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.ComboBox cmbLng;
		/// <summary>
		/// Supplied by the caller and read in ConfigForm_Load. OK writes SaveAccount and AutoLogin
		/// into it before the check runs, and OkTask writes the remaining fields only when the
		/// check passes.
		/// </summary>
		private LoginConfigData _config;

		#endregion

		/// <summary>
		/// Refreshed by SetTokenControlStatus from whether the token file exists; OK refuses to
		/// continue while it is false.
		/// </summary>
		private bool tokenOk = false;
		/// <summary>
		/// True when the password box holds the already-hashed password loaded from the config; any
		/// edit clears it so that OK hashes the typed text instead.
		/// </summary>
		private bool passIsMd5 = false;
		private bool showProxyConfig=false;
		/// <summary>
		/// Starts true and becomes false once TitleResKey is set to any other key; setting the key
		/// back to "ConfigForm.Text" does not turn it on again.
		/// </summary>
		private bool _configMode=true;
		private string _titleResKey = "ConfigForm.Text";
		private System.Windows.Forms.Label lblLng;
		private System.Windows.Forms.Label lblLngPrefix;
		private System.Windows.Forms.PictureBox picOk2Up;
		private System.Windows.Forms.PictureBox picOk2Down;
		/// <summary>
		/// Polls _taskComplete every 1000 ms on a thread-pool thread while a login-mode check runs;
		/// StopMonitor disposes it and sets it to null.
		/// </summary>
		private System.Threading.Timer _monitor;
		private System.Threading.Thread _taskThread;
		private System.Windows.Forms.Label lblLoginInfo;
		/// <summary>
		/// Set by Task when ExecOperation returns; MonitorTask reads it from the timer thread, and
		/// StopTask uses it to decide whether to abort the worker.
		/// </summary>
		private bool _taskComplete = false;
		/// <summary>
		/// True from the start of a login-mode check until OkTask ends; the hover handlers check it
		/// so the OK image stays hidden while the login indicator shows.
		/// </summary>
		private bool _isLogin = false;
		private System.Windows.Forms.PictureBox picLogin;
		private ShopLib.Operation.CheckConfigOperation op;
		/// <summary>
		/// Snapshot taken in OK, so OkTask saves exactly what was checked even if the text boxes
		/// change while the check runs.
		/// </summary>
		private string serviceUrl;
		private int loginas = 0;
		private string loginname;
		private string pwdmd5;
		private ShopLib.Proxy.WebProxyConfig proxyConfig;

		#region 属性

		/// <summary>
		/// 获取配置数据
		/// </summary>
		public LoginConfigData Config
		{
			get { return _config; }
		}

		public string TitleResKey
		{
			get { return _titleResKey; }
			// The title is reloaded only when the key actually changes, but the mode flag and the
			// button visibility are reapplied on every set.
			set
			{
				if (_titleResKey != value)
				{
					_titleResKey = value;
					this.Text = ShopLib.Context.Current.GetResString(this._titleResKey);
				}

				if (_titleResKey != "ConfigForm.Text")
				{
					_configMode = false;
				}

				picOKDown.Visible=_configMode;
				picCancelDown.Visible=_configMode;
				picOk2Down.Visible=!_configMode;
			}
		}

		/// <summary>
		/// The combo and lblLng share the same bounds (see the constructor), so exactly one of them
		/// is visible: the editable combo, or a read-only label showing its text.
		/// </summary>
		public bool LanguageChangeEnabled
		{
			get
			{
				return this.cmbLng.Enabled;
			}
			set
			{
				this.cmbLng.Enabled = value;
				this.cmbLng.Visible = value;
				this.lblLng.Visible = !value;
			}
		}
		#endregion


		bool domainOk = true;
		
		public ConfigForm(LoginConfigData config)
		{
		
			this._config = config;
			
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();

			lblTokenOK.ForeColor = Color.FromArgb(255,102,0);
			lbtImportToken.ForeColor = Color.FromArgb(11,93,129);
			lbtImportToken.LinkColor = Color.FromArgb(11,93,129);


			// Lays lblLng over the combo so the label can take the combo's place when language
			// change is disabled.
			lblLng.Size = this.cmbLng.Size;
			lblLng.Left = this.cmbLng.Left;
			lblLng.Top = this.cmbLng.Top;
			this.LanguageChangeEnabled = false;

			// Assigning SelectedIndex moves it off its initial -1, so cmbLng_SelectedIndexChanged
			// fires and calls InitCulture and LoadRes; this gives every label its localized text
			// during construction. Index 1 maps to "zh-tw" and index 0 maps to "".
			if (ShopLib.Context.Current.Culture.Name.ToLower() == "zh-tw")
			{
				this.cmbLng.SelectedIndex = 1;
			}
			else
			{
				this.cmbLng.SelectedIndex = 0;
			}

			// Applies the config-mode button layout; a later TitleResKey set reapplies it for the
			// other mode.
			picOKDown.Visible=_configMode;
			picCancelDown.Visible=_configMode;
			picOk2Down.Visible=!_configMode;
		}

		/// <summary>
		/// 加载资源
		/// </summary>
		private void LoadRes()
		{
			// Called on every language change; the certificate texts use the current tokenOk,
			// which stays false until ConfigForm_Load calls SetTokenControlStatus.
			this.Text = ShopLib.Context.Current.GetResString(this._titleResKey);
			lblApiUrl.Text = ShopLib.Context.Current.GetResString("ConfigForm.lblApiUrl.Text");
			lblLoginAs.Text = ShopLib.Context.Current.GetResString("ConfigForm.lblLoginAs.Text");
			rbtSystemAdmin.Text = ShopLib.Context.Current.GetResString("ConfigForm.rbtSystemAdmin.Text");
			rbtNormalAdmin.Text = ShopLib.Context.Current.GetResString("ConfigForm.rbtNormalAdmin.Text");
			lblUserName.Text = ShopLib.Context.Current.GetResString("ConfigForm.lblUserName.Text");
			lblPassword.Text = ShopLib.Context.Current.GetResString("ConfigForm.lblPassword.Text");
			lblServerToken.Text = ShopLib.Context.Current.GetResString("ConfigForm.lblServerToken.Text");
			lblTokenOK.Text = tokenOk ? ShopLib.Context.Current.GetResString("ConfigForm.CertImported") : ShopLib.Context.Current.GetResString("ConfigForm.CertNotImported");
			lbtImportToken.Text = tokenOk ? ShopLib.Context.Current.GetResString("ConfigForm.lbtImportTokenAlt.Text") : ShopLib.Context.Current.GetResString("ConfigForm.lbtImportToken.Text");
			chkSaveAccount.Text = ShopLib.Context.Current.GetResString("ConfigForm.chkSaveAccount.Text");
			chkAutoLogin.Text = ShopLib.Context.Current.GetResString("ConfigForm.chkAutoLogin.Text");
			btnProxyConfig.Text = ShopLib.Context.Current.GetResString("ConfigForm.btnProxyConfig.Text");
			chkUseProxy.Text = ShopLib.Context.Current.GetResString("ConfigForm.chkUseProxy.Text");
			lblProxyAddr.Text = ShopLib.Context.Current.GetResString("ConfigForm.lblProxyAddr.Text");
			lblProxyPort.Text = ShopLib.Context.Current.GetResString("ConfigForm.lblProxyPort.Text");
			chkProxyNeedLogin.Text = ShopLib.Context.Current.GetResString("ConfigForm.chkProxyNeedLogin.Text");
			lblProxyLoginName.Text = ShopLib.Context.Current.GetResString("ConfigForm.lblProxyLoginName.Text");
			lblProxyLoginPwd.Text = ShopLib.Context.Current.GetResString("ConfigForm.lblProxyLoginPwd.Text");
			lblLngPrefix.Text = ShopLib.Context.Current.GetResString("Application.Language");
			lblLoginInfo.Text = ShopLib.Context.Current.GetResString("ConfigForm.lblLoginInfo.Text");
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// Designer support 
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ConfigForm));
			this.lblApiUrl = new System.Windows.Forms.Label();
			this.txtDomain = new System.Windows.Forms.TextBox();
			this.lblUserName = new System.Windows.Forms.Label();
			this.txtAdminUser = new System.Windows.Forms.TextBox();
			this.txtAdminPass = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.lblLoginAs = new System.Windows.Forms.Label();
			this.rbtNormalAdmin = new System.Windows.Forms.RadioButton();
			this.rbtSystemAdmin = new System.Windows.Forms.RadioButton();
			this.lblServerToken = new System.Windows.Forms.Label();
			this.lbtImportToken = new System.Windows.Forms.LinkLabel();
			this.lblTokenOK = new System.Windows.Forms.Label();
			this.ofg = new System.Windows.Forms.OpenFileDialog();
			this.chkSaveAccount = new System.Windows.Forms.CheckBox();
			this.chkAutoLogin = new System.Windows.Forms.CheckBox();
			this.btnProxyConfig = new System.Windows.Forms.LinkLabel();
			this.picTokenOK = new System.Windows.Forms.PictureBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.picProxyUp = new System.Windows.Forms.PictureBox();
			this.picProxyDown = new System.Windows.Forms.PictureBox();
			this.picOKDown = new System.Windows.Forms.PictureBox();
			this.picCancelDown = new System.Windows.Forms.PictureBox();
			this.picOKUp = new System.Windows.Forms.PictureBox();
			this.picCancelUp = new System.Windows.Forms.PictureBox();
			this.txtProxyLoginPwd = new System.Windows.Forms.TextBox();
			this.txtProxyLoginName = new System.Windows.Forms.TextBox();
			this.txtProxyPort = new System.Windows.Forms.TextBox();
			this.txtProxyAddr = new System.Windows.Forms.TextBox();
			this.lblProxyLoginPwd = new System.Windows.Forms.Label();
			this.lblProxyLoginName = new System.Windows.Forms.Label();
			this.chkProxyNeedLogin = new System.Windows.Forms.CheckBox();
			this.lblProxyPort = new System.Windows.Forms.Label();
			this.lblProxyAddr = new System.Windows.Forms.Label();
			this.chkUseProxy = new System.Windows.Forms.CheckBox();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.cmbLng = new System.Windows.Forms.ComboBox();
			this.lblLng = new System.Windows.Forms.Label();
			this.lblLngPrefix = new System.Windows.Forms.Label();
			this.picOk2Up = new System.Windows.Forms.PictureBox();
			this.picOk2Down = new System.Windows.Forms.PictureBox();
			this.picLogin = new System.Windows.Forms.PictureBox();
			this.lblLoginInfo = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblApiUrl
			// 
			this.lblApiUrl.BackColor = System.Drawing.Color.Transparent;
			this.lblApiUrl.Location = new System.Drawing.Point(16, 77);
			this.lblApiUrl.Name = "lblApiUrl";
			this.lblApiUrl.Size = new System.Drawing.Size(88, 23);
			this.lblApiUrl.TabIndex = 0;
			this.lblApiUrl.Text = "API服务地址：";
			this.lblApiUrl.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtDomain
			// 
			this.txtDomain.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtDomain.Location = new System.Drawing.Point(108, 79);
			this.txtDomain.Name = "txtDomain";
			this.txtDomain.Size = new System.Drawing.Size(219, 14);
			this.txtDomain.TabIndex = 1;
			this.txtDomain.Text = "";
			this.txtDomain.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtDomain_KeyDown);
			// 
			// lblUserName
			// 
			this.lblUserName.BackColor = System.Drawing.Color.Transparent;
			this.lblUserName.Location = new System.Drawing.Point(32, 138);
			this.lblUserName.Name = "lblUserName";
			this.lblUserName.Size = new System.Drawing.Size(72, 23);
			this.lblUserName.TabIndex = 2;
			this.lblUserName.Text = "用户名称：";
			this.lblUserName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtAdminUser
			// 
			this.txtAdminUser.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtAdminUser.Location = new System.Drawing.Point(108, 142);
			this.txtAdminUser.Name = "txtAdminUser";
			this.txtAdminUser.Size = new System.Drawing.Size(219, 14);
			this.txtAdminUser.TabIndex = 3;
			this.txtAdminUser.Text = "";
			this.txtAdminUser.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtAdminUser_KeyDown);
			// 
			// txtAdminPass
			// 
			this.txtAdminPass.AllowDrop = true;
			this.txtAdminPass.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtAdminPass.Location = new System.Drawing.Point(108, 173);
			this.txtAdminPass.Name = "txtAdminPass";
			this.txtAdminPass.PasswordChar = '*';
			this.txtAdminPass.Size = new System.Drawing.Size(219, 14);
			this.txtAdminPass.TabIndex = 4;
			this.txtAdminPass.Text = "";
			this.txtAdminPass.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtAdminPass_KeyDown);
			this.txtAdminPass.TextChanged += new System.EventHandler(this.txtAdminPass_TextChanged);
			// 
			// lblPassword
			// 
			this.lblPassword.BackColor = System.Drawing.Color.Transparent;
			this.lblPassword.Location = new System.Drawing.Point(32, 170);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(72, 23);
			this.lblPassword.TabIndex = 5;
			this.lblPassword.Text = "密码：";
			this.lblPassword.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblLoginAs
			// 
			this.lblLoginAs.BackColor = System.Drawing.Color.Transparent;
			this.lblLoginAs.Location = new System.Drawing.Point(32, 105);
			this.lblLoginAs.Name = "lblLoginAs";
			this.lblLoginAs.Size = new System.Drawing.Size(72, 23);
			this.lblLoginAs.TabIndex = 6;
			this.lblLoginAs.Text = "登录身份：";
			this.lblLoginAs.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// rbtNormalAdmin
			// 
			this.rbtNormalAdmin.BackColor = System.Drawing.Color.Transparent;
			this.rbtNormalAdmin.Location = new System.Drawing.Point(229, 104);
			this.rbtNormalAdmin.Name = "rbtNormalAdmin";
			this.rbtNormalAdmin.TabIndex = 10;
			this.rbtNormalAdmin.Text = "普通管理员";
			// 
			// rbtSystemAdmin
			// 
			this.rbtSystemAdmin.BackColor = System.Drawing.Color.Transparent;
			this.rbtSystemAdmin.Checked = true;
			this.rbtSystemAdmin.Location = new System.Drawing.Point(105, 104);
			this.rbtSystemAdmin.Name = "rbtSystemAdmin";
			this.rbtSystemAdmin.Size = new System.Drawing.Size(112, 24);
			this.rbtSystemAdmin.TabIndex = 9;
			this.rbtSystemAdmin.TabStop = true;
			this.rbtSystemAdmin.Text = "系统管理员";
			// 
			// lblServerToken
			// 
			this.lblServerToken.BackColor = System.Drawing.Color.Transparent;
			this.lblServerToken.Location = new System.Drawing.Point(24, 201);
			this.lblServerToken.Name = "lblServerToken";
			this.lblServerToken.Size = new System.Drawing.Size(80, 23);
			this.lblServerToken.TabIndex = 15;
			this.lblServerToken.Text = "服务器证书：";
			this.lblServerToken.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbtImportToken
			// 
			this.lbtImportToken.BackColor = System.Drawing.Color.Transparent;
			this.lbtImportToken.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lbtImportToken.Location = new System.Drawing.Point(264, 200);
			this.lbtImportToken.Name = "lbtImportToken";
			this.lbtImportToken.Size = new System.Drawing.Size(55, 24);
			this.lbtImportToken.TabIndex = 17;
			this.lbtImportToken.TabStop = true;
			this.lbtImportToken.Text = "导入证书";
			this.lbtImportToken.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lbtImportToken.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbtImportToken_LinkClicked);
			// 
			// lblTokenOK
			// 
			this.lblTokenOK.BackColor = System.Drawing.Color.Transparent;
			this.lblTokenOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lblTokenOK.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.lblTokenOK.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblTokenOK.Location = new System.Drawing.Point(137, 201);
			this.lblTokenOK.Name = "lblTokenOK";
			this.lblTokenOK.Size = new System.Drawing.Size(72, 23);
			this.lblTokenOK.TabIndex = 18;
			this.lblTokenOK.Text = "证书已导入";
			this.lblTokenOK.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// ofg
			// 
			this.ofg.Filter = "证书文件(*.cer)|*.cer";
			// 
			// chkSaveAccount
			// 
			this.chkSaveAccount.BackColor = System.Drawing.Color.Transparent;
			this.chkSaveAccount.Location = new System.Drawing.Point(24, 241);
			this.chkSaveAccount.Name = "chkSaveAccount";
			this.chkSaveAccount.Size = new System.Drawing.Size(112, 24);
			this.chkSaveAccount.TabIndex = 19;
			this.chkSaveAccount.Text = "记住信息";
			// 
			// chkAutoLogin
			// 
			this.chkAutoLogin.BackColor = System.Drawing.Color.Transparent;
			this.chkAutoLogin.Location = new System.Drawing.Point(112, 241);
			this.chkAutoLogin.Name = "chkAutoLogin";
			this.chkAutoLogin.Size = new System.Drawing.Size(88, 24);
			this.chkAutoLogin.TabIndex = 20;
			this.chkAutoLogin.Text = "自动登录";
			// 
			// btnProxyConfig
			// 
			this.btnProxyConfig.BackColor = System.Drawing.Color.Transparent;
			this.btnProxyConfig.LinkColor = System.Drawing.Color.Black;
			this.btnProxyConfig.Location = new System.Drawing.Point(24, 278);
			this.btnProxyConfig.Name = "btnProxyConfig";
			this.btnProxyConfig.Size = new System.Drawing.Size(56, 23);
			this.btnProxyConfig.TabIndex = 21;
			this.btnProxyConfig.TabStop = true;
			this.btnProxyConfig.Text = "代理设置";
			this.btnProxyConfig.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.btnProxyConfig.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.btnProxyConfig_LinkClicked);
			// 
			// picTokenOK
			// 
			this.picTokenOK.BackColor = System.Drawing.Color.Transparent;
			this.picTokenOK.Image = ((System.Drawing.Image)(resources.GetObject("picTokenOK.Image")));
			this.picTokenOK.Location = new System.Drawing.Point(116, 203);
			this.picTokenOK.Name = "picTokenOK";
			this.picTokenOK.Size = new System.Drawing.Size(15, 15);
			this.picTokenOK.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picTokenOK.TabIndex = 32;
			this.picTokenOK.TabStop = false;
			this.picTokenOK.Visible = false;
			// 
			// pictureBox2
			// 
			this.pictureBox2.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(242, 203);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(15, 15);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox2.TabIndex = 33;
			this.pictureBox2.TabStop = false;
			// 
			// picProxyUp
			// 
			this.picProxyUp.BackColor = System.Drawing.Color.Transparent;
			this.picProxyUp.Image = ((System.Drawing.Image)(resources.GetObject("picProxyUp.Image")));
			this.picProxyUp.Location = new System.Drawing.Point(82, 280);
			this.picProxyUp.Name = "picProxyUp";
			this.picProxyUp.Size = new System.Drawing.Size(16, 16);
			this.picProxyUp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picProxyUp.TabIndex = 34;
			this.picProxyUp.TabStop = false;
			this.picProxyUp.Click += new System.EventHandler(this.picProxyUp_Click);
			// 
			// picProxyDown
			// 
			this.picProxyDown.BackColor = System.Drawing.Color.Transparent;
			this.picProxyDown.Image = ((System.Drawing.Image)(resources.GetObject("picProxyDown.Image")));
			this.picProxyDown.Location = new System.Drawing.Point(83, 280);
			this.picProxyDown.Name = "picProxyDown";
			this.picProxyDown.Size = new System.Drawing.Size(16, 16);
			this.picProxyDown.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picProxyDown.TabIndex = 35;
			this.picProxyDown.TabStop = false;
			this.picProxyDown.Visible = false;
			this.picProxyDown.Click += new System.EventHandler(this.picProxyDown_Click);
			// 
			// picOKDown
			// 
			this.picOKDown.BackColor = System.Drawing.Color.Transparent;
			this.picOKDown.Image = ((System.Drawing.Image)(resources.GetObject("picOKDown.Image")));
			this.picOKDown.Location = new System.Drawing.Point(211, 243);
			this.picOKDown.Name = "picOKDown";
			this.picOKDown.Size = new System.Drawing.Size(57, 18);
			this.picOKDown.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picOKDown.TabIndex = 36;
			this.picOKDown.TabStop = false;
			this.picOKDown.MouseEnter += new System.EventHandler(this.picOKDown_MouseEnter);
			// 
			// picCancelDown
			// 
			this.picCancelDown.BackColor = System.Drawing.Color.Transparent;
			this.picCancelDown.Image = ((System.Drawing.Image)(resources.GetObject("picCancelDown.Image")));
			this.picCancelDown.Location = new System.Drawing.Point(277, 243);
			this.picCancelDown.Name = "picCancelDown";
			this.picCancelDown.Size = new System.Drawing.Size(57, 18);
			this.picCancelDown.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picCancelDown.TabIndex = 37;
			this.picCancelDown.TabStop = false;
			this.picCancelDown.MouseEnter += new System.EventHandler(this.picCancelDown_MouseEnter);
			// 
			// picOKUp
			// 
			this.picOKUp.BackColor = System.Drawing.Color.Transparent;
			this.picOKUp.Image = ((System.Drawing.Image)(resources.GetObject("picOKUp.Image")));
			this.picOKUp.Location = new System.Drawing.Point(211, 243);
			this.picOKUp.Name = "picOKUp";
			this.picOKUp.Size = new System.Drawing.Size(57, 18);
			this.picOKUp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picOKUp.TabIndex = 38;
			this.picOKUp.TabStop = false;
			this.picOKUp.Visible = false;
			this.picOKUp.Click += new System.EventHandler(this.picOKUp_Click);
			this.picOKUp.MouseLeave += new System.EventHandler(this.picOKUp_MouseLeave);
			// 
			// picCancelUp
			// 
			this.picCancelUp.BackColor = System.Drawing.Color.Transparent;
			this.picCancelUp.Image = ((System.Drawing.Image)(resources.GetObject("picCancelUp.Image")));
			this.picCancelUp.Location = new System.Drawing.Point(277, 243);
			this.picCancelUp.Name = "picCancelUp";
			this.picCancelUp.Size = new System.Drawing.Size(57, 18);
			this.picCancelUp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picCancelUp.TabIndex = 39;
			this.picCancelUp.TabStop = false;
			this.picCancelUp.Visible = false;
			this.picCancelUp.Click += new System.EventHandler(this.picCancelUp_Click);
			this.picCancelUp.MouseLeave += new System.EventHandler(this.picCancelUp_MouseLeave);
			// 
			// txtProxyLoginPwd
			// 
			this.txtProxyLoginPwd.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtProxyLoginPwd.Enabled = false;
			this.txtProxyLoginPwd.Location = new System.Drawing.Point(252, 425);
			this.txtProxyLoginPwd.Name = "txtProxyLoginPwd";
			this.txtProxyLoginPwd.Size = new System.Drawing.Size(82, 14);
			this.txtProxyLoginPwd.TabIndex = 51;
			this.txtProxyLoginPwd.Text = "";
			// 
			// txtProxyLoginName
			// 
			this.txtProxyLoginName.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtProxyLoginName.Enabled = false;
			this.txtProxyLoginName.Location = new System.Drawing.Point(85, 425);
			this.txtProxyLoginName.Name = "txtProxyLoginName";
			this.txtProxyLoginName.Size = new System.Drawing.Size(116, 14);
			this.txtProxyLoginName.TabIndex = 49;
			this.txtProxyLoginName.Text = "";
			// 
			// txtProxyPort
			// 
			this.txtProxyPort.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtProxyPort.Enabled = false;
			this.txtProxyPort.Location = new System.Drawing.Point(292, 361);
			this.txtProxyPort.Name = "txtProxyPort";
			this.txtProxyPort.Size = new System.Drawing.Size(42, 14);
			this.txtProxyPort.TabIndex = 46;
			this.txtProxyPort.Text = "";
			// 
			// txtProxyAddr
			// 
			this.txtProxyAddr.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtProxyAddr.Enabled = false;
			this.txtProxyAddr.Location = new System.Drawing.Point(85, 361);
			this.txtProxyAddr.Name = "txtProxyAddr";
			this.txtProxyAddr.Size = new System.Drawing.Size(157, 14);
			this.txtProxyAddr.TabIndex = 44;
			this.txtProxyAddr.Text = "";
			// 
			// lblProxyLoginPwd
			// 
			this.lblProxyLoginPwd.BackColor = System.Drawing.Color.Transparent;
			this.lblProxyLoginPwd.Enabled = false;
			this.lblProxyLoginPwd.Location = new System.Drawing.Point(203, 425);
			this.lblProxyLoginPwd.Name = "lblProxyLoginPwd";
			this.lblProxyLoginPwd.Size = new System.Drawing.Size(48, 16);
			this.lblProxyLoginPwd.TabIndex = 50;
			this.lblProxyLoginPwd.Text = "密码：";
			this.lblProxyLoginPwd.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblProxyLoginName
			// 
			this.lblProxyLoginName.BackColor = System.Drawing.Color.Transparent;
			this.lblProxyLoginName.Enabled = false;
			this.lblProxyLoginName.Location = new System.Drawing.Point(12, 425);
			this.lblProxyLoginName.Name = "lblProxyLoginName";
			this.lblProxyLoginName.Size = new System.Drawing.Size(70, 16);
			this.lblProxyLoginName.TabIndex = 48;
			this.lblProxyLoginName.Text = "用户名称：";
			this.lblProxyLoginName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// chkProxyNeedLogin
			// 
			this.chkProxyNeedLogin.BackColor = System.Drawing.Color.Transparent;
			this.chkProxyNeedLogin.Enabled = false;
			this.chkProxyNeedLogin.Location = new System.Drawing.Point(24, 385);
			this.chkProxyNeedLogin.Name = "chkProxyNeedLogin";
			this.chkProxyNeedLogin.Size = new System.Drawing.Size(160, 24);
			this.chkProxyNeedLogin.TabIndex = 47;
			this.chkProxyNeedLogin.Text = "代理需要验证";
			this.chkProxyNeedLogin.CheckedChanged += new System.EventHandler(this.chkProxyNeedLogin_CheckedChanged);
			// 
			// lblProxyPort
			// 
			this.lblProxyPort.BackColor = System.Drawing.Color.Transparent;
			this.lblProxyPort.Enabled = false;
			this.lblProxyPort.Location = new System.Drawing.Point(243, 361);
			this.lblProxyPort.Name = "lblProxyPort";
			this.lblProxyPort.Size = new System.Drawing.Size(48, 16);
			this.lblProxyPort.TabIndex = 45;
			this.lblProxyPort.Text = "端口：";
			this.lblProxyPort.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblProxyAddr
			// 
			this.lblProxyAddr.BackColor = System.Drawing.Color.Transparent;
			this.lblProxyAddr.Enabled = false;
			this.lblProxyAddr.Location = new System.Drawing.Point(14, 361);
			this.lblProxyAddr.Name = "lblProxyAddr";
			this.lblProxyAddr.Size = new System.Drawing.Size(68, 16);
			this.lblProxyAddr.TabIndex = 43;
			this.lblProxyAddr.Text = "代理地址：";
			this.lblProxyAddr.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// chkUseProxy
			// 
			this.chkUseProxy.BackColor = System.Drawing.Color.Transparent;
			this.chkUseProxy.Location = new System.Drawing.Point(24, 321);
			this.chkUseProxy.Name = "chkUseProxy";
			this.chkUseProxy.TabIndex = 42;
			this.chkUseProxy.Text = "使用代理";
			this.chkUseProxy.CheckedChanged += new System.EventHandler(this.chkUseProxy_CheckedChanged);
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Interval = 200;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// cmbLng
			// 
			this.cmbLng.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbLng.Items.AddRange(new object[] {
														"中文简体",
														"中文繁體"});
			this.cmbLng.Location = new System.Drawing.Point(257, 277);
			this.cmbLng.Name = "cmbLng";
			this.cmbLng.Size = new System.Drawing.Size(76, 20);
			this.cmbLng.TabIndex = 52;
			this.cmbLng.SelectedIndexChanged += new System.EventHandler(this.cmbLng_SelectedIndexChanged);
			// 
			// lblLng
			// 
			this.lblLng.BackColor = System.Drawing.Color.Transparent;
			this.lblLng.Location = new System.Drawing.Point(131, 275);
			this.lblLng.Name = "lblLng";
			this.lblLng.Size = new System.Drawing.Size(88, 21);
			this.lblLng.TabIndex = 53;
			this.lblLng.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// lblLngPrefix
			// 
			this.lblLngPrefix.BackColor = System.Drawing.Color.Transparent;
			this.lblLngPrefix.Location = new System.Drawing.Point(209, 282);
			this.lblLngPrefix.Name = "lblLngPrefix";
			this.lblLngPrefix.Size = new System.Drawing.Size(47, 14);
			this.lblLngPrefix.TabIndex = 54;
			this.lblLngPrefix.Text = "语言：";
			this.lblLngPrefix.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// picOk2Up
			// 
			this.picOk2Up.BackColor = System.Drawing.Color.Transparent;
			this.picOk2Up.Image = ((System.Drawing.Image)(resources.GetObject("picOk2Up.Image")));
			this.picOk2Up.Location = new System.Drawing.Point(277, 243);
			this.picOk2Up.Name = "picOk2Up";
			this.picOk2Up.Size = new System.Drawing.Size(57, 18);
			this.picOk2Up.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picOk2Up.TabIndex = 55;
			this.picOk2Up.TabStop = false;
			this.picOk2Up.Visible = false;
			this.picOk2Up.Click += new System.EventHandler(this.picOk2Up_Click);
			this.picOk2Up.MouseLeave += new System.EventHandler(this.picOk2Up_MouseLeave);
			// 
			// picOk2Down
			// 
			this.picOk2Down.BackColor = System.Drawing.Color.Transparent;
			this.picOk2Down.Image = ((System.Drawing.Image)(resources.GetObject("picOk2Down.Image")));
			this.picOk2Down.Location = new System.Drawing.Point(277, 243);
			this.picOk2Down.Name = "picOk2Down";
			this.picOk2Down.Size = new System.Drawing.Size(57, 18);
			this.picOk2Down.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picOk2Down.TabIndex = 56;
			this.picOk2Down.TabStop = false;
			this.picOk2Down.MouseEnter += new System.EventHandler(this.picOk2Down_MouseEnter);
			// 
			// picLogin
			// 
			this.picLogin.BackColor = System.Drawing.Color.Transparent;
			this.picLogin.Image = ((System.Drawing.Image)(resources.GetObject("picLogin.Image")));
			this.picLogin.Location = new System.Drawing.Point(290, 240);
			this.picLogin.Name = "picLogin";
			this.picLogin.Size = new System.Drawing.Size(32, 32);
			this.picLogin.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picLogin.TabIndex = 57;
			this.picLogin.TabStop = false;
			this.picLogin.Visible = false;
			// 
			// lblLoginInfo
			// 
			this.lblLoginInfo.BackColor = System.Drawing.Color.Transparent;
			this.lblLoginInfo.Location = new System.Drawing.Point(201, 246);
			this.lblLoginInfo.Name = "lblLoginInfo";
			this.lblLoginInfo.Size = new System.Drawing.Size(72, 16);
			this.lblLoginInfo.TabIndex = 58;
			this.lblLoginInfo.Text = "正在登录...";
			this.lblLoginInfo.Visible = false;
			// 
			// ConfigForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = new System.Drawing.Size(354, 466);
			this.Controls.Add(this.lblLoginInfo);
			this.Controls.Add(this.picLogin);
			this.Controls.Add(this.lblLngPrefix);
			this.Controls.Add(this.lblLng);
			this.Controls.Add(this.cmbLng);
			this.Controls.Add(this.txtProxyLoginPwd);
			this.Controls.Add(this.txtProxyLoginName);
			this.Controls.Add(this.txtProxyPort);
			this.Controls.Add(this.txtProxyAddr);
			this.Controls.Add(this.lblProxyLoginPwd);
			this.Controls.Add(this.lblProxyLoginName);
			this.Controls.Add(this.chkProxyNeedLogin);
			this.Controls.Add(this.lblProxyPort);
			this.Controls.Add(this.lblProxyAddr);
			this.Controls.Add(this.chkUseProxy);
			this.Controls.Add(this.picOKUp);
			this.Controls.Add(this.picOKDown);
			this.Controls.Add(this.picProxyDown);
			this.Controls.Add(this.picProxyUp);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.picTokenOK);
			this.Controls.Add(this.txtAdminPass);
			this.Controls.Add(this.txtAdminUser);
			this.Controls.Add(this.txtDomain);
			this.Controls.Add(this.btnProxyConfig);
			this.Controls.Add(this.chkAutoLogin);
			this.Controls.Add(this.chkSaveAccount);
			this.Controls.Add(this.lbtImportToken);
			this.Controls.Add(this.lblServerToken);
			this.Controls.Add(this.rbtNormalAdmin);
			this.Controls.Add(this.rbtSystemAdmin);
			this.Controls.Add(this.lblLoginAs);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.lblUserName);
			this.Controls.Add(this.lblApiUrl);
			this.Controls.Add(this.lblTokenOK);
			this.Controls.Add(this.picOk2Down);
			this.Controls.Add(this.picOk2Up);
			this.Controls.Add(this.picCancelUp);
			this.Controls.Add(this.picCancelDown);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConfigForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "系统配置";
			this.Load += new System.EventHandler(this.ConfigForm_Load);
			this.Closed += new System.EventHandler(this.ConfigForm_Closed);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConfigForm_MouseMove);
			this.ResumeLayout(false);

		}
		#endregion

		#region 消息函数


		protected override void WndProc(ref Message m)
		{
			// The base handler runs first, and only the private completion message leads on to
			// OkTask.
			base.WndProc (ref m);

			if (m.Msg == UM_CheckComplete)
			{
				this.OkTask();
			}
		}

	
		/// <summary>
		/// Checks run in this order: certificate, address, user name, password. The first failure
		/// shows a localized message, focuses the field concerned (except for the certificate) and
		/// returns without building an operation.
		/// </summary>
		private void OK()
		{

			//必填项数据验证
			this.SetTokenControlStatus();

			if (!this.tokenOk)
			{
				MessageBox.Show(ShopLib.Context.Current.GetResString("ConfigForm.CertValidateMessage"));
				return;
			}

			if (this.txtDomain.Text.Trim() == "" || this.txtDomain.Text.Trim().ToLower() == "http://")
			{
				MessageBox.Show(ShopLib.Context.Current.GetResString("ConfigForm.APIValidateMessage"));
				this.txtDomain.Focus();
				return;
			}

			if (this.txtAdminUser.Text.Trim() == "")
			{
				MessageBox.Show(ShopLib.Context.Current.GetResString("ConfigForm.UsernameValidateMessage"));
				this.txtAdminUser.Focus();
				return;
			}

			if (this.txtAdminPass.Text.Trim() == "")
			{
				MessageBox.Show(ShopLib.Context.Current.GetResString("ConfigForm.PasswordValidateMessage"));
				this.txtAdminPass.Focus();
				return;
			}

			// These two flags reach the config as soon as validation passes, even if the server
			// check later fails.
			this.Config.SaveAccount = this.chkSaveAccount.Checked;
			this.Config.AutoLogin = this.chkAutoLogin.Checked;

			this.serviceUrl = txtDomain.Text;
			// 1 means normal admin and 0 means system admin, the same mapping that ConfigForm_Load
			// uses to set the radio buttons.
			this.loginas = this.rbtNormalAdmin.Checked ? 1 : 0;
			this.loginname = this.txtAdminUser.Text;
			// Example: a saved hash loaded into the box leaves passIsMd5 true, so the text is sent
			// unchanged; typing one character clears the flag, and the new text is run through
			// MD5.
			this.pwdmd5 = this.passIsMd5 ? this.txtAdminPass.Text : ShopLib.Util.Utils.MD5(this.txtAdminPass.Text);

			// The token file's existence was just checked by SetTokenControlStatus above.
			ZenvaDor.Protocol.ServiceToken token = new ShopLib.Proxy.TokenService().GetServiceTokenFromFile(this.Config.TokenFile);

			this.proxyConfig = new ShopLib.Proxy.WebProxyConfig();

			this.proxyConfig.UseProxy = this.chkUseProxy.Checked;
			this.proxyConfig.ProxyAddr = this.txtProxyAddr.Text;
			this.proxyConfig.ProxyPort = ShopLib.Util.Utils.ParseInt(this.txtProxyPort.Text, 80);
			this.proxyConfig.ProxyNeedLogin = this.chkProxyNeedLogin.Checked;
			this.proxyConfig.ProxyLoginName = this.txtProxyLoginName.Text;
			this.proxyConfig.ProxyLoginPassword = this.txtProxyLoginPwd.Text;
		
			this.op = new ShopLib.Operation.CheckConfigOperation(serviceUrl, proxyConfig, token, loginas, loginname, pwdmd5);

			// In config mode OkTask runs only if the ProgressForm returns OK; any other result
			// leaves the dialog open and the config untouched.
			if (this._configMode)
			{
				ProgressForm prog = new ProgressForm(ShopLib.Context.Current.GetResString("ConfigForm.ValidatingConfig"), op, 60);

				if (DialogResult.OK == prog.ShowDialog())
				{
					this.OkTask();
				}
				prog.Dispose();
			}
			else
			{
				// In login mode both OK images are hidden and the login indicator shown; _isLogin
				// keeps the hover handlers from bringing the button back.
				this._isLogin = true;
				this._taskComplete = false;

				this.picOk2Down.Visible = false;
				this.picOk2Up.Visible = false;
				this.lblLoginInfo.Visible = true;
				this.picLogin.Visible = true;

				// Clears any earlier timer and unfinished worker before starting a new pair, so
				// only one check reports back at a time.
				this.StopMonitor();
				this.StopTask();
				// Due time 0 and period 1000 ms: the first poll fires immediately, then once a
				// second.
				this._monitor = new System.Threading.Timer(new System.Threading.TimerCallback(this.MonitorTask), null, 0, 1000);
				this._taskThread = new Thread(new ThreadStart(this.Task));
				this._taskThread.Start();
			}

		}

		/// <summary>
		/// Runs on a timer thread. The timer is disposed before the message is sent, so a finished
		/// check produces a single UM_CheckComplete; SendMessage then waits until OkTask has run on
		/// the form thread.
		/// </summary>
		private void MonitorTask(object state)
		{
			if (this._taskComplete)
			{
				this.StopMonitor();
				SendMessage(this.Handle, UM_CheckComplete, IntPtr.Zero, IntPtr.Zero);
			}
		}

		/// <summary>
		/// Runs on _taskThread; the flag flips to true only after ExecOperation returns.
		/// </summary>
		private void Task()
		{
			this._taskComplete = false;
			this.op.ExecOperation();
			this._taskComplete = true;
		}

		private void StopMonitor()
		{
			if (this._monitor != null)
			{
				this._monitor.Dispose();
				this._monitor = null;
			}
		}

		/// <summary>
		/// Acts only when the task has not finished: it aborts a live worker and drops the
		/// reference. A finished worker's reference is left in place.
		/// </summary>
		private void StopTask()
		{
			if (!this._taskComplete)
			{
				if (this._taskThread != null && this._taskThread.IsAlive)
				{
					this._taskThread.Abort();
				}

				this._taskThread = null;
			}
		}

		/// <summary>
		/// Always runs on the form thread, either directly after the ProgressForm or through
		/// WndProc. Setting DialogResult to OK closes the modal dialog; on failure the error is
		/// shown and the login-mode button is restored.
		/// </summary>
		private void OkTask()
		{
			if (this.op.CheckOK)
			{
				//登录验证通过，保存配置
				this.Config.ServiceUrl = this.serviceUrl;
				this.Config.LoginUser = this.loginname;
				this.Config.LoginPass = this.pwdmd5;
				this.Config.LoginAs = this.loginas;
				this.Config.ShopID = this.op.ShopID;
				this.Config.ProxyConfig = this.proxyConfig;

				this.DialogResult = DialogResult.OK;
			}
			else
			{
				MessageBox.Show(this.op.ErrorMessage);
				this.picOk2Down.Visible = true;
				this.lblLoginInfo.Visible = false;
				this.picLogin.Visible = false;
			}

			// Re-enables the hover handlers for the next attempt.
			this._isLogin = false;
		}

		private void Cancel()
		{
			this.DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// The Enter key moves through the fields in order (address, then user name, then
		/// password), and Enter in the password box runs OK.
		/// </summary>
		private void txtAdminUser_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				this.txtAdminPass.Select();
			}
		}

		private void txtAdminPass_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				this.OK();
			}
		}

		private void txtAdminPass_TextChanged(object sender, System.EventArgs e)
		{
			// Also fires when ConfigForm_Load assigns the saved password, which is why Load sets
			// the flag again afterwards.
			this.passIsMd5 = false;
		}

		private void txtDomain_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				this.txtAdminUser.Select();
			}
		}


		private void ConfigForm_Load(object sender, System.EventArgs e)
		{
			// Height 313 cuts the form off above the proxy controls, which start at y 321;
			// SwitchProxyConfigForm toggles between this size and the full 466.
			this.ClientSize = new System.Drawing.Size(355, 313);

			this.txtDomain.Text = this._config.ServiceUrl;

			if (this.txtDomain.Text == "" || this.txtDomain.Text == "http://")
			{
				domainOk = false;
				this.txtDomain.Text = this._config.TipServiceUrl != "" ? this._config.TipServiceUrl : "http://";
			}
			
			if (this.txtDomain.Text.Length > 7)
			{
				this.txtDomain.SelectionStart=7;
			}

			this.txtAdminUser.Text = this._config.LoginUser;
			this.txtAdminPass.Text = this._config.LoginPass;
			this.rbtSystemAdmin.Checked = this._config.LoginAs == 0;
			this.rbtNormalAdmin.Checked = this._config.LoginAs == 1;

			// Must come after the password assignment above, because that assignment raises
			// TextChanged, which clears the flag.
			if (this.txtAdminPass.Text != "") this.passIsMd5 = true;

			this.chkSaveAccount.Checked = this._config.SaveAccount;
			this.chkAutoLogin.Checked = this._config.AutoLogin;

			// These assignments raise CheckedChanged only when the value actually changes, which
			// is how the enabled state of the proxy fields follows the loaded settings.
			this.chkUseProxy.Checked = this.Config.ProxyConfig.UseProxy;
			this.txtProxyAddr.Text = this.Config.ProxyConfig.ProxyAddr;
			txtProxyPort.Text = this.Config.ProxyConfig.ProxyPort.ToString();
			this.chkProxyNeedLogin.Checked = this.Config.ProxyConfig.ProxyNeedLogin;
			this.txtProxyLoginName.Text = this.Config.ProxyConfig.ProxyLoginName;
			txtProxyLoginPwd.Text = this.Config.ProxyConfig.ProxyLoginPassword;

			this.SetTokenControlStatus();
		}

		private void SetTokenControlStatus()
		{
			// Only the existence of the file is checked, not its contents.
			this.tokenOk = System.IO.File.Exists(this._config.TokenFile);
			lblTokenOK.Text = tokenOk ? ShopLib.Context.Current.GetResString("ConfigForm.CertImported") : ShopLib.Context.Current.GetResString("ConfigForm.CertNotImported");
			picTokenOK.Visible = tokenOk;
			lbtImportToken.Text = tokenOk ? ShopLib.Context.Current.GetResString("ConfigForm.lbtImportTokenAlt.Text") : ShopLib.Context.Current.GetResString("ConfigForm.lbtImportToken.Text");
		}

		private void lbtImportToken_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			if (this.ofg.ShowDialog() == DialogResult.OK)
			{
				// The selected file overwrites any existing token file, and the status labels are
				// then refreshed.
				System.IO.File.Copy(this.ofg.FileName, this._config.TokenFile, true);
				this.SetTokenControlStatus();
			}
		}

		private void SwitchProxyConfigForm()
		{
			// Toggles between the collapsed 313 height and the full 466 height and swaps the arrow
			// images; the link and both arrow images all call this.
			this.showProxyConfig = !this.showProxyConfig;
			this.ClientSize = this.showProxyConfig ? new System.Drawing.Size(355, 466) : new System.Drawing.Size(355, 313);
			this.picProxyUp.Visible= !this.showProxyConfig;
			this.picProxyDown.Visible = this.showProxyConfig;
		}

		private void btnProxyConfig_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			this.SwitchProxyConfigForm();
		}

		private void chkUseProxy_CheckedChanged(object sender, System.EventArgs e)
		{
			// Turning the proxy on re-enables the login fields only when chkProxyNeedLogin is
			// already checked; turning it off disables every proxy field.
			if (this.chkUseProxy.Checked)
			{
				this.lblProxyAddr.Enabled = true;
				this.txtProxyAddr.Enabled = true;
				
				this.lblProxyPort.Enabled = true;
				this.txtProxyPort.Enabled = true;

				this.chkProxyNeedLogin.Enabled = true;
				if (this.chkProxyNeedLogin.Checked)
				{
					this.lblProxyLoginName.Enabled = true;
					this.txtProxyLoginName.Enabled = true;
						
					this.lblProxyLoginPwd.Enabled = true;
					this.txtProxyLoginPwd.Enabled = true;
				}
			}
			else
			{
				this.lblProxyAddr.Enabled = false;
				this.txtProxyAddr.Enabled = false;

				this.lblProxyPort.Enabled = false;
				this.txtProxyPort.Enabled = false;

				this.chkProxyNeedLogin.Enabled = false;
				this.lblProxyLoginName.Enabled = false;
				this.txtProxyLoginName.Enabled = false;
					
				this.lblProxyLoginPwd.Enabled = false;
				this.txtProxyLoginPwd.Enabled = false;
			}
		}

		private void chkProxyNeedLogin_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.chkProxyNeedLogin.Checked)
			{
				this.lblProxyLoginName.Enabled = true;
				this.txtProxyLoginName.Enabled = true;
					
				this.lblProxyLoginPwd.Enabled = true;
				this.txtProxyLoginPwd.Enabled = true;
			}
			else
			{
				this.lblProxyLoginName.Enabled = false;
				this.txtProxyLoginName.Enabled = false;
					
				this.lblProxyLoginPwd.Enabled = false;
				this.txtProxyLoginPwd.Enabled = false;
			}
		}

		private void picProxyDown_Click(object sender, System.EventArgs e)
		{
			this.SwitchProxyConfigForm();
		}

		private void picProxyUp_Click(object sender, System.EventArgs e)
		{
			this.SwitchProxyConfigForm();		
		}

		/// <summary>
		/// Each rest image (Down) sits at the same point as its hover image (Up); only the Up
		/// images carry Click handlers, so a click lands only after the mouse has entered.
		/// </summary>
		private void picOKDown_MouseEnter(object sender, System.EventArgs e)
		{
			this.picOKDown.Visible = false;
			this.picOKUp.Visible=true;
		}

		private void picCancelDown_MouseEnter(object sender, System.EventArgs e)
		{
			this.picCancelDown.Visible = false;
			this.picCancelUp.Visible = true;
		}

		private void picOKUp_MouseLeave(object sender, System.EventArgs e)
		{
			this.picOKDown.Visible = true;
			this.picOKUp.Visible =false;
		}

		private void picCancelUp_MouseLeave(object sender, System.EventArgs e)
		{
			this.picCancelDown.Visible = true;
			this.picCancelUp.Visible = false;
		}

		private void picOk2Down_MouseEnter(object sender, System.EventArgs e)
		{
			// Skipped while a login is running so the hidden OK button does not reappear under the
			// mouse.
			if (!this._isLogin)
			{
				this.picOk2Down.Visible = false;
				this.picOk2Up.Visible=true;
			}
		}

		private void picOk2Up_MouseLeave(object sender, System.EventArgs e)
		{
			if (!this._isLogin)
			{
				this.picOk2Down.Visible = true;
				this.picOk2Up.Visible = false;
			}
		}

		private void picOk2Up_Click(object sender, System.EventArgs e)
		{
			this.OK();
		}

		private void picOKUp_Click(object sender, System.EventArgs e)
		{
			this.OK();
		}

		private void picCancelUp_Click(object sender, System.EventArgs e)
		{
			this.Cancel();
		}

		private void ConfigForm_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A mouse move over the form's own surface puts every button image back to its rest
			// state for the current mode.
			if (!this._isLogin)
			{
				if (this._configMode)
				{
					this.picOKDown.Visible=true;
					this.picOKUp.Visible=false;
					this.picCancelDown.Visible=true;
					this.picCancelUp.Visible=false;
				}
				else
				{
					this.picOk2Down.Visible=true;
					this.picOk2Up.Visible=false;
				}

			}
		}
		#endregion

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// Fires once, 200 ms after start, because the timer disables itself on the first tick.
			timer1.Enabled=false;

			// When a saved address was loaded, focus goes to the first empty login field: the user
			// name first, then the password.
			if (domainOk)
			{
				if (this.txtAdminUser.Text == "")
				{
					this.txtAdminUser.Focus();
					return;
				}
				else if (txtAdminPass.Text == "")
				{
					this.txtAdminPass.Focus();
				}
			}
		}

		private void cmbLng_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.lblLng.Text = this.cmbLng.Text;
			// Index 0 passes "" and index 1 passes "zh-tw"; the resulting culture is also applied
			// to the form thread before LoadRes reloads every text.
			ShopLib.Context.Current.InitCulture(this.cmbLng.SelectedIndex == 0 ? "" : "zh-tw");
			System.Threading.Thread.CurrentThread.CurrentCulture = ShopLib.Context.Current.Culture;
			System.Threading.Thread.CurrentThread.CurrentUICulture = ShopLib.Context.Current.Culture;
			this.LoadRes();
		}

		private void ConfigForm_Closed(object sender, System.EventArgs e)
		{
			// Closing the form stops the polling timer and aborts any worker that has not
			// finished.
			this.StopMonitor();
			this.StopTask();
		}
	}
}
