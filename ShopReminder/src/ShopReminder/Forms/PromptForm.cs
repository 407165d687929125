/*
 * A startup prompt window that, one second after it loads, creates the main and message forms,
 * starts a ReminderMonitor and hides itself, leaving a tray icon with a context menu. Each monitor
 * event handler first saves its data to files under SysConfig.OrderDataPath, then stores what it
 * needs in fields. It then calls SendMessage with a private message id, which runs WndProc on the
 * form thread. WndProc reads those fields to show popups and play sounds, so a handler must set
 * its fields before calling SendMessage. Opening an order, message or link from the tray or a
 * popup goes through the same shared state.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using ShopReminder.Components;
using ShopReminder.Controls;
using ZenvaDor.Schema;
using ShopUI;
using System.Timers;
using System.Web;
using ShopLib;
using ShopLib.Util;
using ShopLib.Operation;

namespace ShopReminder
{
	/// <summary>
	/// PromptForm 的摘要说明。
	/// </summary>
	public class PromptForm : System.Windows.Forms.Form
	{
		private const int WM_USER = 0x400;
		/// <summary>
		/// Private message ids offset from WM_USER (0x400 = 1024), so these five are 1124 to 1128;
		/// WndProc dispatches on them.
		/// </summary>
		private const int UM_NewOrderReceived = WM_USER + 100;
		private const int UM_NewOrderMessageReceived = WM_USER + 101;
		private const int UM_NewShopBbsReceived = WM_USER + 102;
		private const int UM_NewGoodsCommentReceived = WM_USER + 103;
		private const int UM_NewOrderStatReceived = WM_USER + 104;
	
		//Mono下user32.dll的SendMessage不会投递消息，改为在窗体线程中同步调用WndProc
		public int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam)
		{
			// Invoke blocks the caller until DeliverMessage has run on the form's thread, so the
			// fields a monitor handler set just before this call are still current when WndProc
			// reads them; the return value is always 0.
			this.Invoke(new MessageHandler(this.DeliverMessage), new object[] {Message.Create(hwnd, wMsg, wParam, lParam)});
			return 0;
		}

		/// <summary>
		/// Delegate shape needed by Control.Invoke to call DeliverMessage with the built Message.
		/// </summary>
		private delegate void MessageHandler(Message m);

		private void DeliverMessage(Message m)
		{
			// Routes through the overridden WndProc, so custom ids are handled in the same place
			// as real window messages, after base.WndProc.
			this.WndProc(ref m);
		}
	
		#region 字段
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Timers.Timer timer1;
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.ContextMenu ctmNotify;
		private System.Windows.Forms.MenuItem cmiNotify;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem cmiOpen;
		private System.Windows.Forms.MenuItem cmiExit;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MenuItem cmiMonitorStatus;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem cmiAbout;
		private System.Windows.Forms.MenuItem cmiNotifySetting;
		private System.Windows.Forms.MenuItem cmiModifyConfig;

		/// <summary>
		/// Shared notifier reused for the startup, new-order and order-count popups; per-message
		/// popups in WndProc use their own new instances instead.
		/// </summary>
		PopWinNotifier			popWin = new PopWinNotifier();
		/// <summary>
		/// Events are subscribed in PromptForm_Load; the monitor is started by the first timer
		/// tick, paused around main-form data sync and stopped on close.
		/// </summary>
		ReminderMonitor			monitor = new ReminderMonitor();

		/// <summary>
		/// Loaded from embedded resources in PromptForm_Load and swapped on the tray icon by
		/// monitor status.
		/// </summary>
		Icon					onlineIcon, offlineIcon;

		MainForm				mainForm;
		MessageForm				msgForm;
		private System.Windows.Forms.Label lblInfo;
		private MenuItem cmiConfig;
		private MenuItem cmiMessage;

		/// <summary>
		/// True when there are no unseen new orders; the next new-order batch then clears
		/// _newOrderControl instead of appending. WndProc sets it false after notifying, and
		/// ShowNewOrders sets it back to true.
		/// </summary>
		private bool				_notifyOK = true;

		/// <summary>
		/// Orders received since the user last opened them; its OrderCount is what the tray text
		/// and popup report.
		/// </summary>
		private OrderControl		_newOrderControl = new OrderControl();
		/// <summary>
		/// Orders of the cached day, merged with each new batch before being written to that day's
		/// file.
		/// </summary>
		private TimeOrderCache		_timeOrderCache = new TimeOrderCache();

		/// <summary>
		/// The newest item of each kind, written by the monitor handler and read by WndProc right
		/// after in the same SendMessage call.
		/// </summary>
		private MessageBase			_orderMessage, _shopBbs, _goodsComment;

		/// <summary>
		/// Title for the next OrderForm, built when the new-order notice is shown so it carries
		/// that moment's time and count.
		/// </summary>
		private string				_newOrderTitle = "";
		private MenuItem cmiNewMessage;
		private System.Windows.Forms.Timer tmrOrderStat;

		/// <summary>
		/// Count reported by the last stat event; tmrOrderStat_Tick compares it with
		/// monitor.OrderCountReceived to show progress.
		/// </summary>
		private int					_newOrderCheckedCount = 0;
		/// <summary>
		/// Lets the "no new order" popup appear only for the first stat event.
		/// </summary>
		private bool				_firstShowChecking = true;

		#endregion

		#region 构造器和Dispose方法重载
		public PromptForm()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();

			// Replaces the designer's fixed texts with localized resource strings.
			this.Text = Context.Current.GetResString("PromptForm.Text");
			this.lblInfo.Text = Context.Current.GetResString("PromptForm.lblInfo.Text");

			this.cmiNotify.Text = Context.Current.GetResString("PromptForm.cmiNotify.Text");
			this.cmiMonitorStatus.Text = Context.Current.GetResString("PromptForm.cmiMonitorStatus.Text");
			this.cmiConfig.Text = Context.Current.GetResString("PromptForm.cmiConfig.Text");
			this.cmiNotifySetting.Text = Context.Current.GetResString("PromptForm.cmiNotifySetting.Text");
			this.cmiModifyConfig.Text = Context.Current.GetResString("PromptForm.cmiModifyConfig.Text");
			this.cmiAbout.Text = Context.Current.GetResString("PromptForm.cmiAbout.Text");
			this.cmiOpen.Text = Context.Current.GetResString("PromptForm.cmiOpen.Text");
			this.cmiExit.Text = Context.Current.GetResString("PromptForm.cmiExit.Text");
			this.cmiMessage.Text = Context.Current.GetResString("PromptForm.cmiMessage.Text");
		}

		/// <summary> 
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region 私有方法
		/// <summary>
		/// Opens an OrderForm over the pending orders and marks them as seen: with _notifyOK true,
		/// the next batch starts a new list, and the tray item is reset to its default text and
		/// hidden.
		/// </summary>
		private void ShowNewOrders()
		{
			OrderForm orderForm = new OrderForm(this._newOrderControl.CloneOrders(), true);
			orderForm.Text = _newOrderTitle;
			orderForm.Show();
			this._notifyOK = true;

			this.cmiNotify.Text = Context.Current.GetResString("PromptForm.cmiNotify.Text");
			this.cmiNotify.Visible = false;
		}

		/// <summary>
		/// Acts only while this prompt form is hidden: shows msgForm or brings it forward, then
		/// restores it from minimized.
		/// </summary>
		private void ShowMessageForm()
		{
			if (!this.Visible)
			{
				if (!this.msgForm.Visible)
				{
					this.msgForm.Show();
				}
				else
				{
					msgForm.Activate();
				}

				if (msgForm.WindowState == FormWindowState.Minimized)
					msgForm.WindowState = FormWindowState.Normal;
			}
		}

		private void ShowNewMessageTip(MessageType msgType)
		{
			// Records the new message under the current year-month key (format yyyyMM, six
			// digits), then shows the tray item that opens it.
			this.msgForm.NewMessageNotify(DateTime.Now.ToString("yyyyMM"), msgType);

			// 显示提示菜单
			this.cmiNewMessage.Text = Context.Current.GetResString("PromptForm.NewMessageReceived");
			this.cmiNewMessage.Visible = true;
		}
		#endregion

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PromptForm));
			this.lblInfo = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.timer1 = new System.Timers.Timer();
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.ctmNotify = new System.Windows.Forms.ContextMenu();
			this.cmiNewMessage = new System.Windows.Forms.MenuItem();
			this.cmiNotify = new System.Windows.Forms.MenuItem();
			this.cmiMonitorStatus = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.cmiConfig = new System.Windows.Forms.MenuItem();
			this.cmiNotifySetting = new System.Windows.Forms.MenuItem();
			this.cmiModifyConfig = new System.Windows.Forms.MenuItem();
			this.cmiAbout = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.cmiMessage = new System.Windows.Forms.MenuItem();
			this.cmiOpen = new System.Windows.Forms.MenuItem();
			this.cmiExit = new System.Windows.Forms.MenuItem();
			this.tmrOrderStat = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.timer1)).BeginInit();
			this.SuspendLayout();
			// 
			// lblInfo
			// 
			this.lblInfo.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World, ((System.Byte)(134)));
			this.lblInfo.Location = new System.Drawing.Point(112, 30);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.TabIndex = 0;
			this.lblInfo.Text = "连接成功！";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(56, 24);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(40, 32);
			this.pictureBox1.TabIndex = 1;
			this.pictureBox1.TabStop = false;
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Interval = 1000;
			this.timer1.SynchronizingObject = this;
			this.timer1.Elapsed += new System.Timers.ElapsedEventHandler(this.timer1_Elapsed);
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.ContextMenu = this.ctmNotify;
			this.notifyIcon1.Text = "";
			this.notifyIcon1.Visible = true;
			this.notifyIcon1.DoubleClick += new System.EventHandler(this.notifyIcon1_DoubleClick);
			// 
			// ctmNotify
			// 
			this.ctmNotify.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.cmiNewMessage,
																					  this.cmiNotify,
																					  this.cmiMonitorStatus,
																					  this.menuItem1,
																					  this.cmiConfig,
																					  this.cmiAbout,
																					  this.menuItem2,
																					  this.cmiMessage,
																					  this.cmiOpen,
																					  this.cmiExit});
			// 
			// cmiNewMessage
			// 
			this.cmiNewMessage.Index = 0;
			this.cmiNewMessage.Text = "";
			this.cmiNewMessage.Visible = false;
			this.cmiNewMessage.Click += new System.EventHandler(this.cmiNewMessage_Click);
			// 
			// cmiNotify
			// 
			this.cmiNotify.Index = 1;
			this.cmiNotify.Text = "没有新的订单";
			this.cmiNotify.Visible = false;
			this.cmiNotify.Click += new System.EventHandler(this.cmiNotify_Click);
			// 
			// cmiMonitorStatus
			// 
			this.cmiMonitorStatus.Index = 2;
			this.cmiMonitorStatus.Text = "实时监控中……";
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 3;
			this.menuItem1.Text = "-";
			// 
			// cmiConfig
			// 
			this.cmiConfig.Index = 4;
			this.cmiConfig.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.cmiNotifySetting,
																					  this.cmiModifyConfig});
			this.cmiConfig.Text = "配置";
			// 
			// cmiNotifySetting
			// 
			this.cmiNotifySetting.Index = 0;
			this.cmiNotifySetting.Text = "通知设置";
			this.cmiNotifySetting.Click += new System.EventHandler(this.cmiNotifySetting_Click);
			// 
			// cmiModifyConfig
			// 
			this.cmiModifyConfig.Index = 1;
			this.cmiModifyConfig.Text = "系统配置";
			this.cmiModifyConfig.Click += new System.EventHandler(this.cmiModifyConfig_Click);
			// 
			// cmiAbout
			// 
			this.cmiAbout.Index = 5;
			this.cmiAbout.Text = "关于...";
			this.cmiAbout.Click += new System.EventHandler(this.cmiAbout_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 6;
			this.menuItem2.Text = "-";
			// 
			// cmiMessage
			// 
			this.cmiMessage.Index = 7;
			this.cmiMessage.Text = "查看消息通知记录(&M)";
			this.cmiMessage.Click += new System.EventHandler(this.cmiMessage_Click);
			// 
			// cmiOpen
			// 
			this.cmiOpen.DefaultItem = true;
			this.cmiOpen.Index = 8;
			this.cmiOpen.Text = "查看订单通知记录(&O)";
			this.cmiOpen.Click += new System.EventHandler(this.cmiOpen_Click);
			// 
			// cmiExit
			// 
			this.cmiExit.Index = 9;
			this.cmiExit.Text = "退出(&X)";
			this.cmiExit.Click += new System.EventHandler(this.cmiExit_Click);
			// 
			// tmrOrderStat
			// 
			this.tmrOrderStat.Interval = 1000;
			this.tmrOrderStat.Tick += new System.EventHandler(this.tmrOrderStat_Tick);
			// 
			// PromptForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(280, 78);
			this.ControlBox = false;
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.lblInfo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "PromptForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "提示";
			this.Load += new System.EventHandler(this.PromptForm_Load);
			this.Closed += new System.EventHandler(this.PromptForm_Closed);
			this.Activated += new System.EventHandler(this.PromptForm_Activated);
			((System.ComponentModel.ISupportInitialize)(this.timer1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region 事件处理方法
		/// <summary>
		/// Runs on the form thread because SynchronizingObject is this; disabling the timer first
		/// makes it one-shot even though Interval is 1000 ms. The dependent forms exist before the
		/// monitor starts, so its events can reach them.
		/// </summary>
		private void timer1_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			this.timer1.Enabled = false;
			mainForm = new MainForm();
			mainForm.BeforeDataSynchronize += new EventHandler(mainForm_BeforeDataSynchronize);
			mainForm.AfterDataSynchronize += new EventHandler(mainForm_AfterDataSynchronize);

			msgForm = new MessageForm();

			monitor.Start();
			this.Hide();
		}

		/// <summary>
		/// The count must be stored before SendMessage, because the UM_NewOrderStatReceived branch
		/// of WndProc reads it.
		/// </summary>
		private void monitor_NewOrderStatReceived(int newOrderCount)
		{
			_newOrderCheckedCount = newOrderCount;
			SendMessage(this.Handle, UM_NewOrderStatReceived, IntPtr.Zero, IntPtr.Zero);
		}

		/// <summary>
		/// Empty batches are ignored. Otherwise the cached day's orders and the new ones are pushed
		/// into a fresh OrderControl, which becomes the new cache content and is written to the day
		/// file.
		/// </summary>
		private void monitor_NewOrderReceived(ZenvaDor.Schema.orders neworders)
		{
			if (neworders.order.Rows.Count > 0)
			{
				ZenvaDor.Schema.orders orders = this._timeOrderCache.Orders;
				DateTime dt = this._timeOrderCache.CacheDay;

				OrderControl orderControl = new OrderControl();
				orderControl.Push(orders);
				orderControl.Push(neworders);
				this._timeOrderCache.SetOrders(orderControl.Orders);

				// Uses the cache's day, not today. For day dt the file is
				// OrderDataPath/yyyyMM/yyyyMMdd.dat, the folder named by its month and the file by
				// its full date.
				string orderFile = Path.Combine(SysConfig.OrderDataPath, Path.Combine(dt.ToString("yyyyMM"), dt.ToString("yyyyMMdd") + ".dat"));
				orderControl.SaveOrdersToFile(orderFile);
				OrderIndexControl.instance.UpdateIndex(neworders, dt.ToString("yyyyMMdd"));

				// If the previous batch was already opened, it is dropped. Otherwise the new
				// orders are added, so 3 unseen plus 2 new gives a count of 5.
				if (this._notifyOK)
				{
					this._newOrderControl.Clear();
				}
				this._newOrderControl.Push(neworders);
				SendMessage(this.Handle, UM_NewOrderReceived, IntPtr.Zero, IntPtr.Zero);
			}
		}

		/// <summary>
		/// The table must have at least one row: only the first row feeds the popup, while every
		/// row is saved. The shown text is the part before "--", with BR converted.
		/// </summary>
		private void monitor_NewOrderMessageReceived(orderMessages messages)
		{
			DateTime dt = DateTime.Now;
			
			orderMessages.orderMessageRow msgRow = (orderMessages.orderMessageRow)messages.orderMessage.Rows[0];
			this._orderMessage = new MessageBase();
			this._orderMessage.id = msgRow.orderid;
			this._orderMessage.message = Utils.BR2RN(Utils.GetStringBeforeDelimiter(msgRow.message, "--"));
			this._orderMessage.username = msgRow.username;
			this._orderMessage.time = msgRow.uptimestring;
			this._orderMessage.unixtime = msgRow.uptime;

			// One file per month, named by the current date's yyyyMM folder.
			string dataFile = System.IO.Path.Combine(SysConfig.OrderDataPath, System.IO.Path.Combine(dt.ToString("yyyyMM"), "orderMessage.dat"));
			if (System.IO.File.Exists(dataFile)) 
			{
				orderMessages localMessages = new orderMessages();
				localMessages.ReadXml(dataFile);
				// Merge with preserveChanges true keeps the incoming rows' values where keys
				// collide with rows read from the file.
				messages.Merge(localMessages, true);
			}

			FileHelper.EnsurePath(System.IO.Path.GetDirectoryName(dataFile));
			// WriteSchema stores the table schema with the data, so the next ReadXml rebuilds the
			// typed rows before merging.
			messages.WriteXml(dataFile, XmlWriteMode.WriteSchema);

			this.ShowNewMessageTip(MessageType.OrderMessage);
			SendMessage(this.Handle, UM_NewOrderMessageReceived, IntPtr.Zero, IntPtr.Zero);
		}

		/// <summary>
		/// Same flow as monitor_NewOrderMessageReceived for shop board posts, saved to shopBbs.dat;
		/// the row id is turned into a string for MessageBase.
		/// </summary>
		private void monitor_NewShopBbsReceived(shopBbsList bbs)
		{
			DateTime dt = DateTime.Now;
			
			shopBbsList.shopBbsRow msgRow = (shopBbsList.shopBbsRow)bbs.shopBbs.Rows[0];
			this._shopBbs = new MessageBase();
			this._shopBbs.id = msgRow.id.ToString();
			this._shopBbs.message = Utils.BR2RN(msgRow.question);
			this._shopBbs.username = msgRow.username;
			this._shopBbs.time = msgRow.uptimestring;
			this._shopBbs.unixtime = msgRow.uptime;

			string dataFile = System.IO.Path.Combine(SysConfig.OrderDataPath, System.IO.Path.Combine(dt.ToString("yyyyMM"), "shopBbs.dat"));
			if (System.IO.File.Exists(dataFile)) 
			{
				shopBbsList localBbs = new shopBbsList();
				localBbs.ReadXml(dataFile);
				bbs.Merge(localBbs, true);
			}

			FileHelper.EnsurePath(System.IO.Path.GetDirectoryName(dataFile));
			bbs.WriteXml(dataFile, XmlWriteMode.WriteSchema);

			this.ShowNewMessageTip(MessageType.ShopBBS);
			SendMessage(this.Handle, UM_NewShopBbsReceived, IntPtr.Zero, IntPtr.Zero);
		}

		/// <summary>
		/// Same flow for goods comments, saved to goodsComment.dat.
		/// </summary>
		private void monitor_NewGoodsCommentReceived(goodsComments comments)
		{
			DateTime dt = DateTime.Now;
			
			goodsComments.goodsCommentRow msgRow = (goodsComments.goodsCommentRow)comments.goodsComment.Rows[0];
			this._goodsComment = new MessageBase();
			this._goodsComment.id = msgRow.id.ToString();
			// The goods name is put in brackets before the question, so the popup shows which
			// goods it is about.
			this._goodsComment.message = Utils.BR2RN("[" + msgRow.goodsname + "] " + msgRow.question);
			this._goodsComment.username = msgRow.username;
			this._goodsComment.time = msgRow.uptimestring;
			this._goodsComment.unixtime = msgRow.uptime;

			string dataFile = System.IO.Path.Combine(SysConfig.OrderDataPath, System.IO.Path.Combine(dt.ToString("yyyyMM"), "goodsComment.dat"));
			if (System.IO.File.Exists(dataFile)) 
			{
				goodsComments localComments = new goodsComments();
				localComments.ReadXml(dataFile);
				comments.Merge(localComments, true);
			}

			FileHelper.EnsurePath(System.IO.Path.GetDirectoryName(dataFile));
			comments.WriteXml(dataFile, XmlWriteMode.WriteSchema);

			this.ShowNewMessageTip(MessageType.GoodsComment);
			SendMessage(this.Handle, UM_NewGoodsCommentReceived, IntPtr.Zero, IntPtr.Zero);
		}

		protected override void WndProc(ref Message m)
		{
			// Base handling runs first, so normal window messages are unaffected by the custom ids
			// below.
			base.WndProc (ref m);

			if(m.Msg == UM_NewOrderReceived)
			{
				// 查询订单时会有WM_USER消息传入，需停止该消息
				this.tmrOrderStat.Enabled = false;

				// The count shown is the accumulated unseen total, not just the newest batch.
				string info = Context.Current.GetResString("PromptForm.YouHave") + _newOrderControl.OrderCount.ToString() + Context.Current.GetResString("PromptForm.NewOrders");
				this.cmiNotify.Text = info;
				this.cmiNotify.Visible = true;
				this._newOrderTitle = SysConfig.ServerUrl + " " + DateTime.Now.ToString("yyyy-M-d H:mm:ss") + " " + Context.Current.GetResString("PromptForm.YouHave") + _newOrderControl.OrderCount.ToString() + Context.Current.GetResString("PromptForm.NewOrders");
				// Removing before adding keeps exactly one click handler on the reused popWin;
				// removing a handler that is not attached does nothing.
				popWin.ContentClick -= new EventHandler(popWin_ContentClick);
				popWin.ContentClick += new EventHandler(popWin_ContentClick);
				popWin.Show("", info + Context.Current.GetResString("PromptForm.ClickForNew"), true);

				SoundHelper.Play(SysConfig.GetSoundFile(SysConfig.NotifySound));

				// Later batches now append to the unseen list until the user opens it.
				this._notifyOK = false;
			} 
			else if (m.Msg == UM_NewOrderMessageReceived)
			{
				MessageBase info = this._orderMessage;
				// A new popup per message lets several show at once; pw.Data carries the item to
				// its click handler, and pw_VisibleChanged closes it once hidden.
				PopWinNotifier pw = new PopWinNotifier();
				PopWinHelper.InitializeMessagePopWin(pw);
				pw.ContentClick += new EventHandler(pwOrderMessage_ContentClick);
				pw.VisibleChanged += new EventHandler(pw_VisibleChanged);

				pw.Data = info;
				// Text is cut by GetByteLenString to 150 with "……" appended; the seconds setting
				// is multiplied into milliseconds, so 5 becomes 5000.
				pw.Show("", 
					Utils.GetByteLenString(Context.Current.GetResString("PromptForm.OrderMessagePrefix") + info.username + ": " + info.message, 150, "……"), 
					300, 300, false, SysConfig.ShowMessageTipSeconds * 1000);
				
				this.PlayMessageNotifySound();
			}
			else if (m.Msg == UM_NewShopBbsReceived)
			{
				MessageBase info = this._shopBbs;
				PopWinNotifier pw = new PopWinNotifier();
				PopWinHelper.InitializeMessagePopWin(pw);
				pw.ContentClick += new EventHandler(pwShopBbs_ContentClick);
				pw.VisibleChanged += new EventHandler(pw_VisibleChanged);

				pw.Data = info;
				pw.Show("", 
					Utils.GetByteLenString(Context.Current.GetResString("PromptForm.ShopMessagePrefix") + info.username + ": " + info.message, 150, "……"), 
					300, 300, false, SysConfig.ShowMessageTipSeconds * 1000);
				
				this.PlayMessageNotifySound();
			}
			else if (m.Msg == UM_NewGoodsCommentReceived)
			{
				MessageBase info = this._goodsComment;
				PopWinNotifier pw = new PopWinNotifier();
				PopWinHelper.InitializeMessagePopWin(pw);
				pw.ContentClick += new EventHandler(pwGoodsComment_ContentClick);
				pw.VisibleChanged += new EventHandler(pw_VisibleChanged);

				pw.Data = info;
				pw.Show("",  
					Utils.GetByteLenString(Context.Current.GetResString("PromptForm.GoodsCommentPrefix") + info.username + ": " + info.message, 150, "……"), 
					300, 300, false, SysConfig.ShowMessageTipSeconds * 1000);

				this.PlayMessageNotifySound();
			}
			else if (m.Msg == UM_NewOrderStatReceived)
			{
				// 首次检查未发现新订单时提示
				if (_firstShowChecking && _newOrderCheckedCount == 0)
				{
					popWin.Show("", Context.Current.GetResString("PromptForm.NoCheckedNewOrder"), 300, 300, false, 2000);
				}
				_firstShowChecking = false;

				// Only counts above the threshold get this popup. With a threshold of 10 and 25
				// checked, it shows and the progress timer starts; with 10 checked nothing
				// happens. Its click handler is removed so clicking does not open orders, and
				// VisibleChanged is re-added only once.
				if (_newOrderCheckedCount > SysConfig.NewOrderCountForNotify)
				{
					string info = Context.Current.GetResString("PromptForm.Checked") + _newOrderCheckedCount.ToString() + Context.Current.GetResString("PromptForm.NewOrders");
					popWin.ContentClick -= new EventHandler(popWin_ContentClick);
					popWin.VisibleChanged -= new EventHandler(popWin_VisibleChanged);
					popWin.VisibleChanged += new EventHandler(popWin_VisibleChanged);
					popWin.Show("", info, true);

					SoundHelper.Play(SysConfig.GetSoundFile(SysConfig.NotifySound));

					// 加载订单信息
					this.tmrOrderStat.Enabled = true;
				}
			}
		}

		private void PlayMessageNotifySound()
		{
			// An empty sound name means no message sound is configured, so nothing is played.
			string sound = SysConfig.GetSoundFile(SysConfig.MessageNotifySound);
			if (sound != "")
			{
				SoundHelper.Play(sound);
			}
		}

		private void popWin_ContentClick(object sender, EventArgs e)
		{
			// Opens the pending orders first, then hides the popup that was clicked.
			this.ShowNewOrders();

			this.popWin.Hide();
		}

		/// <summary>
		/// Set before Close so monitor_MonitorStatusChanged ignores status events that arrive while
		/// closing.
		/// </summary>
		private bool				_exit = false;
		private void cmiExit_Click(object sender, System.EventArgs e)
		{
			this._exit = true;
			this.Close();
		}

		private void cmiOpen_Click(object sender, System.EventArgs e)
		{
			// Same show, activate or restore pattern as ShowMessageForm, applied to mainForm.
			if (!this.Visible)
			{	
				if (!this.mainForm.Visible)
				{
					this.mainForm.Show();
				}
				else
				{
					this.mainForm.Activate();
				}
				if ( this.mainForm.WindowState == FormWindowState.Minimized)
					this.mainForm.WindowState = FormWindowState.Normal;
			}		
		}

		private void cmiNotify_Click(object sender, System.EventArgs e)
		{
			// Opens orders only when there are unseen ones, so clicking right after they were
			// viewed does nothing.
			if (!this._notifyOK)
			{
				if (this._newOrderControl.OrderCount > 0)
				{
					this.ShowNewOrders();

					this.popWin.Hide();
				}
			}
		}

		private void notifyIcon1_DoubleClick(object sender, System.EventArgs e)
		{
			// Double-clicking the tray icon does the same as the default "open" menu item.
			this.cmiOpen_Click(null, EventArgs.Empty);
		}

		private void PromptForm_Load(object sender, System.EventArgs e)
		{
			// The popup is set up and shown before events are hooked, so monitor events find
			// popWin ready.
			PopWinHelper.InitializePopWin(popWin);
			popWin.Show("", Context.Current.GetResString("PromptForm.CheckingNewOrder"), true);

			this.monitor.NewOrderReceived += new NewOrderReceivedEventHandler(monitor_NewOrderReceived);
			monitor.MonitorStatusChanged += new MonitorStatusChangedHandler(monitor_MonitorStatusChanged);
			monitor.NewOrderMessageReceived += new NewOrderMessageReceivedEventHandler(monitor_NewOrderMessageReceived);
			monitor.NewShopBbsReceived += new NewShopBbsReceivedEventHandler(monitor_NewShopBbsReceived);
			monitor.NewGoodsCommentReceived += new NewGoodsCommentReceivedEventHandler(monitor_NewGoodsCommentReceived);
			monitor.NewOrderStatReceived += new NewOrderStatReceivedEventHandler(monitor_NewOrderStatReceived);

			Assembly assembly = Assembly.GetExecutingAssembly();
			this.onlineIcon = new Icon(assembly.GetManifestResourceStream("ShopReminder.Res.online.ico"));
			this.offlineIcon = new Icon(assembly.GetManifestResourceStream("ShopReminder.Res.offline.ico"));
			this.notifyIcon1.Icon = this.onlineIcon;
		}

		private void PromptForm_Closed(object sender, System.EventArgs e)
		{
			//Mono下退出时仍显示的托盘图标在回收时会出错，先隐藏
			this.notifyIcon1.Visible = false;
			// The monitor is stopped before the forms close, so no event is routed to a closed
			// form.
			monitor.Stop();
			//启动计时器触发前退出时两个窗体还没有创建
			if (this.mainForm != null) this.mainForm.Close();
			if (this.msgForm != null) this.msgForm.Close();
		}

		private void cmiModifyConfig_Click(object sender, System.EventArgs e)
		{
			// Settings are saved only on OK; the form is disposed by hand because a form shown
			// with ShowDialog is not disposed when it closes.
			ConfigForm frm = new ConfigForm(SysConfig.GetLoginConfigData());
			if (frm.ShowDialog() == DialogResult.OK)
			{
				SysConfig.SetLoginConfigData(frm.Config);
				MessageBox.Show(Context.Current.GetResString("UpdateSystemConfigOK"));
			}
			frm.Dispose();
		}

		private void monitor_MonitorStatusChanged(MonitorStatusType status)
		{
			// Ignores status changes after exit was chosen. Any status other than Offline or
			// Online leaves the menu and icon as they are.
			if (this._exit) return;

			switch(status) 
			{
				case MonitorStatusType.Offline:
					this.cmiMonitorStatus.Text = Context.Current.GetResString("ConnectionLost");
					this.notifyIcon1.Icon = this.offlineIcon;
					this.notifyIcon1.Text = SysConfig.ServerUrl + " " + Context.Current.GetResString("ConnectionLost");
					break;
				case MonitorStatusType.Online:
					this.cmiMonitorStatus.Text = Context.Current.GetResString("PromptForm.cmiMonitorStatus.Text");
					this.notifyIcon1.Icon = this.onlineIcon;
					this.notifyIcon1.Text = SysConfig.ServerUrl + " " + Context.Current.GetResString("PromptForm.cmiMonitorStatus.Text");
					break;
				default:
					return;
			}
		}

		private void cmiNotifySetting_Click(object sender, System.EventArgs e)
		{
			SettingForm frm = new SettingForm();
			if (frm.ShowDialog() == DialogResult.OK)
			{
				MessageBox.Show(Context.Current.GetResString("UpdateNotifyConfigOK"));
			}
			frm.Dispose();
		}

		private void cmiAbout_Click(object sender, System.EventArgs e)
		{
			AboutForm frm = new AboutForm();
			frm.ShowDialog();
			frm.Dispose();
		}

		private void cmiMessage_Click(object sender, System.EventArgs e)
		{
			this.ShowMessageForm();		
		}

		/// <summary>
		/// Closes the popup, lowers msgForm's unread count and hides the tray item when it reaches
		/// 0 or less. It then fetches a session ID behind a progress dialog.
		/// </summary>
		private void pwOrderMessage_ContentClick(object sender, EventArgs e)
		{
			// 当前订单留言
			PopWinNotifier pw = (PopWinNotifier)sender;
			MessageBase info = (MessageBase)pw.Data;
			pw.Close();
			
			// 设置新信息数
			if (--msgForm.NewMessageCount <= 0)
			{
				this.cmiNewMessage.Visible = false;
			}

			// The session ID fetched here is put in the URL as the token; an empty ID shows the
			// operation's error message instead.
			GetSessionIDOperation op = new GetSessionIDOperation(SysConfig.BeldeVanApiServiceUrl, SysConfig.ProxyConfig, SysConfig.ServiceToken, SysConfig.ShopID);
			ProgressForm frm = new ProgressForm(Context.Current.GetResString("ConnectingServer"), op);
			frm.StartPosition = FormStartPosition.CenterParent;
			if (frm.ShowDialog() == DialogResult.OK)
			{
				if (op.SessionID != string.Empty)
				{
					// The admin page address, carrying the item id, is URL-encoded into the url
					// parameter, so its own "?id=" does not split the outer query string.
					string url = SysConfig.RedirectUrl + "?token=" + op.SessionID + "&url=";

					string tempUrl = SysConfig.AdminOrderMessageUrl + "?id=" + info.id;
					url += HttpUtility.UrlEncode(Utils.FormalUrl(tempUrl));

					//登录由会话ID完成，密码不放进浏览器地址
					url += "&uid=" + HttpUtility.UrlEncode(SysConfig.ServerAdminUser) + "&loginas=" + SysConfig.ServerAdminLoginAs;
					url = Utils.FormalUrl(url);
					Utils.GoUrl(url);
				}
				else
				{
					MessageBox.Show(op.ErrorMessage);
				}
			}
			frm.Dispose();
		}

		/// <summary>
		/// Same flow as pwOrderMessage_ContentClick, but the target page is AdminShopBbsUrl.
		/// </summary>
		private void pwShopBbs_ContentClick(object sender, EventArgs e)
		{
			PopWinNotifier pw = (PopWinNotifier)sender;
			MessageBase info = (MessageBase)pw.Data;
			pw.Close();
			
			// 设置新信息数
			if (--msgForm.NewMessageCount <= 0)
			{
				this.cmiNewMessage.Visible = false;
			}

			GetSessionIDOperation op = new GetSessionIDOperation(SysConfig.BeldeVanApiServiceUrl, SysConfig.ProxyConfig, SysConfig.ServiceToken, SysConfig.ShopID);
			ProgressForm frm = new ProgressForm(Context.Current.GetResString("ConnectingServer"), op);
			frm.StartPosition = FormStartPosition.CenterParent;
			if (frm.ShowDialog() == DialogResult.OK)
			{
				if (op.SessionID != string.Empty)
				{
					string url = SysConfig.RedirectUrl + "?token=" + op.SessionID + "&url=";

					string tempUrl = SysConfig.AdminShopBbsUrl + "?id=" + info.id;
					url += HttpUtility.UrlEncode(Utils.FormalUrl(tempUrl));

					//登录由会话ID完成，密码不放进浏览器地址
					url += "&uid=" + HttpUtility.UrlEncode(SysConfig.ServerAdminUser) + "&loginas=" + SysConfig.ServerAdminLoginAs;
					url = Utils.FormalUrl(url);
					Utils.GoUrl(url);
				}
				else
				{
					MessageBox.Show(op.ErrorMessage);
				}
			}
			frm.Dispose();
		}

		/// <summary>
		/// Same flow as pwOrderMessage_ContentClick, but the target page is AdminGoodsCommentUrl.
		/// </summary>
		private void pwGoodsComment_ContentClick(object sender, EventArgs e)
		{
			PopWinNotifier pw = (PopWinNotifier)sender;
			MessageBase info = (MessageBase)pw.Data;
			pw.Close();
			
			// 设置新信息数
			if (--msgForm.NewMessageCount <= 0)
			{
				this.cmiNewMessage.Visible = false;
			}

			GetSessionIDOperation op = new GetSessionIDOperation(SysConfig.BeldeVanApiServiceUrl, SysConfig.ProxyConfig, SysConfig.ServiceToken, SysConfig.ShopID);
			ProgressForm frm = new ProgressForm(Context.Current.GetResString("ConnectingServer"), op);
			frm.StartPosition = FormStartPosition.CenterParent;
			if (frm.ShowDialog() == DialogResult.OK)
			{
				if (op.SessionID != string.Empty)
				{
					string url = SysConfig.RedirectUrl + "?token=" + op.SessionID + "&url=";

					string tempUrl = SysConfig.AdminGoodsCommentUrl + "?id=" + info.id;
					url += HttpUtility.UrlEncode(Utils.FormalUrl(tempUrl));

					//登录由会话ID完成，密码不放进浏览器地址
					url += "&uid=" + HttpUtility.UrlEncode(SysConfig.ServerAdminUser) + "&loginas=" + SysConfig.ServerAdminLoginAs;
					url = Utils.FormalUrl(url);
					Utils.GoUrl(url);
				}
				else
				{
					MessageBox.Show(op.ErrorMessage);
				}
			}
			frm.Dispose();
		}

		private void pw_VisibleChanged(object sender, EventArgs e)
		{
			// Each per-message popup closes itself once hidden, whether by timeout or after a
			// click.
			PopWinNotifier pw = (PopWinNotifier)sender;
			if (!pw.Visible)
				pw.Close();
		}

		private void cmiNewMessage_Click(object sender, EventArgs e)
		{
			// Opens the message form on the month with new messages and clears the tray hint.
			this.ShowMessageForm();		
			msgForm.ViewNewMessageMonthData();
			this.cmiNewMessage.Visible = false;
		}

		private void mainForm_BeforeDataSynchronize(object sender, EventArgs e)
		{
			// Pauses the monitor so no new-order merge writes order files while the main form
			// synchronizes data.
			this.monitor.Stop();
		}

		private void mainForm_AfterDataSynchronize(object sender, EventArgs e)
		{
			// Drops the cached day's orders before restarting, so the next merge does not start
			// from orders cached before the sync.
			this._timeOrderCache.Invalidate();
			this.monitor.Start();
		}

		private void PromptForm_Activated(object sender, EventArgs e)
		{
			// Keeps this prompt window out of sight whenever it gets focus; it is meant to live
			// only in the tray.
			this.Hide();
		}

		private void tmrOrderStat_Tick(object sender, EventArgs e)
		{
			// Stops once every checked order has arrived. Otherwise it shows the next one in
			// progress: with 3 received of 25, the popup reads 4/25.
			if (this.monitor.OrderCountReceived == this._newOrderCheckedCount)
			{
				this.tmrOrderStat.Enabled = false;
			}
			else
			{
				popWin.Show("", Context.Current.GetResString("PromptForm.ReceivingNewOrder") + (this.monitor.OrderCountReceived + 1).ToString() + "/" + this._newOrderCheckedCount.ToString() + "...", true);
			}
		}

		private void popWin_VisibleChanged(object sender, EventArgs e)
		{
			// Hiding the count popup stops the progress updates, so they do not reopen it.
			this.tmrOrderStat.Enabled = false;
		}
		#endregion
	}
}
