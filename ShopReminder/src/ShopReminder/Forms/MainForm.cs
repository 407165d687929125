/*
 * Browses locally stored orders by date: a tree lists the year-month folders under the order data
 * path and the day .dat files inside them, and selecting a node loads that month's or day's orders
 * into a read-only grid. Every load or sync clears and refills one shared OrderControl, and the
 * grid binds to the DefaultView of its order table. The two combo boxes filter that view by order
 * state and payment state. _curShowDate keeps the last loaded date string so that the refresh and
 * sync toolbar buttons can reuse it. Grid columns come from the saved data config, are applied
 * once, and are reapplied after the user edits them.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using ZenvaDor;
using ZenvaDor.Schema;
using ShopLib;
using ShopLib.Util;
using ShopLib.Operation;
using ShopLib.Config;
using ShopUI;
using ShopReminder.Components;
using ShopReminder.Controls;

namespace ShopReminder
{
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ToolBar toolBar1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.TreeView trvDate;
		private System.Windows.Forms.ImageList imageList2;
		private System.Windows.Forms.ToolBarButton tbtViewDetail;
		private System.Windows.Forms.ContextMenu ctmTree;
		private System.Windows.Forms.MenuItem tcmiRefresh;
		private System.Windows.Forms.ToolBarButton tbtDateTree;
		private System.Windows.Forms.ToolBarButton tbtRefreshData;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.DataGrid dtgOrders;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.ComboBox cmbOrderState;
		private System.Windows.Forms.ComboBox cmbPayState;
		private ShopReminder.Controls.XpButtons.MyXPButton btnDataGridConfig;
		private System.Windows.Forms.ContextMenu ctmDataGrid;
		private System.Windows.Forms.MenuItem cmiViewDetail;
		private System.Windows.Forms.Label lblOrderStatus;
		private System.Windows.Forms.Label lblPayStatus;
		private System.Windows.Forms.ToolBarButton tbtSyncOrders;
		/// <summary>
		/// BeforeDataSynchronize is raised at the start of SyncOrders and AfterDataSynchronize at
		/// its end. The end event is raised even when the sync throws, because SyncOrders catches
		/// and logs the exception first.
		/// </summary>
		public event EventHandler BeforeDataSynchronize;
		public event EventHandler AfterDataSynchronize;

		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// imageList1 backs the toolbar, whose buttons use image indexes 0 to 3, which matches
			// the count of 4 passed here.
			ShopUI.ControlHelper.FillBlankImages(this.imageList1, 4);
			ShopUI.ControlHelper.FillBlankImages(this.imageList2, 2);

			// These run after InitializeComponent so that the resource strings replace the
			// designer's literal texts. cmiViewDetail reuses the tbtViewDetail key.
			this.Text = Context.Current.GetResString("MainForm.Text");
			this.tbtDateTree.Text = Context.Current.GetResString("MainForm.tbtDateTree.Text");
			this.tbtRefreshData.Text = Context.Current.GetResString("MainForm.tbtRefreshData.Text");
			this.tbtViewDetail.Text = Context.Current.GetResString("MainForm.tbtViewDetail.Text");
			this.tbtSyncOrders.Text = Context.Current.GetResString("MainForm.tbtSyncOrders.Text");
			this.lblOrderStatus.Text = Context.Current.GetResString("MainForm.lblOrderStatus.Text");
			this.lblPayStatus.Text = Context.Current.GetResString("MainForm.lblPayStatus.Text");
			this.btnDataGridConfig.Text = Context.Current.GetResString("MainForm.btnDataGridConfig.Text");
			this.cmiViewDetail.Text = Context.Current.GetResString("MainForm.tbtViewDetail.Text");
			this.tcmiRefresh.Text = Context.Current.GetResString("MainForm.tcmiRefresh.Text");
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

		/// <summary>
		/// The null check lets the event be raised when it has no subscribers.
		/// </summary>
		private void OnBeforeDataSynchronize()
		{
			if (BeforeDataSynchronize != null)
			{
				BeforeDataSynchronize(this, EventArgs.Empty);
			}
		}

		private void OnAfterDataSynchronize()
		{
			if (AfterDataSynchronize != null)
			{
				AfterDataSynchronize(this, EventArgs.Empty);
			}		
		}

		public void NewOrderNotify()
		{
		}

		/// <summary>
		/// Stays "" until a date node is loaded, then holds six digits (year and month) or eight
		/// digits (year, month and day). Refresh and sync act only when its length is at least 6.
		/// </summary>
		private string _curShowDate = "";
		/// <summary>
		/// Holds the displayed orders. The grid, ShowSelectedOrder and FilterOrders all work on its
		/// order table's DefaultView, so BindingContext positions and row filters refer to the same
		/// view.
		/// </summary>
		private OrderControl _showOrderControl = new OrderControl();
		/// <summary>
		/// A null root makes the method create the labelled root node. A non-null root is refilled,
		/// so its caller must clear the children first. Only folder names of exactly six digits
		/// become month nodes. The current month is always added, even when it has no folder, so
		/// the list is never empty.
		/// </summary>
		private void InitTreeMonth(TreeNode rootNode)
		{
			if (rootNode == null)
			{
				rootNode = new TreeNode(Context.Current.GetResString("OrderNotifyDate"));
				this.trvDate.Nodes.Add(rootNode);
			}
			//确认数据文件存储路径已经存在
			FileHelper.EnsurePath(SysConfig.OrderDataPath);
			
			//循环找出所有在数据文件结构下的年月存储文件夹
			//并把名字转化为month对象添加之

			//最优：得到所有文件夹名字之后在内存里筛选，这样比较快
			ArrayList monthList = new ArrayList();
			Regex dateYearMonth = new Regex(@"^\d{6}$");
			foreach (string dir in Directory.GetDirectories(SysConfig.OrderDataPath))
			{
				string tmp = Path.GetFileNameWithoutExtension(dir);
				if (dateYearMonth.IsMatch(tmp))
				{
					monthList.Add(tmp);
				}
			}
			string curMonth = DateTime.Now.ToString("yyyyMM");
			if (!monthList.Contains(curMonth))
			{
				monthList.Add(curMonth);
			}

			// Sort and then Reverse puts the newest month first. Plain string order is correct
			// here because every entry is exactly six digits wide.
			monthList.Sort();
			monthList.Reverse();
			foreach (string d in monthList)
			{
				// The month digits go through int.Parse to drop a leading zero, so "03" shows as
				// 3. The Tag keeps the raw six-digit string, and other code tells month nodes
				// (length 6) from day nodes (length 8) by that length.
				TreeNode tn = new TreeNode(d.Substring(0, 4)
					+ Context.Current.GetResString("YearSeparator")
					+ (int.Parse(d.Substring(4, 2))).ToString()
					+ Context.Current.GetResString("MonthDelimiter"));
				tn.Tag = d;
				rootNode.Nodes.Add(tn);
			}
			rootNode.Expand();
		}

		/// <summary>
		/// EnsurePath creates the month folder if it is missing, so the current month works even
		/// when it has no folder. Only *.dat files whose name is exactly eight digits become day
		/// nodes. Existing children are not removed, so callers either clear them first or call
		/// this only when the node has no children.
		/// </summary>
		private void InitTreeMonthDay(TreeNode monthNode)
		{
			string tmpMonthPath = Path.Combine(SysConfig.OrderDataPath, monthNode.Tag.ToString());
			FileHelper.EnsurePath(tmpMonthPath);

			ArrayList dayList = new ArrayList();
			Regex dateYearMonthDay = new Regex(@"^\d{8}$");
			foreach (string file in Directory.GetFiles(tmpMonthPath, "*.dat"))
			{
				string tmp = Path.GetFileNameWithoutExtension(file);
				if (dateYearMonthDay.IsMatch(tmp))
				{
					dayList.Add(tmp);
				}
			}
			dayList.Sort();
			dayList.Reverse();
			foreach (string d in dayList)
			{
				// Month and day are parsed to drop leading zeros. The year is left out because the
				// parent node already shows it.
				TreeNode tnDay = new TreeNode(int.Parse(d.Substring(4, 2)).ToString()
					+ Context.Current.GetResString("MonthSeparator") + int.Parse(d.Substring(6, 2)).ToString()
					+ Context.Current.GetResString("DayDelimiter"));
				tnDay.Tag = d;
				monthNode.Nodes.Add(tnDay);
			}
			if (monthNode.Nodes.Count > 0)
			{
				monthNode.Expand();
			}
		}

		
		/// <summary>
		/// The current row comes from the BindingContext entry for the same DefaultView the grid
		/// shows, so it follows the grid position under any active row filter. The dialog receives
		/// a clone holding that order id, and the grid reloads only when the dialog reports a
		/// change.
		/// </summary>
		private void ShowSelectedOrder()
		{
			orders.orderRow currOrder = (orders.orderRow)((DataRowView)this.BindingContext[_showOrderControl.Orders.order.DefaultView]
				.Current).Row;
			OrderForm form = new OrderForm(_showOrderControl.CloneOrdersByOrderID(currOrder.orderid.ToString()), false);
			form.Text = Context.Current.GetResString("OrderPrefix") + currOrder.orderid.ToString();
			form.ShowDialog(this);
			if (form.OrderChanged)
			{
				LoadOrdersProgress(_curShowDate);
			}
			form.Dispose();
		}

		/// <summary>
		/// The method clears the held orders and the grid binding, then sets both filters to index
		/// 0, which is the "all" entry that MainForm_Load adds first.
		/// </summary>
		private void LoadOrdersProgress(string date)
		{
			_showOrderControl.Clear();
			dtgOrders.DataSource = null;
			cmbOrderState.SelectedIndex = 0;
			cmbPayState.SelectedIndex = 0;
			
			bool showProgressDialog = false;
			// Only six-digit month loads run through the progress dialog; day loads call
			// ExecOperation directly. In the month caption the month keeps its leading zero,
			// unlike the tree label.
			if (date.Length == 6)
			{
				showProgressDialog = true;
				dtgOrders.CaptionText = date.Substring(0, 4) + Context.Current.GetResString("YearSeparator")
					+ date.Substring(4, 2) + Context.Current.GetResString("MonthDelimiter");
			}
			else if (date.Length == 8)
			{
				dtgOrders.CaptionText = date.Substring(0, 4) + Context.Current.GetResString("YearSeparator")
					+ date.Substring(4, 2) + Context.Current.GetResString("MonthSeparator")
					+ date.Substring(6, 2) + Context.Current.GetResString("DayDelimiter");
			}
			this._curShowDate = date;
			// Repaints the cleared grid and the new caption before the load blocks or the dialog
			// opens.
			this.Refresh();
			bool dataLoadedNormally = true;
			LoadOrdersOperation op = new LoadOrdersOperation(date);
			if (showProgressDialog)
			{
				ProgressForm pf = new ProgressForm(Context.Current.GetResString("LoadingData"), op);
				// Any result other than OK leaves the grid unbound. A direct execution always
				// counts as loaded.
				dataLoadedNormally = DialogResult.OK == pf.ShowDialog();
				pf.Dispose();
			}
			else
			{
				op.ExecOperation();
			}
			if (dataLoadedNormally)
			{
				this._showOrderControl.Push(op.Orders);
				dtgOrders.DataSource = this._showOrderControl.Orders.order.DefaultView;

				/////读取datagrid配置，并配置datagrid的table-style
				if (dtgOrders.TableStyles.Count == 0)
				{
					SetDataGridStyle(SysConfig.LoadDataConfig());
				}
				SetActionControlState();

				// Compute with the filter "true" runs over every row. This appends text such as "
				// (<count prefix>12    <sum prefix>1,234.50)", where "n" adds group separators and
				// two decimals in the current culture. Any failure here, for example a null sum
				// that Convert.ToDecimal rejects, is ignored and the caption keeps no totals.
				if (op.Orders.order.Rows.Count > 0)
				{
					try
					{
						dtgOrders.CaptionText += "  (" + Context.Current.GetResString("OrderCountPrefix") 
							+ op.Orders.order.Compute("count(orderid)", "true").ToString();
						dtgOrders.CaptionText += "    " + Context.Current.GetResString("OrderMoneySumPrefix")
							+ Convert.ToDecimal(op.Orders.order.Compute("sum(total_amount)", "true")).ToString("n")
							+ ")";
					}
					catch	{}
				}
			}	
		}

		/// <summary>
		/// Follows the same steps as LoadOrdersProgress, but always shows the progress dialog and
		/// takes its rows from op.AllOrders. The held orders are cleared only on OK, so a cancelled
		/// sync keeps the previous list on screen.
		/// </summary>
		private void SyncOrders(string date)
		{
			OnBeforeDataSynchronize();
			try
			{
				SyncOrdersOperation op = new SyncOrdersOperation(date);
				ProgressForm pf = new ProgressForm(Context.Current.GetResString("MainForm.SyncOrders"), op);
				if (DialogResult.OK == pf.ShowDialog())
				{
					this._showOrderControl.Clear();
					this._showOrderControl.Push(op.AllOrders);
					dtgOrders.DataSource = this._showOrderControl.Orders.order.DefaultView;

					////重置查询条件
					this.cmbOrderState.SelectedIndex = 0;
					this.cmbPayState.SelectedIndex = 0;

					////数据正确加载后，显示datagrid相应表名及行统计信息。
					if (date.Length == 6)
					{
						dtgOrders.CaptionText = date.Substring(0, 4) + Context.Current.GetResString("YearSeparator")
							+ date.Substring(4, 2) + Context.Current.GetResString("MonthDelimiter");
					}
					else if (date.Length == 8)
					{
						dtgOrders.CaptionText = date.Substring(0, 4) + Context.Current.GetResString("YearSeparator")
							+ date.Substring(4, 2) + Context.Current.GetResString("MonthSeparator")
							+ date.Substring(6, 2) + Context.Current.GetResString("DayDelimiter");
					}

					/////读取datagrid配置，并配置datagrid的table-style
					if (dtgOrders.TableStyles.Count == 0)
					{
						SetDataGridStyle(SysConfig.LoadDataConfig());
					}
					SetActionControlState();

					if (op.AllOrders.order.Rows.Count > 0)
					{
						try
						{
							dtgOrders.CaptionText += "  (" + Context.Current.GetResString("OrderCountPrefix") 
								+ op.AllOrders.order.Compute("count(orderid)", "true").ToString();
							dtgOrders.CaptionText += "    " 
								+ Context.Current.GetResString("OrderMoneySumPrefix")
								+ Convert.ToDecimal(op.AllOrders.order.Compute("sum(total_amount)", "true")).ToString("n")
								+ ")";
						}
						catch	{}
					}
				}	
				// The dialog is disposed before any error is shown. op.ErrorMessage is checked
				// whether or not the dialog returned OK.
				pf.Dispose();
				//同步中读写订单文件出错时提示
				if (op.ErrorMessage != "")
				{
					MessageBox.Show(op.ErrorMessage);
				}
			}
			catch (Exception ex)
			{
				Context.Current.AppLog.WriteException(ex);
			}
			OnAfterDataSynchronize();
		}

		/// <summary>
		/// Uses the visible columns of the "order" config, ordered by "sort". The cell text boxes
		/// get TextBox_MouseDown so that a double click inside an editor can open the order.
		/// MappingName must equal the bound table's name, or the grid ignores the style.
		/// </summary>
		private void SetDataGridStyle(dataConfig dc)
		{
			dtgOrders.TableStyles.Clear();
			ArrayList columns = DataConfigHelper.GetSortedColumnConfigRows(dc, "order", "visible=true", "sort");
			DataGridTableStyle ts = DataConfigHelper.CreateDataGridStyleFromConfigRows(columns, 
				new MouseEventHandler(TextBox_MouseDown), "order");
			ts.MappingName = "order";

			dtgOrders.TableStyles.Add(ts);
		}

		/// <summary>
		/// Viewing, syncing and filtering need loaded orders. Refresh needs a selected node whose
		/// Tag has at least six characters, meaning a month or day node; the root node has no Tag.
		/// </summary>
		private void SetActionControlState()
		{
			if (this._showOrderControl.OrderCount > 0)
			{
				this.tbtViewDetail.Enabled = true;
				this.tbtSyncOrders.Enabled = true;
				this.cmbOrderState.Enabled = true;
				this.cmbPayState.Enabled = true;
			}
			else
			{
				this.tbtViewDetail.Enabled = false;
				this.tbtSyncOrders.Enabled = false;
				this.cmbOrderState.Enabled = false;
				this.cmbPayState.Enabled = false;
			}
				
			if (this.trvDate.SelectedNode != null
				&& this.trvDate.SelectedNode.Tag != null
				&& this.trvDate.SelectedNode.Tag.ToString().Length >= 6)
			{
				/////当前选择的是日期时列表，身份隐含的表示了定义了加载日期数据的操作，其它情况下则是基于本机当前订单数据的操作
				this.tbtRefreshData.Enabled = true;
			}
			else
			{
				this.tbtRefreshData.Enabled = false;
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.tbtDateTree = new System.Windows.Forms.ToolBarButton();
			this.tbtRefreshData = new System.Windows.Forms.ToolBarButton();
			this.tbtSyncOrders = new System.Windows.Forms.ToolBarButton();
			this.tbtViewDetail = new System.Windows.Forms.ToolBarButton();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.trvDate = new System.Windows.Forms.TreeView();
			this.imageList2 = new System.Windows.Forms.ImageList(this.components);
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.ctmTree = new System.Windows.Forms.ContextMenu();
			this.tcmiRefresh = new System.Windows.Forms.MenuItem();
			this.panel1 = new System.Windows.Forms.Panel();
			this.dtgOrders = new System.Windows.Forms.DataGrid();
			this.panel2 = new System.Windows.Forms.Panel();
			this.btnDataGridConfig = new ShopReminder.Controls.XpButtons.MyXPButton();
			this.cmbPayState = new System.Windows.Forms.ComboBox();
			this.lblPayStatus = new System.Windows.Forms.Label();
			this.cmbOrderState = new System.Windows.Forms.ComboBox();
			this.lblOrderStatus = new System.Windows.Forms.Label();
			this.ctmDataGrid = new System.Windows.Forms.ContextMenu();
			this.cmiViewDetail = new System.Windows.Forms.MenuItem();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dtgOrders)).BeginInit();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolBar1
			// 
			this.toolBar1.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.tbtDateTree,
																						this.tbtRefreshData,
																						this.tbtSyncOrders,
																						this.tbtViewDetail});
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.imageList1;
			this.toolBar1.Location = new System.Drawing.Point(0, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(782, 28);
			this.toolBar1.TabIndex = 0;
			this.toolBar1.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			
			// tbtDateTree
			// 
			this.tbtDateTree.ImageIndex = 1;
			this.tbtDateTree.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbtDateTree.Text = "日期窗格";
			// 
			// tbtRefreshData
			// 
			this.tbtRefreshData.ImageIndex = 2;
			this.tbtRefreshData.Text = "刷新订单列表";
			// 
			// tbtSyncOrders
			// 
			this.tbtSyncOrders.ImageIndex = 3;
			this.tbtSyncOrders.Text = "同步订单状态";
			// 
			// tbtViewDetail
			// 
			this.tbtViewDetail.ImageIndex = 0;
			this.tbtViewDetail.Text = "查看订单详情";
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// trvDate
			// 
			this.trvDate.Dock = System.Windows.Forms.DockStyle.Left;
			this.trvDate.HideSelection = false;
			this.trvDate.ImageList = this.imageList2;
			this.trvDate.Location = new System.Drawing.Point(0, 28);
			this.trvDate.Name = "trvDate";
			this.trvDate.Size = new System.Drawing.Size(152, 498);
			this.trvDate.TabIndex = 2;
			this.trvDate.MouseDown += new System.Windows.Forms.MouseEventHandler(this.trvDate_MouseDown);
			this.trvDate.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.trvDate_AfterSelect);
			// 
			// imageList2
			// 
			this.imageList2.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
			this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(152, 28);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 498);
			this.splitter1.TabIndex = 3;
			this.splitter1.TabStop = false;
			// 
			// ctmTree
			// 
			this.ctmTree.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.tcmiRefresh});
			// 
			// tcmiRefresh
			// 
			this.tcmiRefresh.Index = 0;
			this.tcmiRefresh.Text = "刷新";
			this.tcmiRefresh.Click += new System.EventHandler(this.tcmiRefresh_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.dtgOrders);
			this.panel1.Controls.Add(this.panel2);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(155, 28);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(627, 498);
			this.panel1.TabIndex = 4;
			// 
			// dtgOrders
			// 
			this.dtgOrders.AllowNavigation = false;
			this.dtgOrders.DataMember = "";
			this.dtgOrders.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dtgOrders.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dtgOrders.Location = new System.Drawing.Point(0, 32);
			this.dtgOrders.Name = "dtgOrders";
			this.dtgOrders.ReadOnly = true;
			this.dtgOrders.Size = new System.Drawing.Size(627, 466);
			this.dtgOrders.TabIndex = 5;
			this.dtgOrders.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dtgOrders_MouseDown);
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.Azure;
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel2.Controls.Add(this.btnDataGridConfig);
			this.panel2.Controls.Add(this.cmbPayState);
			this.panel2.Controls.Add(this.lblPayStatus);
			this.panel2.Controls.Add(this.cmbOrderState);
			this.panel2.Controls.Add(this.lblOrderStatus);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(627, 32);
			this.panel2.TabIndex = 6;
			// 
			// btnDataGridConfig
			// 
			this.btnDataGridConfig.AdjustImageLocation = new System.Drawing.Point(0, 0);
			this.btnDataGridConfig.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnDataGridConfig.BtnShape = ShopReminder.Controls.XpButtons.emunType.BtnShape.Rectangle;
			this.btnDataGridConfig.BtnStyle = ShopReminder.Controls.XpButtons.emunType.XPStyle.OliveGreen;
			this.btnDataGridConfig.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnDataGridConfig.Location = new System.Drawing.Point(513, 3);
			this.btnDataGridConfig.Name = "btnDataGridConfig";
			this.btnDataGridConfig.Size = new System.Drawing.Size(104, 25);
			this.btnDataGridConfig.TabIndex = 20;
			this.btnDataGridConfig.Text = "显示选项";
			this.btnDataGridConfig.Click += new System.EventHandler(this.btnDataGridConfig_Click);
			// 
			// cmbPayState
			// 
			this.cmbPayState.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbPayState.Location = new System.Drawing.Point(338, 6);
			this.cmbPayState.Name = "cmbPayState";
			this.cmbPayState.Size = new System.Drawing.Size(121, 20);
			this.cmbPayState.TabIndex = 3;
			this.cmbPayState.SelectedIndexChanged += new System.EventHandler(this.cmbPayState_SelectedIndexChanged);
			// 
			// lblPayStatus
			// 
			this.lblPayStatus.Location = new System.Drawing.Point(234, 9);
			this.lblPayStatus.Name = "lblPayStatus";
			this.lblPayStatus.Size = new System.Drawing.Size(98, 16);
			this.lblPayStatus.TabIndex = 2;
			this.lblPayStatus.Text = "支付状态：";
			this.lblPayStatus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cmbOrderState
			// 
			this.cmbOrderState.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbOrderState.Location = new System.Drawing.Point(103, 6);
			this.cmbOrderState.Name = "cmbOrderState";
			this.cmbOrderState.Size = new System.Drawing.Size(121, 20);
			this.cmbOrderState.TabIndex = 1;
			this.cmbOrderState.SelectedIndexChanged += new System.EventHandler(this.cmbOrderState_SelectedIndexChanged);
			// 
			// lblOrderStatus
			// 
			this.lblOrderStatus.Location = new System.Drawing.Point(7, 9);
			this.lblOrderStatus.Name = "lblOrderStatus";
			this.lblOrderStatus.Size = new System.Drawing.Size(88, 16);
			this.lblOrderStatus.TabIndex = 0;
			this.lblOrderStatus.Text = "订单状态：";
			this.lblOrderStatus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// ctmDataGrid
			// 
			this.ctmDataGrid.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.cmiViewDetail});
			// 
			// cmiViewDetail
			// 
			this.cmiViewDetail.Index = 0;
			this.cmiViewDetail.Text = "查看订单详情";
			this.cmiViewDetail.Click += new System.EventHandler(this.cmiViewDetail_Click);
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(782, 526);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.trvDate);
			this.Controls.Add(this.toolBar1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "订单通知记录";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dtgOrders)).EndInit();
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Each combo gets the "all" entry first, then one localized entry per enum value.
		/// FilterOrders receives each entry's Value and treats -1 as no condition.
		/// </summary>
		private void MainForm_Load(object sender, System.EventArgs e)
		{
			this.InitTreeMonth(null);
			this.cmbOrderState.Items.Add(EnumObjectHelper.GetAllStateEnumObject());
			foreach (OrderStateType ordState in Enum.GetValues(typeof(OrderStateType)))
			{
				this.cmbOrderState.Items.Add(new EnumObject((int)ordState, 
					Context.Current.GetResString("OrderStateType." + ordState.ToString())));
			}
			this.cmbOrderState.SelectedIndex = 0;
			this.cmbPayState.Items.Add(EnumObjectHelper.GetAllStateEnumObject());
			foreach (PaymentStateType payState in Enum.GetValues(typeof(PaymentStateType)))
			{
				this.cmbPayState.Items.Add(new EnumObject((int)payState, 
					Context.Current.GetResString("PaymentStateType." + payState.ToString())));
			}
			this.cmbPayState.SelectedIndex = 0;
			this.SetActionControlState();
		}

		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		/// <summary>
		/// Selecting the root only updates control state. A month node gets its day children the
		/// first time it is selected, and the date is then loaded.
		/// </summary>
		private void trvDate_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if (e.Node.Tag != null && e.Node.Tag.ToString().Length >= 6)
			{
				if (e.Node.Tag.ToString().Length == 6 && e.Node.Nodes.Count == 0)
				{
					this.InitTreeMonthDay(e.Node);
				}
				this.LoadOrdersProgress(e.Node.Tag.ToString());
			}
			this.SetActionControlState();
		}

		#region 事件响应

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if (e.Button == tbtViewDetail)
			{
				if (dtgOrders.DataSource != null && dtgOrders.CurrentRowIndex >= 0)
				{
					this.ShowSelectedOrder();
				}
				else
				{
					MessageBox.Show(Context.Current.GetResString("SelectOrderFirst"));
				}
			}
			else if (e.Button == tbtDateTree)
			{
				// The toggle button's Pushed state hides the tree, and a second click shows it
				// again.
				this.trvDate.Visible = !tbtDateTree.Pushed;
			}
			else if (e.Button == tbtRefreshData)
			{
				if (this._curShowDate.Length >= 6)
				{
					this.LoadOrdersProgress(_curShowDate);
				}
			}
			else if (e.Button == tbtSyncOrders)
			{
				if (this._curShowDate.Length >= 6)
				{
					this.SyncOrders(_curShowDate);
				}
			}
		}

		/// <summary>
		/// Selecting the root, which has no parent, rebuilds the month list. A month node rebuilds
		/// its day list and reloads, and a day node only reloads. Children are cleared before each
		/// rebuild because the Init methods only add nodes.
		/// </summary>
		private void tcmiRefresh_Click(object sender, System.EventArgs e)
		{
			if (trvDate.SelectedNode.Parent == null)
			{
				//month-list-node
				this.trvDate.SelectedNode.Nodes.Clear();
				InitTreeMonth(trvDate.SelectedNode);
			}
			else
			{
				if (trvDate.SelectedNode.Tag != null)
				{
					if (trvDate.SelectedNode.Tag.ToString().Length == 6)
					{
						this.trvDate.SelectedNode.Nodes.Clear();
						this.InitTreeMonthDay(trvDate.SelectedNode);
						this.LoadOrdersProgress(trvDate.SelectedNode.Tag.ToString());
					}
					else if (this.trvDate.SelectedNode.Tag.ToString().Length == 8)
					{
						this.LoadOrdersProgress(trvDate.SelectedNode.Tag.ToString());
					}
				}
			}
		}

		private void trvDate_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The menu opens only when the right click lands on the already selected node. A right
			// click does not change the selection, so the menu's actions always match the node the
			// user sees selected.
			if (e.Button == MouseButtons.Right && trvDate.SelectedNode != null
				&& trvDate.GetNodeAt(e.X, e.Y) == trvDate.SelectedNode)
			{
				ctmTree.Show(trvDate, new System.Drawing.Point(e.X, e.Y));
			}
		}

		/// <summary>
		/// With orderState 2 and payState 1 the filter becomes "ordstate=2 and  ifsk=1", and with
		/// both values -1 it is "", which clears the filter. Setting DataSource again rebinds the
		/// grid to the filtered view.
		/// </summary>
		private void FilterOrders(int orderState, int payState)
		{
			if (_showOrderControl.OrderCount > 0)
			{
				string rowFilter = "";
				if (orderState != -1)
				{
					rowFilter = "ordstate=" + orderState;
				}
				if (payState != -1)
				{
					rowFilter += (rowFilter != "" ? " and " : "");
					rowFilter += " ifsk=" + payState;
				}
				this._showOrderControl.Orders.order.DefaultView.RowFilter = rowFilter;
				dtgOrders.DataSource = this._showOrderControl.Orders.order.DefaultView;
			}
		}

		private void cmbOrderState_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.cmbOrderState.SelectedIndex >= 0 && this.cmbPayState.SelectedIndex >= 0)
			{
				this.FilterOrders(((EnumObject)cmbOrderState.Items[this.cmbOrderState.SelectedIndex]).Value
					, ((EnumObject)cmbPayState.Items[this.cmbPayState.SelectedIndex]).Value);
			}
		}

		private void cmbPayState_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.cmbOrderState.SelectedIndex >= 0 && this.cmbPayState.SelectedIndex >= 0)
			{
				this.FilterOrders(((EnumObject)cmbOrderState.Items[this.cmbOrderState.SelectedIndex]).Value
					, ((EnumObject)cmbPayState.Items[this.cmbPayState.SelectedIndex]).Value);
			}
		}

		private void cmiViewDetail_Click(object sender, System.EventArgs e)
		{
			this.ShowSelectedOrder();
		}

		/// <summary>
		/// dtgOrders_MouseDown records the press time and the hit test of a left press.
		/// TextBox_MouseDown treats a second press inside a cell editor within the system
		/// double-click time as a double click on that row.
		/// </summary>
		private DateTime gridMouseDownTime = DateTime.Now;
		DataGrid.HitTestInfo lastHti = null;
		private void TextBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The method moves the binding position to the recorded row, clears other selections
			// and selects that row before ShowSelectedOrder reads the current row. Without this
			// step another row could open. lastHti is null after a right press, so a right click
			// never qualifies.
			if (e.Button == MouseButtons.Left && lastHti != null && DateTime.Now < gridMouseDownTime.AddMilliseconds(SystemInformation.DoubleClickTime))
			{
				this.BindingContext[this.dtgOrders.DataSource].Position = lastHti.Row;
				ControlHelper.ClearDataGridSelection(this.dtgOrders, this.BindingContext[this.dtgOrders.DataSource].Count);
				this.dtgOrders.Select(lastHti.Row);
				this.ShowSelectedOrder();
			}
		}

		private void dtgOrders_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			gridMouseDownTime = DateTime.Now;
			lastHti = null;
			// A right click on a cell moves the binding position and selects that row before the
			// menu opens, so View Detail opens that row. Right clicks on headers or empty space do
			// nothing.
			if (e.Button == MouseButtons.Right)
			{
				DataGrid.HitTestInfo hti = dtgOrders.HitTest(e.X, e.Y);
				if (hti.Type == DataGrid.HitTestType.Cell)
				{
					this.BindingContext[this.dtgOrders.DataSource].Position = hti.Row;
					ControlHelper.ClearDataGridSelection(this.dtgOrders, this.BindingContext[this.dtgOrders.DataSource].Count);
					this.dtgOrders.Select(hti.Row);
					this.ctmDataGrid.Show(this.dtgOrders, new Point(e.X, e.Y));
				}
			}
			else if (e.Button == MouseButtons.Left)
			{
				lastHti = dtgOrders.HitTest(e.X, e.Y);
			}
		}

		/// <summary>
		/// Loads the current and default configs for the column dialog. On OK the new config is
		/// saved and applied to the grid at once; on cancel nothing changes.
		/// </summary>
		private void btnDataGridConfig_Click(object sender, System.EventArgs e)
		{
			dataConfig currentDc = SysConfig.LoadDataConfig();
			dataConfig defaultDc = SysConfig.LoadDefaultDataConfig();
			ColumnConfigForm ccf = new ColumnConfigForm(currentDc, defaultDc, "order");
			if (DialogResult.OK == ccf.ShowDialog())
			{
				SysConfig.SaveDataConfig(ccf.ConfigData);
				this.SetDataGridStyle(ccf.ConfigData);
			}
			ccf.Dispose();
		}
		#endregion
	}
}
