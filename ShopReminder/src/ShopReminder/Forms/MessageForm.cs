/*
 * Shows a window that lists order messages, shop board posts and goods comments one month at a
 * time, with a tree of months on the left built from six-digit folder names under the order data
 * path. Choosing a month node, pressing refresh or calling ViewNewMessageMonthData runs
 * LoadDataProgress. That method clears the three grids and then fills them through a
 * LoadMessageDataOperation run inside a modal ProgressForm. NewMessageNotify records the month and
 * type of the latest notice and raises NewMessageCount; ViewNewMessageMonthData later uses that
 * state to pick the month and tab, then sets the count back to zero. Reply, reached from the
 * toolbar or the grid context menu, gets a session ID and opens an admin page for the chosen row.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using ShopLib;
using ShopLib.Util;
using ShopLib.Config;
using ShopLib.Operation;
using ZenvaDor;
using ZenvaDor.Schema;
using ShopUI;

using ShopReminder.Components;

using System.Web;

/// <summary>
/// 消息通知记录窗口
/// </summary>
namespace ShopReminder
{
	/// <summary>
	/// 消息通知记录窗口
	/// </summary>
	public class MessageForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabOrderMessage;
		private System.Windows.Forms.TabPage tabShopBbs;
		private System.Windows.Forms.TabPage tabGoodsComment;
		private System.Windows.Forms.DataGrid dtgOrderMessage;
		private System.Windows.Forms.DataGrid dtgShopBbs;
		private System.Windows.Forms.DataGrid dtgGoodsComment;
		private System.Windows.Forms.TreeView trvDate;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton tbtDateTree;
		private System.Windows.Forms.ToolBarButton tbtRefreshData;
		private System.Windows.Forms.ImageList imageList2;
		private System.Windows.Forms.Splitter splitter1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolBarButton tbtReply;
		private System.Windows.Forms.ContextMenu ctmDataGrid;
		private System.Windows.Forms.MenuItem cmiReply;

		/// <summary>
		/// 当前数据(留言)日期
		/// </summary>
		private string _curShowDate="";

		/// <summary>
		/// 新留言的时间，用于打开窗口时显示
		/// </summary>
		private string _newMessageMonth="";

		/// <summary>
		/// 新留言的类型，用于打开窗口时切换到相应的选项页上
		/// </summary>
		private MessageType _newMessageType=MessageType.Unknow;

		/// <summary>
		/// 获取或设置新留言的数量
		/// </summary>
		public int NewMessageCount
		{
			get
			{
				return _newMessageCount;
			}
			set
			{
				lock(this)
				{
					_newMessageCount=value;
				}
			}
		}

		/// <summary>
		/// 新留言的数量
		/// </summary>
		private int _newMessageCount=0;

		/// <summary>
		/// 构造器
		/// </summary>
		public MessageForm()
		{
			// Controls must exist before the image lists are padded and the designer's default
			// texts are replaced by resource strings below.
			InitializeComponent();
			ShopUI.ControlHelper.FillBlankImages(this.imageList1, 2);
			ShopUI.ControlHelper.FillBlankImages(this.imageList2, 3);

			this.Text=Context.Current.GetResString("MessageForm.Text");

			this.tbtDateTree.Text=Context.Current.GetResString("MessageForm.tbtDateTree.Text");
			this.tbtRefreshData.Text=Context.Current.GetResString("MessageForm.tbtRefreshData.Text");
			this.tbtReply.Text=Context.Current.GetResString("MessageForm.tbtReply.Text");

			this.tabOrderMessage.Text=Context.Current.GetResString("MessageForm.tabOrderMessage.Text");
			this.tabShopBbs.Text=Context.Current.GetResString("MessageForm.tabShopBbs.Text");
			this.tabGoodsComment.Text=Context.Current.GetResString("MessageForm.tabGoodsComment.Text");

			// The menu item reuses the reply toolbar button's resource key, so both show the same
			// text.
			this.cmiReply.Text=Context.Current.GetResString("MessageForm.tbtReply.Text");
		}

		/// <summary>
		/// 释放资源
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

		/// <summary>
		/// 当收到新留言时被服务实例调用
		/// </summary>
		/// <param name="newMessageMonth">留言所属年月</param>
		/// <param name="newMessageType">留言类型</param>
		public void NewMessageNotify(string newMessageMonth, MessageType newMessageType)
		{
			//更新新留言的信息
			_newMessageMonth=newMessageMonth;
			// Each call overwrites the month and type but adds one to the count, so three notices
			// in a row leave a count of 3 with only the last notice's month and type.
			_newMessageType=newMessageType;

			this.NewMessageCount+=1;
		}

		/// <summary>
		/// 显示新留言时间的数据
		/// </summary>
		public void ViewNewMessageMonthData()
		{
			//如果当前有指定新留言所属年月的数据，则选中它，并加载该年月的数据
			if(_newMessageMonth!="")
			{
				// Needs the tree built by MessageForm_Load, since Nodes[0] is the root; each
				// child's Tag holds the yyyyMM string set in InitTreeMonth. If no node matches,
				// nothing loads, but the tab switch and the count reset below still run.
				foreach(TreeNode tn in this.trvDate.Nodes[0].Nodes)
				{
					if(tn.Tag.ToString()==_newMessageMonth)
					{
						//此处要保证选中树节点后的连带操作(刷新按钮、显示新日期数据)正确执行
						tbtRefreshData.Enabled=true;

						//无论日期树当前是否选中了某个日期，均显示新留言日期的数据(先暂时取消改变选择日期时的数据显示事件，避免重复)
						trvDate.AfterSelect-=new TreeViewEventHandler(trvDate_AfterSelect);
						// With the handler detached, setting SelectedNode does not run
						// trvDate_AfterSelect, so the month is loaded once, by the direct call
						// below.
						trvDate.SelectedNode=tn;
						trvDate.AfterSelect+=new TreeViewEventHandler(trvDate_AfterSelect);

						LoadDataProgress(_newMessageMonth);

						break;
					}
				}

				//切换到相应的选项页上
				switch(_newMessageType)
				{
					// Tab indexes follow the order the designer adds the pages: 0 order messages,
					// 1 shop board, 2 goods comments; any other type leaves the tab as it is.
					case MessageType.OrderMessage:
						tabControl1.SelectedIndex=0;
						break;
					case MessageType.ShopBBS:
						tabControl1.SelectedIndex=1;
						break;
					case MessageType.GoodsComment:
						tabControl1.SelectedIndex=2;
						break;
				}

			}

			//此处要复位新数据连接变量，不应放在加载新日期数据时，因为加载有异常时仍需要复位
			this.NewMessageCount=0;
		}

		/// <summary>
		/// 初始化年月列表数据树
		/// </summary>
		/// <param name="rootNode">要创建的根结点</param>
		private void InitTreeMonth(TreeNode rootNode)
		{
			//如果根结点为空，则创建它，否则清除它下面的结点作为新结点
			if(rootNode==null)
			{
				// MessageForm_Load passes null, so the root is created and added here; a node
				// passed in gets the month nodes appended without being added to the tree.
				rootNode=new TreeNode(Context.Current.GetResString("MessageForm.MessageNotifyDate"));
				this.trvDate.Nodes.Add(rootNode);
			}

			//利用Regex检索以年月命名的订单数据目录
			FileHelper.EnsurePath(SysConfig.OrderDataPath);
			ArrayList dateList=new ArrayList();
			// Only folder names of exactly six digits count as months, e.g. "200203"; "2002-03" or
			// "20020" are skipped.
			Regex reg=new Regex(@"^\d{6}$");
			foreach(string dir in Directory.GetDirectories(SysConfig.OrderDataPath))
			{
				string dirName=Path.GetFileNameWithoutExtension(dir);

				//处理日期格式命名的目录，将年月加到树中
				if(reg.IsMatch(dirName))
					dateList.Add(dirName);
			}

			//ArrayList对象中包含的数据为字符串，如 “200202” “200203”。
			//添加当前年月
			string curMonth=DateTime.Now.ToString("yyyyMM");
			// The current month is listed even when it has no folder yet, so new messages always
			// have a node to land on.
			if(!dateList.Contains(curMonth))
				dateList.Add(curMonth);

			//按从新到旧的顺序排序
			dateList.Sort();
			dateList.Reverse();

			foreach(string month in dateList)
			{
				// int.Parse drops the month's leading zero: "200203" becomes "2002", the year
				// separator, "3" and the month delimiter.
				string monthLabel=month.Substring(0,4)+Context.Current.GetResString("YearSeparator")+int.Parse(month.Substring(4,2)).ToString()+Context.Current.GetResString("MonthDelimiter");

				TreeNode nd=new TreeNode(monthLabel);
				nd.Tag=month;
				rootNode.Nodes.Add(nd);
			}

			//将树展开
			rootNode.Expand();
		}

		/// <summary>
		/// 装载年月留言的数据
		/// </summary>
		/// <param name="month">年月</param>
		private void LoadDataProgress(string month)
		{
			//先清除现有数据
			dtgOrderMessage.DataSource=null;
			// The grids are emptied first, so old rows do not remain when this load is cancelled
			// or fails.
			dtgShopBbs.DataSource=null;
			dtgGoodsComment.DataSource=null;

			//显示新日期的数据（显示读取中）
			string monthLabel=month.Substring(0,4)+Context.Current.GetResString("YearSeparator")+month.Substring(4,2)+Context.Current.GetResString("MonthDelimiter");
			dtgOrderMessage.CaptionText=monthLabel;
			dtgShopBbs.CaptionText=monthLabel;
			dtgGoodsComment.CaptionText=monthLabel;

			// The month is stored before loading, so refresh retries this month even after a
			// cancelled load; Refresh repaints the empty grids and captions before the modal
			// dialog blocks.
			this._curShowDate=month;
			this.Refresh();

			//需要返回的数据操作
			LoadMessageDataOperation op=new LoadMessageDataOperation(month);

			//显示进度框
			ProgressForm frm=new ProgressForm(Context.Current.GetResString("LoadingData"),op);
			frm.StartPosition=FormStartPosition.CenterScreen;
			// Grids are filled only when the dialog returns OK; otherwise they stay empty and
			// _newMessageMonth is kept for a later try.
			if(DialogResult.OK==frm.ShowDialog())
			{
				//必须设置表格样式(仅第一次时设置)
				if(this.dtgOrderMessage.TableStyles.Count==0)
				{
					// Styles are built on the first successful load only; the order grid stands in
					// for all three because SetDataGridStyle fills them together.
					this.SetDataGridStyle(SysConfig.LoadDataConfig());
				}

				//显示数据
				dtgOrderMessage.DataSource=op.OrderMessageData.orderMessage;
				dtgShopBbs.DataSource=op.ShopBbsData.shopBbs;
				dtgGoodsComment.DataSource=op.GoodsCommentData.goodsComment;

				//加载完毕后，复位新数据链接变量
				_newMessageMonth="";
			}
			// The dialog is disposed whatever result it returned.
			frm.Dispose();

		}

		/// <summary>
		/// 设置数据表格显示样式
		/// </summary>
		/// <param name="dc">数据配置信息</param>
		private void SetDataGridStyle(dataConfig dc)
		{
			//留言
			dtgOrderMessage.TableStyles.Clear();
			// Config rows for the table are filtered to visible=true and ordered by the sort field
			// before being turned into columns.
			ArrayList rows=DataConfigHelper.GetSortedColumnConfigRows(dc,"orderMessage","visible=true","sort");
			DataGridTableStyle dgts=DataConfigHelper.CreateDataGridStyleFromConfigRows(rows,null,"orderMessage");
			// A DataGrid applies a table style only when its MappingName equals the bound table's
			// name.
			dgts.MappingName="orderMessage";
			dtgOrderMessage.TableStyles.Add(dgts);

			//商店留言
			dtgShopBbs.TableStyles.Clear();
			rows=DataConfigHelper.GetSortedColumnConfigRows(dc,"shopBbs","visible=true","sort");
			dgts=DataConfigHelper.CreateDataGridStyleFromConfigRows(rows,null,"shopBbs");
			dgts.MappingName="shopBbs";
			dtgShopBbs.TableStyles.Add(dgts);

			//商品评论
			dtgGoodsComment.TableStyles.Clear();
			rows=DataConfigHelper.GetSortedColumnConfigRows(dc,"goodsComment","visible=true","sort");
			dgts=DataConfigHelper.CreateDataGridStyleFromConfigRows(rows,null,"goodsComment");
			dgts.MappingName="goodsComment";
			dtgGoodsComment.TableStyles.Add(dgts);
		}

		/// <summary>
		/// 回复留言
		/// </summary>
		private void Reply()
		{
			//编辑订单回复需要使用的操作
			GetSessionIDOperation op=null;

			//显示进度框
			ProgressForm frm=null;
			// frm is shared by the three branches, so one Dispose at the end releases whichever
			// dialog was created.
			string url=string.Empty;

			string tempUrl=string.Empty;

			// The selected tab decides which grid's current row is used; the three branches differ
			// only in row type and admin page.
			if(tabControl1.SelectedTab==this.tabOrderMessage)
			{
				// CurrentRowIndex is -1 when the grid has no current row; in that case, or with
				// nothing bound, the user is asked to select a message.
				if(dtgOrderMessage.DataSource!=null&&dtgOrderMessage.CurrentRowIndex>=0)
				{
					// The binding manager's Current item is a DataRowView whose Row is cast to the
					// typed order message row.
					orderMessages.orderMessageRow omr=(orderMessages.orderMessageRow)((DataRowView)this.BindingContext[dtgOrderMessage.DataSource].Current).Row;

					//获取访问点Token操作
					op=new GetSessionIDOperation(SysConfig.BeldeVanApiServiceUrl,SysConfig.ProxyConfig,SysConfig.ServiceToken,SysConfig.ShopID);

					//显示进度框
					frm=new ProgressForm(Context.Current.GetResString("ConnectingServer"),op);
					frm.StartPosition=FormStartPosition.CenterParent;
					// A session is fetched inside the progress dialog; any result other than OK
					// ends the branch silently.
					if(DialogResult.OK==frm.ShowDialog())
					{
						//检查是否获取ID成功
						if(op.SessionID!=string.Empty)
						{
							// The link takes the form RedirectUrl?token=session&url=encoded
							// page&uid=encoded user&loginas=value; the page address is encoded
							// whole, so its own "?id=" stays inside the url parameter.
							url=SysConfig.RedirectUrl+"?token="+op.SessionID+"&url=";

							//定位到订单回复页的地址(使用了订单号作为订单ID，这种做法在网店版适用、不保险)
							tempUrl=SysConfig.AdminOrderMessageUrl+"?id="+omr.orderid;

							//格式化地址并转换
							url+=HttpUtility.UrlEncode(Utils.FormalUrl(tempUrl));

							//添加自动登录参数（登录由会话ID完成，密码不放进浏览器地址）
							url=url+"&uid="+HttpUtility.UrlEncode(SysConfig.ServerAdminUser)+"&loginas="+SysConfig.ServerAdminLoginAs;

							//规范化链接地址
							url=Utils.FormalUrl(url);

							//打开页面
							Utils.GoUrl(url);
						}
						else
						{
							MessageBox.Show(op.ErrorMessage);
						}
					}
				}
				else
				{
					MessageBox.Show(Context.Current.GetResString("MessageForm.SelectMessageFirst"));
				}
			}
			else if(tabControl1.SelectedTab==this.tabShopBbs)
			{
				if(dtgShopBbs.DataSource!=null&&dtgShopBbs.CurrentRowIndex>=0)
				{
					// Same steps as the order message branch, with a shop board row.
					shopBbsList.shopBbsRow sbr=(shopBbsList.shopBbsRow)((DataRowView)this.BindingContext[dtgShopBbs.DataSource].Current).Row;

					//获取访问点Token操作
					op=new GetSessionIDOperation(SysConfig.BeldeVanApiServiceUrl,SysConfig.ProxyConfig,SysConfig.ServiceToken,SysConfig.ShopID);

					//显示进度框
					frm=new ProgressForm(Context.Current.GetResString("ConnectingServer"),op);
					frm.StartPosition=FormStartPosition.CenterParent;
					if(DialogResult.OK==frm.ShowDialog())
					{
						//检查是否获取ID成功
						if(op.SessionID!=string.Empty)
						{
							url=SysConfig.RedirectUrl+"?token="+op.SessionID+"&url=";

							//定位到商店留言管理页的地址
							tempUrl=SysConfig.AdminShopBbsUrl+"?id="+sbr.id.ToString();
							url+=HttpUtility.UrlEncode(Utils.FormalUrl(tempUrl));

							//添加自动登录参数（登录由会话ID完成，密码不放进浏览器地址）
							url=url+"&uid="+HttpUtility.UrlEncode(SysConfig.ServerAdminUser)+"&loginas="+SysConfig.ServerAdminLoginAs;

							//规范化链接地址
							url=Utils.FormalUrl(url);

							//打开页面
							Utils.GoUrl(url);
						}
						else
						{
							MessageBox.Show(op.ErrorMessage);
						}
					}
				}
				else
				{
					MessageBox.Show(Context.Current.GetResString("MessageForm.SelectMessageFirst"));
				}
			}
			else if(tabControl1.SelectedTab==this.tabGoodsComment)
			{
				if(dtgGoodsComment.DataSource!=null&&dtgGoodsComment.CurrentRowIndex>=0)
				{
					// Same steps again, with a goods comment row.
					goodsComments.goodsCommentRow gcr=(goodsComments.goodsCommentRow)((DataRowView)this.BindingContext[dtgGoodsComment.DataSource].Current).Row;

					//获取访问点Token操作
					op=new GetSessionIDOperation(SysConfig.BeldeVanApiServiceUrl,SysConfig.ProxyConfig,SysConfig.ServiceToken,SysConfig.ShopID);

					//显示进度框
					frm=new ProgressForm(Context.Current.GetResString("ConnectingServer"),op);
					frm.StartPosition=FormStartPosition.CenterParent;
					if(DialogResult.OK==frm.ShowDialog())
					{
						//检查是否获取ID成功
						if(op.SessionID!=string.Empty)
						{
							url=SysConfig.RedirectUrl+"?token="+op.SessionID+"&url=";

							//定位到商品评论管理页的地址
							tempUrl=SysConfig.AdminGoodsCommentUrl+"?id="+gcr.id.ToString();
							url+=HttpUtility.UrlEncode(Utils.FormalUrl(tempUrl));

							//添加自动登录参数（登录由会话ID完成，密码不放进浏览器地址）
							url=url+"&uid="+HttpUtility.UrlEncode(SysConfig.ServerAdminUser)+"&loginas="+SysConfig.ServerAdminLoginAs;

							//规范化链接地址
							url=Utils.FormalUrl(url);

							//打开页面
							Utils.GoUrl(url);
						}
						else
						{
							MessageBox.Show(op.ErrorMessage);
						}
					}
				}
				else
				{
					MessageBox.Show(Context.Current.GetResString("MessageForm.SelectMessageFirst"));
				}
			}
			// frm stays null when no row was selected or no tab matched, so nothing is disposed
			// then.
			if(frm!=null) frm.Dispose();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MessageForm));
			this.trvDate = new System.Windows.Forms.TreeView();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabOrderMessage = new System.Windows.Forms.TabPage();
			this.dtgOrderMessage = new System.Windows.Forms.DataGrid();
			this.tabShopBbs = new System.Windows.Forms.TabPage();
			this.dtgShopBbs = new System.Windows.Forms.DataGrid();
			this.tabGoodsComment = new System.Windows.Forms.TabPage();
			this.dtgGoodsComment = new System.Windows.Forms.DataGrid();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.tbtDateTree = new System.Windows.Forms.ToolBarButton();
			this.tbtRefreshData = new System.Windows.Forms.ToolBarButton();
			this.tbtReply = new System.Windows.Forms.ToolBarButton();
			this.imageList2 = new System.Windows.Forms.ImageList(this.components);
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.ctmDataGrid = new System.Windows.Forms.ContextMenu();
			this.cmiReply = new System.Windows.Forms.MenuItem();
			this.tabControl1.SuspendLayout();
			this.tabOrderMessage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dtgOrderMessage)).BeginInit();
			this.tabShopBbs.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dtgShopBbs)).BeginInit();
			this.tabGoodsComment.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dtgGoodsComment)).BeginInit();
			this.SuspendLayout();
			// 
			// trvDate
			// 
			this.trvDate.Dock = System.Windows.Forms.DockStyle.Left;
			this.trvDate.HideSelection = false;
			this.trvDate.ImageList = this.imageList1;
			this.trvDate.Location = new System.Drawing.Point(0, 28);
			this.trvDate.Name = "trvDate";
			this.trvDate.Size = new System.Drawing.Size(168, 482);
			this.trvDate.TabIndex = 0;
			this.trvDate.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.trvDate_AfterSelect);
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabOrderMessage);
			this.tabControl1.Controls.Add(this.tabShopBbs);
			this.tabControl1.Controls.Add(this.tabGoodsComment);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(171, 28);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(581, 482);
			this.tabControl1.TabIndex = 2;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tabOrderMessage
			// 
			this.tabOrderMessage.Controls.Add(this.dtgOrderMessage);
			this.tabOrderMessage.Location = new System.Drawing.Point(4, 21);
			this.tabOrderMessage.Name = "tabOrderMessage";
			this.tabOrderMessage.Size = new System.Drawing.Size(573, 457);
			this.tabOrderMessage.TabIndex = 0;
			this.tabOrderMessage.Text = "订单留言";
			// 
			// dtgOrderMessage
			// 
			this.dtgOrderMessage.DataMember = "";
			this.dtgOrderMessage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dtgOrderMessage.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dtgOrderMessage.Location = new System.Drawing.Point(0, 0);
			this.dtgOrderMessage.Name = "dtgOrderMessage";
			this.dtgOrderMessage.ReadOnly = true;
			this.dtgOrderMessage.Size = new System.Drawing.Size(573, 457);
			this.dtgOrderMessage.TabIndex = 0;
			this.dtgOrderMessage.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dtgOrderMessage_MouseDown);
			// 
			// tabShopBbs
			// 
			this.tabShopBbs.Controls.Add(this.dtgShopBbs);
			this.tabShopBbs.Location = new System.Drawing.Point(4, 21);
			this.tabShopBbs.Name = "tabShopBbs";
			this.tabShopBbs.Size = new System.Drawing.Size(573, 457);
			this.tabShopBbs.TabIndex = 1;
			this.tabShopBbs.Text = "商店留言";
			// 
			// dtgShopBbs
			// 
			this.dtgShopBbs.DataMember = "";
			this.dtgShopBbs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dtgShopBbs.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dtgShopBbs.Location = new System.Drawing.Point(0, 0);
			this.dtgShopBbs.Name = "dtgShopBbs";
			this.dtgShopBbs.ReadOnly = true;
			this.dtgShopBbs.Size = new System.Drawing.Size(573, 457);
			this.dtgShopBbs.TabIndex = 1;
			this.dtgShopBbs.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dtgShopBbs_MouseDown);
			// 
			// tabGoodsComment
			// 
			this.tabGoodsComment.Controls.Add(this.dtgGoodsComment);
			this.tabGoodsComment.Location = new System.Drawing.Point(4, 21);
			this.tabGoodsComment.Name = "tabGoodsComment";
			this.tabGoodsComment.Size = new System.Drawing.Size(573, 457);
			this.tabGoodsComment.TabIndex = 2;
			this.tabGoodsComment.Text = "商品评论";
			// 
			// dtgGoodsComment
			// 
			this.dtgGoodsComment.DataMember = "";
			this.dtgGoodsComment.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dtgGoodsComment.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dtgGoodsComment.Location = new System.Drawing.Point(0, 0);
			this.dtgGoodsComment.Name = "dtgGoodsComment";
			this.dtgGoodsComment.ReadOnly = true;
			this.dtgGoodsComment.Size = new System.Drawing.Size(573, 457);
			this.dtgGoodsComment.TabIndex = 1;
			this.dtgGoodsComment.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dtgGoodsComment_MouseDown);
			// 
			// toolBar1
			// 
			this.toolBar1.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.tbtDateTree,
																						this.tbtRefreshData,
																						this.tbtReply});
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.imageList2;
			this.toolBar1.Location = new System.Drawing.Point(0, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(752, 28);
			this.toolBar1.TabIndex = 3;
			this.toolBar1.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// tbtDateTree
			// 
			this.tbtDateTree.ImageIndex = 1;
			this.tbtDateTree.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbtDateTree.Text = "日期窗格";
			// 
			// tbtRefreshData
			// 
			this.tbtRefreshData.ImageIndex = 2;
			this.tbtRefreshData.Text = "刷新留言列表";
			// 
			// tbtReply
			// 
			this.tbtReply.ImageIndex = 0;
			this.tbtReply.Text = "回复留言";
			// 
			// imageList2
			// 
			this.imageList2.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
			this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(168, 28);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 482);
			this.splitter1.TabIndex = 4;
			this.splitter1.TabStop = false;
			// 
			// ctmDataGrid
			// 
			this.ctmDataGrid.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.cmiReply});
			// 
			// cmiReply
			// 
			this.cmiReply.Index = 0;
			this.cmiReply.Text = "回复留言";
			this.cmiReply.Click += new System.EventHandler(this.cmiReply_Click);
			// 
			// MessageForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(752, 510);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.trvDate);
			this.Controls.Add(this.toolBar1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MessageForm";
			this.Text = "消息通知记录";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MessageForm_Closing);
			this.Load += new System.EventHandler(this.MessageForm_Load);
			this.tabControl1.ResumeLayout(false);
			this.tabOrderMessage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dtgOrderMessage)).EndInit();
			this.tabShopBbs.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dtgShopBbs)).EndInit();
			this.tabGoodsComment.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dtgGoodsComment)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// 加载窗口时
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MessageForm_Load(object sender, System.EventArgs e)
		{
			//初始化月份列表
			InitTreeMonth(null);
		}

		/// <summary>
		/// 点击工具栏按钮时
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if(e.Button==this.tbtDateTree)
			{
				// tbtDateTree is a toggle: pushed hides the month tree, released shows it again.
				this.trvDate.Visible=!tbtDateTree.Pushed;
			}
			else if(e.Button==this.tbtRefreshData)
			{
				// Reloads whatever month LoadDataProgress last stored, including one whose load
				// was cancelled.
				LoadDataProgress(this._curShowDate);
			}
			else if(e.Button==this.tbtReply)
			{
				Reply();
			}
		}

		/// <summary>
		/// 在日期树上选择了日期时
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void trvDate_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			bool isMonthNode=false;
			// Only nodes with a six-character Tag are months; the root has no Tag, so selecting it
			// loads nothing and disables refresh.
			if(e.Node.Tag!=null&&e.Node.Tag.ToString().Length==6)
			{
				isMonthNode=true;
				LoadDataProgress(e.Node.Tag.ToString());
			}
			this.tbtRefreshData.Enabled=isMonthNode;
		}

		/// <summary>
		/// 选项卡改变时
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// 窗口关闭时
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MessageForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Closing is cancelled and the form hidden, so the same instance keeps its grids and
			// notice state and can be shown again.
			this.Hide();
			e.Cancel=true;
		}

		/// <summary>
		/// 鼠标按下事件 (用于使点击右键时能够选中当前行)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void dtgOrderMessage_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A right-click on a cell moves the binding position to that row, so Reply, which
			// reads the binding manager's Current, acts on the row under the mouse; clicks on
			// headers or empty space do nothing.
			if(e.Button==MouseButtons.Right)
			{
				DataGrid.HitTestInfo hitTestInfo=dtgOrderMessage.HitTest(e.X,e.Y);
				if(hitTestInfo.Type==DataGrid.HitTestType.Cell)
				{
					this.BindingContext[dtgOrderMessage.DataSource].Position=hitTestInfo.Row;

					// Clearing the earlier selection leaves only the clicked row highlighted; the
					// bound row count tells the helper how many rows to clear.
					ControlHelper.ClearDataGridSelection(dtgOrderMessage,this.BindingContext[dtgOrderMessage.DataSource].Count);
					dtgOrderMessage.Select(hitTestInfo.Row);
					// The menu opens at the click point in grid coordinates.
					ctmDataGrid.Show(dtgOrderMessage,new Point(e.X,e.Y));
				}
			}
		}

		/// <summary>
		/// 鼠标按下事件 (用于使点击右键时能够选中当前行)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void dtgShopBbs_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Same steps as the order message grid, for the shop board grid.
			if(e.Button==MouseButtons.Right)
			{
				DataGrid.HitTestInfo hitTestInfo=dtgShopBbs.HitTest(e.X,e.Y);
				if(hitTestInfo.Type==DataGrid.HitTestType.Cell)
				{
					this.BindingContext[dtgShopBbs.DataSource].Position=hitTestInfo.Row;

					ControlHelper.ClearDataGridSelection(dtgShopBbs,this.BindingContext[dtgShopBbs.DataSource].Count);
					dtgShopBbs.Select(hitTestInfo.Row);
					ctmDataGrid.Show(dtgShopBbs,new Point(e.X,e.Y));
				}
			}
		}

		/// <summary>
		/// 鼠标按下事件 (用于使点击右键时能够选中当前行)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void dtgGoodsComment_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Same steps as the order message grid, for the goods comment grid.
			if(e.Button==MouseButtons.Right)
			{
				DataGrid.HitTestInfo hitTestInfo=dtgGoodsComment.HitTest(e.X,e.Y);
				if(hitTestInfo.Type==DataGrid.HitTestType.Cell)
				{
					this.BindingContext[dtgGoodsComment.DataSource].Position=hitTestInfo.Row;

					ControlHelper.ClearDataGridSelection(dtgGoodsComment,this.BindingContext[dtgGoodsComment.DataSource].Count);
					dtgGoodsComment.Select(hitTestInfo.Row);
					ctmDataGrid.Show(dtgGoodsComment,new Point(e.X,e.Y));
				}
			}
		}

		/// <summary>
		/// 菜单：回复留言
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cmiReply_Click(object sender, System.EventArgs e)
		{
			// Menu path into Reply; the visible tab still decides which grid's row is used.
			Reply();
		}

	}
}
