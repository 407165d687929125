/*
 * Shows one or more orders one at a time in a fixed dialog. The constructor hands the orders to an
 * OrderControl, and InitData selects index 0. Each navigation click moves _curIndex and calls
 * BindOrder, which fills the item grid and the labels by matching column names to label names. Two
 * buttons run remote operations behind a ProgressForm dialog. One opens the shop's order admin
 * page in a browser using a session token. The other fetches the current order again, shows only
 * that order, sets OrderChanged and writes the order into its local .dat file.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Web;

using ShopLib;
using ShopLib.Config;
using ShopLib.Util;
using ShopLib.Operation;
using ShopUI;
using ZenvaDor;
using ZenvaDor.Schema;

using ShopReminder.Components;
using ShopReminder.Controls.XpButtons;

namespace ShopReminder
{
	public class OrderForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.DataGrid dataGrid1;
		private System.Windows.Forms.ImageList imageList1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label name;
		private System.Windows.Forms.Label tel;
		private System.Windows.Forms.Label province;
		private System.Windows.Forms.Label addr;
		private System.Windows.Forms.Label email;
		private System.Windows.Forms.Label mobile;
		private System.Windows.Forms.Label zip;
		private System.Windows.Forms.Label message;
		private System.Windows.Forms.Label sendtimevalue;
		private MyXPButton btnLast;
		private MyXPButton btnNext;
		private MyXPButton btnPrev;
		private MyXPButton btnFirst;
		private System.Windows.Forms.Label lblNavStatus;
		private System.Windows.Forms.Label lblOrderState;
		private System.Windows.Forms.Label buyerinfo_zip;
		private System.Windows.Forms.Label buyerinfo_email;
		private System.Windows.Forms.Label buyerinfo_user;
		private System.Windows.Forms.Label buyerinfo_mobile;
		private System.Windows.Forms.Label buyerinfo_tel;
		private System.Windows.Forms.Label buyerinfo_name;
		private System.Windows.Forms.Label memo;
		private System.Windows.Forms.Label invoiceform;
		private System.Windows.Forms.Label paymoney;
		private System.Windows.Forms.Label paymentrate;
		private System.Windows.Forms.Label total_amount;
		private System.Windows.Forms.Label freight;
		private System.Windows.Forms.Label item_amount;
		private System.Windows.Forms.Label ordertimevalue;
		private System.Windows.Forms.Label ifinvoicename;
		private System.Windows.Forms.Label paycur;
		private System.Windows.Forms.Label ptypename;
		private System.Windows.Forms.Label weight;
		private System.Windows.Forms.Label ttypename;
		private System.Windows.Forms.Label areaname;
		private System.Windows.Forms.Label orderid;
		private System.Windows.Forms.GroupBox groupBox1;
		private MyXPButton btnAdminOrder;
		private MyXPButton btnGetNewInfo;

		/// <summary>
		/// Holds the orders for the whole lifetime of the form; every count, row lookup and
		/// per-index dataset comes from here.
		/// </summary>
		private OrderControl _orderControl = new OrderControl();
		/// <summary>
		/// Zero-based index of the order on screen, or -1 when none is selected; SetNavStatus turns
		/// -1 into a displayed position of 0.
		/// </summary>
		private int _curIndex = -1;
		private System.Windows.Forms.Label lbl_sendtimevalue;
		private System.Windows.Forms.Label lbl_zip;
		private System.Windows.Forms.Label lbl_mobile;
		private System.Windows.Forms.Label lbl_email;
		private System.Windows.Forms.Label lbl_addr;
		private System.Windows.Forms.Label lbl_province;
		private System.Windows.Forms.Label lbl_tel;
		private System.Windows.Forms.Label lbl_name;
		private System.Windows.Forms.Label lbl_buyerinfo_zip;
		private System.Windows.Forms.Label lbl_buyerinfo_email;
		private System.Windows.Forms.Label lbl_buyerinfo_user;
		private System.Windows.Forms.Label lbl_message;
		private System.Windows.Forms.Label lbl_memo;
		private System.Windows.Forms.Label lbl_buyerinfo_mobile;
		private System.Windows.Forms.Label lbl_buyerinfo_tel;
		private System.Windows.Forms.Label lbl_buyerinfo_name;
		private System.Windows.Forms.Label lbl_invoiceform;
		private System.Windows.Forms.Label lbl_paymoney;
		private System.Windows.Forms.Label lbl_paymentrate;
		private System.Windows.Forms.Label lbl_total_amount;
		private System.Windows.Forms.Label lbl_freight;
		private System.Windows.Forms.Label lbl_item_amount;
		private System.Windows.Forms.Label lbl_ifinvoicename;
		private System.Windows.Forms.Label lbl_paycur;
		private System.Windows.Forms.Label lbl_ptypename;
		private System.Windows.Forms.Label lbl_weight;
		private System.Windows.Forms.Label lbl_ttypename;
		private System.Windows.Forms.Label lbl_areaname;
		private System.Windows.Forms.Label lbl_ordertimevalue;
		private System.Windows.Forms.Label lbl_orderid;

        /// <summary>
        /// Set only after a successful refresh in btnGetNewInfo_Click, and read by callers through
        /// OrderChanged.
        /// </summary>
        private bool _orderChanged = false;
        /// <summary>
        /// When true, BindOrder never makes btnGetNewInfo visible, so it keeps the hidden state the
        /// designer gives it.
        /// </summary>
        private bool _viewNewOrder = false;

		public OrderForm(orders orders,bool viewNewOrder)
		{
            _viewNewOrder = viewNewOrder;
			this._orderControl.Push(orders);
			this._orderControl.InitOrderDataSet(orders);
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
			// The four navigation buttons use ImageIndex 0 to 3 of imageList1.
			ShopUI.ControlHelper.FillBlankImages(this.imageList1, 4);

			// Must run after InitializeComponent, because it sets properties of the buttons and
			// the status label that InitializeComponent creates.
			SetNavStatus();
			
			InitData();

			// Resource strings replace the designer's default captions, so they must be assigned
			// after InitializeComponent.
			this.btnAdminOrder.Text = Context.Current.GetResString("OrderForm.btnAdminOrder.Text");
			this.btnGetNewInfo.Text = Context.Current.GetResString("OrderForm.btnGetNewInfo.Text");
			this.groupBox1.Text = Context.Current.GetResString("OrderForm.groupBox1.Text");
			this.groupBox2.Text = Context.Current.GetResString("OrderForm.groupBox2.Text");
			this.groupBox3.Text = Context.Current.GetResString("OrderForm.groupBox3.Text");
			this.btnFirst.Text = Context.Current.GetResString("OrderForm.btnFirst.Text");
			this.btnPrev.Text = Context.Current.GetResString("OrderForm.btnPrev.Text");
			this.btnNext.Text = Context.Current.GetResString("OrderForm.btnNext.Text");
			this.btnLast.Text = Context.Current.GetResString("OrderForm.btnLast.Text"); 
		}

        public bool OrderChanged{get{return _orderChanged;}}

		private void InitData()
		{
			// With no orders, _curIndex stays -1 and nothing is bound, so the labels keep their
			// designer text and both action buttons stay disabled.
			if (this._orderControl.OrderCount > 0)
			{
				_curIndex = 0;
				BindOrder();
			}
		}

		private void SetNavStatus()
		{
			int orderCount = this._orderControl.OrderCount;

			// Example: with 3 orders and _curIndex 0, curNo is 1, so First and Prev are disabled,
			// Next and Last are enabled, and the label reads "1/3". With no orders, every button
			// is disabled and the label reads "0/0".
			int curNo = _curIndex > -1 ? _curIndex + 1 : 0;

			this.btnFirst.Enabled = orderCount > 0 && curNo != 1;
			this.btnPrev.Enabled = orderCount > 0 && curNo > 1;
			this.btnNext.Enabled = orderCount > 0 && curNo < orderCount;
			this.btnLast.Enabled = orderCount > 0 && curNo != orderCount;

			this.lblNavStatus.Text = curNo.ToString() + "/" + orderCount.ToString();
		}

		private void SetButtonState()
		{ 
		}

		private void SetOrderState()
		{
		}

		private void BindOrder()
		{
			this.SetNavStatus();

			orders order;
			// With a single order the whole dataset is bound as is; otherwise the control builds a
			// dataset for _curIndex.
			if (this._orderControl.OrderCount == 1)
			{
				order = this._orderControl.Orders;
			}
			else
			{
				order = this._orderControl.CloneOrdersByOrderIndex(_curIndex);
			}

			dataConfig dc = SysConfig.LoadDataConfig();

			// The grid style is built only on the first bind; later binds reuse it even though
			// dataConfig is loaded again each time.
			if (this.dataGrid1.TableStyles.Count == 0)
			{
				SetDataGridStyle(dc);
			}

			// Binds the orderitem table by name, which must match the table style's MappingName of
			// "orderitem".
			dataGrid1.DataSource = order.orderitem;

			if (order.order.Rows.Count > 0)
			{
				orders.orderRow row = (orders.orderRow)order.order.Rows[0];
				BindRow(row, "", dc);

				this.lblOrderState.Text = Context.Current.GetResString("OrderForm.lblOrderState.Text") + row.ordstatename
					+ " [" + row.paystatename + "]";
				// The label auto-sizes to its text, gets 2 extra pixels, and is right-aligned 17
				// px from the panel's right edge. Example: panel width 608 and text width 150 give
				// width 152 and Left 608-152-17=439.
				this.lblOrderState.AutoSize = true;
				this.lblOrderState.Width = this.lblOrderState.Width + 2;
				this.lblOrderState.Left = this.panel1.Width - this.lblOrderState.Width - 17;

				this.btnAdminOrder.Enabled = true;
				this.btnGetNewInfo.Enabled = true;
				if(!_viewNewOrder)
				{
					this.btnGetNewInfo.Visible = true;
				}
			}

			// The "buyerinfo_" prefix sends a column such as tel to the label buyerinfo_tel and
			// its caption to lbl_buyerinfo_tel.
			if (order.buyerinfo.Rows.Count > 0)
			{
				BindRow(order.buyerinfo.Rows[0], "buyerinfo_", dc);
			}
		}

		/// <summary>
		/// For each column, the value goes to the label named prefix+column and the caption to
		/// "lbl_"+prefix+column. A column with no value label is skipped entirely, caption
		/// included. The caption resource id is "order.&lt;column&gt;" for the order table and
		/// "order.&lt;table&gt;.&lt;column&gt;" for any other table, for example
		/// "order.buyerinfo.tel".
		/// </summary>
		private void BindRow(DataRow row, string labelPrefix, dataConfig dc)
		{
			foreach (DataColumn col in row.Table.Columns)
			{
				Label labelControl = this.GetLabelByID(labelPrefix + col.ColumnName);
				if (labelControl != null)
				{
					Label labelLabelControl = this.GetLabelByID("lbl_"+ labelPrefix + col.ColumnName);
					if (labelLabelControl != null)
					{
						string resid = "order";
						if (row.Table.TableName != "order")
						{
							resid += "." + row.Table.TableName;
						}
						resid += "." + col.ColumnName;

						labelLabelControl.Text = Context.Current.GetResString(resid) + Context.Current.GetResString("LabelDelimiter");

						// Drops a leading "consignee " (10 chars) or "buyer " (6 chars) from the
						// resolved caption. The two checks run in sequence, so text that starts
						// with both loses both.
						if (labelLabelControl.Text.StartsWith("consignee "))
						{
							labelLabelControl.Text = labelLabelControl.Text.Substring(10, labelLabelControl.Text.Length - 10);
						}

						if (labelLabelControl.Text.StartsWith("buyer "))
						{
                            labelLabelControl.Text = labelLabelControl.Text.Substring(6, labelLabelControl.Text.Length - 6);
						}
					}

					// The format is always looked up in the "order" table config, including for
					// buyerinfo rows.
					string format = GetColumnFormat(dc, "order", col.ColumnName);
					// DBNull becomes an empty string, so value is never null here. Only DateTime,
					// decimal and double values use a non-empty format; everything else uses
					// ToString.
					object value = row.IsNull(col) ? "" : row[col];
					if(value != null)
					{
						if (value is DateTime)
						{
							labelControl.Text = format != "" ? ((DateTime)value).ToString(format) : value.ToString();
						}
						else if (value is decimal)
						{
							labelControl.Text = format != "" ? ((decimal)value).ToString(format) : value.ToString(); 
						}
						else if (value is double)
						{
							labelControl.Text = format != "" ? ((double)value).ToString(format) : value.ToString(); 
						}
						else
						{
							labelControl.Text = value.ToString();
						}
					}
				}
			}
		}
		/// <summary>
		/// Searches only the labels that sit directly inside a GroupBox on panel1 and returns the
		/// first name match, or null. Labels placed straight on panel1, such as lblNavStatus and
		/// lblOrderState, are never found.
		/// </summary>
		private Label GetLabelByID(string id)
		{
			foreach (Control control in this.panel1.Controls)
			{
				if (control is GroupBox)
				{
					foreach (Control childControl in control.Controls)
					{
						if (childControl is Label)
						{
							if (childControl.Name == id)
								return (Label)childControl;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Takes the first tableConfig row whose name matches, then scans its columnConfig children
		/// through the "tableConfig_columnConfig" relation. Returns the first matching format, or
		/// "" when no column matches. If no table row matches, tableRow stays null and the
		/// GetChildRows call throws.
		/// </summary>
		private string GetColumnFormat(dataConfig dc, string table, string column)
		{
			dataConfig.tableConfigRow tableRow = null;
			foreach (dataConfig.tableConfigRow row in dc.tableConfig.Rows)
			{
				if (row.tableName == table)
				{
					tableRow = row;
					break;
				}
			}

			dataConfig.columnConfigRow[] rows = (dataConfig.columnConfigRow[])tableRow.GetChildRows(dc.Relations["tableConfig_columnConfig"]); 
			foreach (dataConfig.columnConfigRow row in rows )
			{
				if (row.columnName == column)
					return row.format;
			}

			return "";
		}

		/// <summary>
		/// Adds one text column for each visible columnConfig row of the "orderItem" config, in
		/// relation order. A width of 0 keeps the default width, and an empty format leaves the
		/// column unformatted.
		/// </summary>
		private void SetDataGridStyle(dataConfig dc)
		{
			dataConfig.tableConfigRow tableRow = null;
			foreach (dataConfig.tableConfigRow row in dc.tableConfig.Rows)
			{
				if (row.tableName == "orderItem")
				{
					tableRow = row;
					break;
				}
			}

			DataGridTableStyle tableStyle = new DataGridTableStyle();
			tableStyle.MappingName = "orderitem";

			dataConfig.columnConfigRow[] rows = (dataConfig.columnConfigRow[])tableRow.GetChildRows(dc.Relations["tableConfig_columnConfig"]); 
			foreach (dataConfig.columnConfigRow row in rows )
			{
				if (row.visible)
				{
					DataGridTextBoxColumn col = new DataGridTextBoxColumn();
					col.MappingName = row.columnName;
					col.HeaderText = Context.Current.GetResString("orderitem." + row.columnName);
					if (row.width != 0)
						col.Width = row.width;

					if (row.format != "")
						col.Format = row.format;

					tableStyle.GridColumnStyles.Add(col);
				}
			}

			this.dataGrid1.TableStyles.Add(tableStyle);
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

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OrderForm));
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnLast = new MyXPButton();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.btnNext = new MyXPButton();
			this.btnPrev = new MyXPButton();
			this.btnFirst = new MyXPButton();
			this.lblNavStatus = new System.Windows.Forms.Label();
			this.lblOrderState = new System.Windows.Forms.Label();
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.sendtimevalue = new System.Windows.Forms.Label();
			this.zip = new System.Windows.Forms.Label();
			this.mobile = new System.Windows.Forms.Label();
			this.email = new System.Windows.Forms.Label();
			this.addr = new System.Windows.Forms.Label();
			this.province = new System.Windows.Forms.Label();
			this.tel = new System.Windows.Forms.Label();
			this.name = new System.Windows.Forms.Label();
			this.lbl_sendtimevalue = new System.Windows.Forms.Label();
			this.lbl_zip = new System.Windows.Forms.Label();
			this.lbl_mobile = new System.Windows.Forms.Label();
			this.lbl_email = new System.Windows.Forms.Label();
			this.lbl_addr = new System.Windows.Forms.Label();
			this.lbl_province = new System.Windows.Forms.Label();
			this.lbl_tel = new System.Windows.Forms.Label();
			this.lbl_name = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.buyerinfo_zip = new System.Windows.Forms.Label();
			this.buyerinfo_email = new System.Windows.Forms.Label();
			this.buyerinfo_user = new System.Windows.Forms.Label();
			this.message = new System.Windows.Forms.Label();
			this.memo = new System.Windows.Forms.Label();
			this.buyerinfo_mobile = new System.Windows.Forms.Label();
			this.buyerinfo_tel = new System.Windows.Forms.Label();
			this.buyerinfo_name = new System.Windows.Forms.Label();
			this.lbl_buyerinfo_zip = new System.Windows.Forms.Label();
			this.lbl_buyerinfo_email = new System.Windows.Forms.Label();
			this.lbl_buyerinfo_user = new System.Windows.Forms.Label();
			this.lbl_message = new System.Windows.Forms.Label();
			this.lbl_memo = new System.Windows.Forms.Label();
			this.lbl_buyerinfo_mobile = new System.Windows.Forms.Label();
			this.lbl_buyerinfo_tel = new System.Windows.Forms.Label();
			this.lbl_buyerinfo_name = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.invoiceform = new System.Windows.Forms.Label();
			this.paymoney = new System.Windows.Forms.Label();
			this.paymentrate = new System.Windows.Forms.Label();
			this.total_amount = new System.Windows.Forms.Label();
			this.freight = new System.Windows.Forms.Label();
			this.item_amount = new System.Windows.Forms.Label();
			this.ordertimevalue = new System.Windows.Forms.Label();
			this.ifinvoicename = new System.Windows.Forms.Label();
			this.paycur = new System.Windows.Forms.Label();
			this.ptypename = new System.Windows.Forms.Label();
			this.weight = new System.Windows.Forms.Label();
			this.ttypename = new System.Windows.Forms.Label();
			this.areaname = new System.Windows.Forms.Label();
			this.orderid = new System.Windows.Forms.Label();
			this.lbl_invoiceform = new System.Windows.Forms.Label();
			this.lbl_paymoney = new System.Windows.Forms.Label();
			this.lbl_paymentrate = new System.Windows.Forms.Label();
			this.lbl_total_amount = new System.Windows.Forms.Label();
			this.lbl_freight = new System.Windows.Forms.Label();
			this.lbl_item_amount = new System.Windows.Forms.Label();
			this.lbl_ifinvoicename = new System.Windows.Forms.Label();
			this.lbl_paycur = new System.Windows.Forms.Label();
			this.lbl_ptypename = new System.Windows.Forms.Label();
			this.lbl_weight = new System.Windows.Forms.Label();
			this.lbl_ttypename = new System.Windows.Forms.Label();
			this.lbl_areaname = new System.Windows.Forms.Label();
			this.lbl_ordertimevalue = new System.Windows.Forms.Label();
			this.lbl_orderid = new System.Windows.Forms.Label();
			this.btnAdminOrder = new MyXPButton();
			this.btnGetNewInfo = new MyXPButton();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.btnLast);
			this.panel1.Controls.Add(this.btnNext);
			this.panel1.Controls.Add(this.btnPrev);
			this.panel1.Controls.Add(this.btnFirst);
			this.panel1.Controls.Add(this.lblNavStatus);
			this.panel1.Controls.Add(this.lblOrderState);
			this.panel1.Controls.Add(this.dataGrid1);
			this.panel1.Controls.Add(this.groupBox3);
			this.panel1.Controls.Add(this.groupBox2);
			this.panel1.Controls.Add(this.groupBox1);
			this.panel1.Location = new System.Drawing.Point(8, 47);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(608, 576);
			this.panel1.TabIndex = 3;
			// 
			// btnLast
			// 
			this.btnLast.AdjustImageLocation = new System.Drawing.Point(0, 0);
			this.btnLast.BtnShape = ShopReminder.Controls.XpButtons.emunType.BtnShape.Rectangle;
			this.btnLast.BtnStyle = ShopReminder.Controls.XpButtons.emunType.XPStyle.Default;
			this.btnLast.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnLast.ImageIndex = 3;
			this.btnLast.ImageList = this.imageList1;
			this.btnLast.Location = new System.Drawing.Point(326, 7);
			this.btnLast.Name = "btnLast";
			this.btnLast.Size = new System.Drawing.Size(96, 23);
			this.btnLast.TabIndex = 16;
			this.btnLast.Text = "最后一个";
			this.btnLast.Click += new System.EventHandler(this.btnLast_Click);
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(32, 32);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// btnNext
			// 
			this.btnNext.AdjustImageLocation = new System.Drawing.Point(0, 0);
			this.btnNext.BtnShape = ShopReminder.Controls.XpButtons.emunType.BtnShape.Rectangle;
			this.btnNext.BtnStyle = ShopReminder.Controls.XpButtons.emunType.XPStyle.Default;
			this.btnNext.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnNext.ImageIndex = 2;
			this.btnNext.ImageList = this.imageList1;
			this.btnNext.Location = new System.Drawing.Point(236, 7);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(88, 23);
			this.btnNext.TabIndex = 15;
			this.btnNext.Text = "下一个";
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// btnPrev
			// 
			this.btnPrev.AdjustImageLocation = new System.Drawing.Point(0, 0);
			this.btnPrev.BtnShape = ShopReminder.Controls.XpButtons.emunType.BtnShape.Rectangle;
			this.btnPrev.BtnStyle = ShopReminder.Controls.XpButtons.emunType.XPStyle.Default;
			this.btnPrev.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnPrev.ImageIndex = 1;
			this.btnPrev.ImageList = this.imageList1;
			this.btnPrev.Location = new System.Drawing.Point(150, 7);
			this.btnPrev.Name = "btnPrev";
			this.btnPrev.Size = new System.Drawing.Size(84, 23);
			this.btnPrev.TabIndex = 14;
			this.btnPrev.Text = "上一个";
			this.btnPrev.Click += new System.EventHandler(this.btnPrev_Click);
			// 
			// btnFirst
			// 
			this.btnFirst.AdjustImageLocation = new System.Drawing.Point(0, 0);
			this.btnFirst.BtnShape = ShopReminder.Controls.XpButtons.emunType.BtnShape.Rectangle;
			this.btnFirst.BtnStyle = ShopReminder.Controls.XpButtons.emunType.XPStyle.Default;
			this.btnFirst.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnFirst.ImageIndex = 0;
			this.btnFirst.ImageList = this.imageList1;
			this.btnFirst.Location = new System.Drawing.Point(68, 7);
			this.btnFirst.Name = "btnFirst";
			this.btnFirst.Size = new System.Drawing.Size(80, 23);
			this.btnFirst.TabIndex = 13;
			this.btnFirst.Text = "第一个";
			this.btnFirst.Click += new System.EventHandler(this.btnFirst_Click);
			// 
			// lblNavStatus
			// 
			this.lblNavStatus.BackColor = System.Drawing.Color.CadetBlue;
			this.lblNavStatus.ForeColor = System.Drawing.Color.White;
			this.lblNavStatus.Location = new System.Drawing.Point(16, 9);
			this.lblNavStatus.Name = "lblNavStatus";
			this.lblNavStatus.Size = new System.Drawing.Size(48, 17);
			this.lblNavStatus.TabIndex = 8;
			this.lblNavStatus.Text = "1/3";
			this.lblNavStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblOrderState
			// 
			this.lblOrderState.BackColor = System.Drawing.Color.Orange;
			this.lblOrderState.ForeColor = System.Drawing.Color.White;
			this.lblOrderState.Location = new System.Drawing.Point(429, 9);
			this.lblOrderState.Name = "lblOrderState";
			this.lblOrderState.Size = new System.Drawing.Size(163, 17);
			this.lblOrderState.TabIndex = 7;
			this.lblOrderState.Text = "订单状态：未确认 [未付款]";
			this.lblOrderState.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// dataGrid1
			// 
			this.dataGrid1.AlternatingBackColor = System.Drawing.Color.Lavender;
			this.dataGrid1.BackColor = System.Drawing.Color.WhiteSmoke;
			this.dataGrid1.BackgroundColor = System.Drawing.Color.LightGray;
			this.dataGrid1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.dataGrid1.CaptionBackColor = System.Drawing.Color.LightSteelBlue;
			this.dataGrid1.CaptionForeColor = System.Drawing.Color.MidnightBlue;
			this.dataGrid1.DataMember = "";
			this.dataGrid1.FlatMode = true;
			this.dataGrid1.Font = new System.Drawing.Font("Tahoma", 8F);
			this.dataGrid1.ForeColor = System.Drawing.Color.MidnightBlue;
			this.dataGrid1.GridLineColor = System.Drawing.Color.Gainsboro;
			this.dataGrid1.GridLineStyle = System.Windows.Forms.DataGridLineStyle.None;
			this.dataGrid1.HeaderBackColor = System.Drawing.Color.MidnightBlue;
			this.dataGrid1.HeaderFont = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.dataGrid1.HeaderForeColor = System.Drawing.Color.WhiteSmoke;
			this.dataGrid1.LinkColor = System.Drawing.Color.Teal;
			this.dataGrid1.Location = new System.Drawing.Point(14, 36);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.ParentRowsBackColor = System.Drawing.Color.Gainsboro;
			this.dataGrid1.ParentRowsForeColor = System.Drawing.Color.MidnightBlue;
			this.dataGrid1.ReadOnly = true;
			this.dataGrid1.SelectionBackColor = System.Drawing.Color.CadetBlue;
			this.dataGrid1.SelectionForeColor = System.Drawing.Color.WhiteSmoke;
			this.dataGrid1.Size = new System.Drawing.Size(578, 88);
			this.dataGrid1.TabIndex = 6;
			// 
			// groupBox3
			// 
			this.groupBox3.BackColor = System.Drawing.Color.WhiteSmoke;
			this.groupBox3.Controls.Add(this.sendtimevalue);
			this.groupBox3.Controls.Add(this.zip);
			this.groupBox3.Controls.Add(this.mobile);
			this.groupBox3.Controls.Add(this.email);
			this.groupBox3.Controls.Add(this.addr);
			this.groupBox3.Controls.Add(this.province);
			this.groupBox3.Controls.Add(this.tel);
			this.groupBox3.Controls.Add(this.name);
			this.groupBox3.Controls.Add(this.lbl_sendtimevalue);
			this.groupBox3.Controls.Add(this.lbl_zip);
			this.groupBox3.Controls.Add(this.lbl_mobile);
			this.groupBox3.Controls.Add(this.lbl_email);
			this.groupBox3.Controls.Add(this.lbl_addr);
			this.groupBox3.Controls.Add(this.lbl_province);
			this.groupBox3.Controls.Add(this.lbl_tel);
			this.groupBox3.Controls.Add(this.lbl_name);
			this.groupBox3.Location = new System.Drawing.Point(16, 456);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(576, 110);
			this.groupBox3.TabIndex = 5;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "收货人信息";
			// 
			// sendtimevalue
			// 
			this.sendtimevalue.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.sendtimevalue.Location = new System.Drawing.Point(392, 83);
			this.sendtimevalue.Name = "sendtimevalue";
			this.sendtimevalue.Size = new System.Drawing.Size(176, 16);
			this.sendtimevalue.TabIndex = 33;
			// 
			// zip
			// 
			this.zip.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.zip.Location = new System.Drawing.Point(392, 63);
			this.zip.Name = "zip";
			this.zip.Size = new System.Drawing.Size(176, 16);
			this.zip.TabIndex = 32;
			// 
			// mobile
			// 
			this.mobile.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.mobile.Location = new System.Drawing.Point(392, 42);
			this.mobile.Name = "mobile";
			this.mobile.Size = new System.Drawing.Size(176, 16);
			this.mobile.TabIndex = 31;
			// 
			// email
			// 
			this.email.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.email.Location = new System.Drawing.Point(392, 21);
			this.email.Name = "email";
			this.email.Size = new System.Drawing.Size(176, 16);
			this.email.TabIndex = 30;
			// 
			// addr
			// 
			this.addr.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.addr.Location = new System.Drawing.Point(112, 84);
			this.addr.Name = "addr";
			this.addr.Size = new System.Drawing.Size(176, 16);
			this.addr.TabIndex = 29;
			// 
			// province
			// 
			this.province.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.province.Location = new System.Drawing.Point(112, 63);
			this.province.Name = "province";
			this.province.Size = new System.Drawing.Size(176, 16);
			this.province.TabIndex = 28;
			// 
			// tel
			// 
			this.tel.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.tel.Location = new System.Drawing.Point(112, 41);
			this.tel.Name = "tel";
			this.tel.Size = new System.Drawing.Size(176, 16);
			this.tel.TabIndex = 27;
			// 
			// name
			// 
			this.name.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.name.Location = new System.Drawing.Point(112, 23);
			this.name.Name = "name";
			this.name.Size = new System.Drawing.Size(176, 16);
			this.name.TabIndex = 26;
			// 
			// lbl_sendtimevalue
			// 
			this.lbl_sendtimevalue.Location = new System.Drawing.Point(296, 83);
			this.lbl_sendtimevalue.Name = "lbl_sendtimevalue";
			this.lbl_sendtimevalue.Size = new System.Drawing.Size(96, 16);
			this.lbl_sendtimevalue.TabIndex = 24;
			this.lbl_sendtimevalue.Text = "送货时间：";
			this.lbl_sendtimevalue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_zip
			// 
			this.lbl_zip.Location = new System.Drawing.Point(296, 63);
			this.lbl_zip.Name = "lbl_zip";
			this.lbl_zip.Size = new System.Drawing.Size(96, 16);
			this.lbl_zip.TabIndex = 23;
			this.lbl_zip.Text = "邮政编码：";
			this.lbl_zip.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_mobile
			// 
			this.lbl_mobile.Location = new System.Drawing.Point(295, 41);
			this.lbl_mobile.Name = "lbl_mobile";
			this.lbl_mobile.Size = new System.Drawing.Size(96, 16);
			this.lbl_mobile.TabIndex = 22;
			this.lbl_mobile.Text = "联系手机：";
			this.lbl_mobile.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_email
			// 
			this.lbl_email.Location = new System.Drawing.Point(296, 21);
			this.lbl_email.Name = "lbl_email";
			this.lbl_email.Size = new System.Drawing.Size(96, 16);
			this.lbl_email.TabIndex = 21;
			this.lbl_email.Text = "Email地址：";
			this.lbl_email.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_addr
			// 
			this.lbl_addr.Location = new System.Drawing.Point(8, 83);
			this.lbl_addr.Name = "lbl_addr";
			this.lbl_addr.Size = new System.Drawing.Size(104, 16);
			this.lbl_addr.TabIndex = 19;
			this.lbl_addr.Text = "收货人地址：";
			this.lbl_addr.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_province
			// 
			this.lbl_province.Location = new System.Drawing.Point(8, 63);
			this.lbl_province.Name = "lbl_province";
			this.lbl_province.Size = new System.Drawing.Size(104, 16);
			this.lbl_province.TabIndex = 18;
			this.lbl_province.Text = "收货人地区：";
			this.lbl_province.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_tel
			// 
			this.lbl_tel.Location = new System.Drawing.Point(8, 41);
			this.lbl_tel.Name = "lbl_tel";
			this.lbl_tel.Size = new System.Drawing.Size(104, 16);
			this.lbl_tel.TabIndex = 17;
			this.lbl_tel.Text = "联系电话：";
			this.lbl_tel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_name
			// 
			this.lbl_name.Location = new System.Drawing.Point(8, 22);
			this.lbl_name.Name = "lbl_name";
			this.lbl_name.Size = new System.Drawing.Size(104, 16);
			this.lbl_name.TabIndex = 16;
			this.lbl_name.Text = "收货人姓名：";
			this.lbl_name.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// groupBox2
			// 
			this.groupBox2.BackColor = System.Drawing.Color.WhiteSmoke;
			this.groupBox2.Controls.Add(this.buyerinfo_zip);
			this.groupBox2.Controls.Add(this.buyerinfo_email);
			this.groupBox2.Controls.Add(this.buyerinfo_user);
			this.groupBox2.Controls.Add(this.message);
			this.groupBox2.Controls.Add(this.memo);
			this.groupBox2.Controls.Add(this.buyerinfo_mobile);
			this.groupBox2.Controls.Add(this.buyerinfo_tel);
			this.groupBox2.Controls.Add(this.buyerinfo_name);
			this.groupBox2.Controls.Add(this.lbl_buyerinfo_zip);
			this.groupBox2.Controls.Add(this.lbl_buyerinfo_email);
			this.groupBox2.Controls.Add(this.lbl_buyerinfo_user);
			this.groupBox2.Controls.Add(this.lbl_message);
			this.groupBox2.Controls.Add(this.lbl_memo);
			this.groupBox2.Controls.Add(this.lbl_buyerinfo_mobile);
			this.groupBox2.Controls.Add(this.lbl_buyerinfo_tel);
			this.groupBox2.Controls.Add(this.lbl_buyerinfo_name);
			this.groupBox2.Location = new System.Drawing.Point(16, 319);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(576, 130);
			this.groupBox2.TabIndex = 4;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "购货人信息";
			// 
			// buyerinfo_zip
			// 
			this.buyerinfo_zip.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.buyerinfo_zip.Location = new System.Drawing.Point(392, 64);
			this.buyerinfo_zip.Name = "buyerinfo_zip";
			this.buyerinfo_zip.Size = new System.Drawing.Size(176, 16);
			this.buyerinfo_zip.TabIndex = 28;
			// 
			// buyerinfo_email
			// 
			this.buyerinfo_email.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.buyerinfo_email.Location = new System.Drawing.Point(392, 42);
			this.buyerinfo_email.Name = "buyerinfo_email";
			this.buyerinfo_email.Size = new System.Drawing.Size(176, 16);
			this.buyerinfo_email.TabIndex = 27;
			// 
			// buyerinfo_user
			// 
			this.buyerinfo_user.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.buyerinfo_user.Location = new System.Drawing.Point(392, 22);
			this.buyerinfo_user.Name = "buyerinfo_user";
			this.buyerinfo_user.Size = new System.Drawing.Size(176, 16);
			this.buyerinfo_user.TabIndex = 26;
			// 
			// message
			// 
			this.message.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.message.Location = new System.Drawing.Point(112, 104);
			this.message.Name = "message";
			this.message.Size = new System.Drawing.Size(448, 16);
			this.message.TabIndex = 25;
			// 
			// memo
			// 
			this.memo.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.memo.Location = new System.Drawing.Point(112, 84);
			this.memo.Name = "memo";
			this.memo.Size = new System.Drawing.Size(448, 16);
			this.memo.TabIndex = 24;
			// 
			// buyerinfo_mobile
			// 
			this.buyerinfo_mobile.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.buyerinfo_mobile.Location = new System.Drawing.Point(112, 64);
			this.buyerinfo_mobile.Name = "buyerinfo_mobile";
			this.buyerinfo_mobile.Size = new System.Drawing.Size(176, 16);
			this.buyerinfo_mobile.TabIndex = 23;
			// 
			// buyerinfo_tel
			// 
			this.buyerinfo_tel.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.buyerinfo_tel.Location = new System.Drawing.Point(112, 42);
			this.buyerinfo_tel.Name = "buyerinfo_tel";
			this.buyerinfo_tel.Size = new System.Drawing.Size(176, 16);
			this.buyerinfo_tel.TabIndex = 22;
			// 
			// buyerinfo_name
			// 
			this.buyerinfo_name.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.buyerinfo_name.Location = new System.Drawing.Point(112, 22);
			this.buyerinfo_name.Name = "buyerinfo_name";
			this.buyerinfo_name.Size = new System.Drawing.Size(176, 16);
			this.buyerinfo_name.TabIndex = 21;
			// 
			// lbl_buyerinfo_zip
			// 
			this.lbl_buyerinfo_zip.Location = new System.Drawing.Point(295, 63);
			this.lbl_buyerinfo_zip.Name = "lbl_buyerinfo_zip";
			this.lbl_buyerinfo_zip.Size = new System.Drawing.Size(96, 16);
			this.lbl_buyerinfo_zip.TabIndex = 15;
			this.lbl_buyerinfo_zip.Text = "邮政编码：";
			this.lbl_buyerinfo_zip.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_buyerinfo_email
			// 
			this.lbl_buyerinfo_email.Location = new System.Drawing.Point(296, 42);
			this.lbl_buyerinfo_email.Name = "lbl_buyerinfo_email";
			this.lbl_buyerinfo_email.Size = new System.Drawing.Size(96, 16);
			this.lbl_buyerinfo_email.TabIndex = 14;
			this.lbl_buyerinfo_email.Text = "Email地址：";
			this.lbl_buyerinfo_email.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_buyerinfo_user
			// 
			this.lbl_buyerinfo_user.Location = new System.Drawing.Point(293, 22);
			this.lbl_buyerinfo_user.Name = "lbl_buyerinfo_user";
			this.lbl_buyerinfo_user.Size = new System.Drawing.Size(98, 16);
			this.lbl_buyerinfo_user.TabIndex = 13;
			this.lbl_buyerinfo_user.Text = "用户名：";
			this.lbl_buyerinfo_user.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_message
			// 
			this.lbl_message.Location = new System.Drawing.Point(8, 104);
			this.lbl_message.Name = "lbl_message";
			this.lbl_message.Size = new System.Drawing.Size(104, 16);
			this.lbl_message.TabIndex = 12;
			this.lbl_message.Text = "订单附言：";
			this.lbl_message.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_memo
			// 
			this.lbl_memo.Location = new System.Drawing.Point(8, 84);
			this.lbl_memo.Name = "lbl_memo";
			this.lbl_memo.Size = new System.Drawing.Size(104, 16);
			this.lbl_memo.TabIndex = 11;
			this.lbl_memo.Text = "订单备注：";
			this.lbl_memo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_buyerinfo_mobile
			// 
			this.lbl_buyerinfo_mobile.Location = new System.Drawing.Point(8, 63);
			this.lbl_buyerinfo_mobile.Name = "lbl_buyerinfo_mobile";
			this.lbl_buyerinfo_mobile.Size = new System.Drawing.Size(104, 16);
			this.lbl_buyerinfo_mobile.TabIndex = 10;
			this.lbl_buyerinfo_mobile.Text = "手机：";
			this.lbl_buyerinfo_mobile.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_buyerinfo_tel
			// 
			this.lbl_buyerinfo_tel.Location = new System.Drawing.Point(8, 42);
			this.lbl_buyerinfo_tel.Name = "lbl_buyerinfo_tel";
			this.lbl_buyerinfo_tel.Size = new System.Drawing.Size(104, 16);
			this.lbl_buyerinfo_tel.TabIndex = 9;
			this.lbl_buyerinfo_tel.Text = "联系电话：";
			this.lbl_buyerinfo_tel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_buyerinfo_name
			// 
			this.lbl_buyerinfo_name.Location = new System.Drawing.Point(8, 22);
			this.lbl_buyerinfo_name.Name = "lbl_buyerinfo_name";
			this.lbl_buyerinfo_name.Size = new System.Drawing.Size(104, 16);
			this.lbl_buyerinfo_name.TabIndex = 8;
			this.lbl_buyerinfo_name.Text = "购货人姓名：";
			this.lbl_buyerinfo_name.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// groupBox1
			// 
			this.groupBox1.BackColor = System.Drawing.Color.WhiteSmoke;
			this.groupBox1.Controls.Add(this.invoiceform);
			this.groupBox1.Controls.Add(this.paymoney);
			this.groupBox1.Controls.Add(this.paymentrate);
			this.groupBox1.Controls.Add(this.total_amount);
			this.groupBox1.Controls.Add(this.freight);
			this.groupBox1.Controls.Add(this.item_amount);
			this.groupBox1.Controls.Add(this.ordertimevalue);
			this.groupBox1.Controls.Add(this.ifinvoicename);
			this.groupBox1.Controls.Add(this.paycur);
			this.groupBox1.Controls.Add(this.ptypename);
			this.groupBox1.Controls.Add(this.weight);
			this.groupBox1.Controls.Add(this.ttypename);
			this.groupBox1.Controls.Add(this.areaname);
			this.groupBox1.Controls.Add(this.orderid);
			this.groupBox1.Controls.Add(this.lbl_invoiceform);
			this.groupBox1.Controls.Add(this.lbl_paymoney);
			this.groupBox1.Controls.Add(this.lbl_paymentrate);
			this.groupBox1.Controls.Add(this.lbl_total_amount);
			this.groupBox1.Controls.Add(this.lbl_freight);
			this.groupBox1.Controls.Add(this.lbl_item_amount);
			this.groupBox1.Controls.Add(this.lbl_ifinvoicename);
			this.groupBox1.Controls.Add(this.lbl_paycur);
			this.groupBox1.Controls.Add(this.lbl_ptypename);
			this.groupBox1.Controls.Add(this.lbl_weight);
			this.groupBox1.Controls.Add(this.lbl_ttypename);
			this.groupBox1.Controls.Add(this.lbl_areaname);
			this.groupBox1.Controls.Add(this.lbl_ordertimevalue);
			this.groupBox1.Controls.Add(this.lbl_orderid);
			this.groupBox1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.groupBox1.Location = new System.Drawing.Point(16, 135);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(576, 177);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "订单信息";
			// 
			// invoiceform
			// 
			this.invoiceform.BackColor = System.Drawing.Color.WhiteSmoke;
			this.invoiceform.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.invoiceform.Location = new System.Drawing.Point(392, 150);
			this.invoiceform.Name = "invoiceform";
			this.invoiceform.Size = new System.Drawing.Size(176, 16);
			this.invoiceform.TabIndex = 27;
			// 
			// paymoney
			// 
			this.paymoney.BackColor = System.Drawing.Color.WhiteSmoke;
			this.paymoney.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.paymoney.Location = new System.Drawing.Point(392, 129);
			this.paymoney.Name = "paymoney";
			this.paymoney.Size = new System.Drawing.Size(176, 16);
			this.paymoney.TabIndex = 26;
			// 
			// paymentrate
			// 
			this.paymentrate.BackColor = System.Drawing.Color.WhiteSmoke;
			this.paymentrate.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.paymentrate.Location = new System.Drawing.Point(392, 107);
			this.paymentrate.Name = "paymentrate";
			this.paymentrate.Size = new System.Drawing.Size(176, 16);
			this.paymentrate.TabIndex = 25;
			// 
			// total_amount
			// 
			this.total_amount.BackColor = System.Drawing.Color.WhiteSmoke;
			this.total_amount.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.total_amount.Location = new System.Drawing.Point(392, 85);
			this.total_amount.Name = "total_amount";
			this.total_amount.Size = new System.Drawing.Size(176, 16);
			this.total_amount.TabIndex = 24;
			// 
			// freight
			// 
			this.freight.BackColor = System.Drawing.Color.WhiteSmoke;
			this.freight.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.freight.Location = new System.Drawing.Point(392, 63);
			this.freight.Name = "freight";
			this.freight.Size = new System.Drawing.Size(176, 16);
			this.freight.TabIndex = 23;
			// 
			// item_amount
			// 
			this.item_amount.BackColor = System.Drawing.Color.WhiteSmoke;
			this.item_amount.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.item_amount.Location = new System.Drawing.Point(392, 41);
			this.item_amount.Name = "item_amount";
			this.item_amount.Size = new System.Drawing.Size(176, 16);
			this.item_amount.TabIndex = 22;
			// 
			// ordertimevalue
			// 
			this.ordertimevalue.BackColor = System.Drawing.Color.WhiteSmoke;
			this.ordertimevalue.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.ordertimevalue.Location = new System.Drawing.Point(392, 20);
			this.ordertimevalue.Name = "ordertimevalue";
			this.ordertimevalue.Size = new System.Drawing.Size(176, 16);
			this.ordertimevalue.TabIndex = 21;
			// 
			// ifinvoicename
			// 
			this.ifinvoicename.BackColor = System.Drawing.Color.WhiteSmoke;
			this.ifinvoicename.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.ifinvoicename.Location = new System.Drawing.Point(112, 151);
			this.ifinvoicename.Name = "ifinvoicename";
			this.ifinvoicename.Size = new System.Drawing.Size(176, 16);
			this.ifinvoicename.TabIndex = 20;
			// 
			// paycur
			// 
			this.paycur.BackColor = System.Drawing.Color.WhiteSmoke;
			this.paycur.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.paycur.Location = new System.Drawing.Point(112, 130);
			this.paycur.Name = "paycur";
			this.paycur.Size = new System.Drawing.Size(176, 16);
			this.paycur.TabIndex = 19;
			// 
			// ptypename
			// 
			this.ptypename.BackColor = System.Drawing.Color.WhiteSmoke;
			this.ptypename.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.ptypename.Location = new System.Drawing.Point(112, 107);
			this.ptypename.Name = "ptypename";
			this.ptypename.Size = new System.Drawing.Size(176, 16);
			this.ptypename.TabIndex = 18;
			// 
			// weight
			// 
			this.weight.BackColor = System.Drawing.Color.WhiteSmoke;
			this.weight.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.weight.Location = new System.Drawing.Point(112, 85);
			this.weight.Name = "weight";
			this.weight.Size = new System.Drawing.Size(176, 16);
			this.weight.TabIndex = 17;
			// 
			// ttypename
			// 
			this.ttypename.BackColor = System.Drawing.Color.WhiteSmoke;
			this.ttypename.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.ttypename.Location = new System.Drawing.Point(112, 63);
			this.ttypename.Name = "ttypename";
			this.ttypename.Size = new System.Drawing.Size(176, 16);
			this.ttypename.TabIndex = 16;
			// 
			// areaname
			// 
			this.areaname.BackColor = System.Drawing.Color.WhiteSmoke;
			this.areaname.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.areaname.Location = new System.Drawing.Point(112, 42);
			this.areaname.Name = "areaname";
			this.areaname.Size = new System.Drawing.Size(176, 16);
			this.areaname.TabIndex = 15;
			// 
			// orderid
			// 
			this.orderid.BackColor = System.Drawing.Color.WhiteSmoke;
			this.orderid.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.orderid.Location = new System.Drawing.Point(112, 20);
			this.orderid.Name = "orderid";
			this.orderid.Size = new System.Drawing.Size(176, 16);
			this.orderid.TabIndex = 14;
			// 
			// lbl_invoiceform
			// 
			this.lbl_invoiceform.BackColor = System.Drawing.Color.WhiteSmoke;
			this.lbl_invoiceform.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.lbl_invoiceform.Location = new System.Drawing.Point(288, 151);
			this.lbl_invoiceform.Name = "lbl_invoiceform";
			this.lbl_invoiceform.Size = new System.Drawing.Size(96, 18);
			this.lbl_invoiceform.TabIndex = 13;
			this.lbl_invoiceform.Text = "发票抬头：";
			this.lbl_invoiceform.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_paymoney
			// 
			this.lbl_paymoney.BackColor = System.Drawing.Color.WhiteSmoke;
			this.lbl_paymoney.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.lbl_paymoney.Location = new System.Drawing.Point(291, 129);
			this.lbl_paymoney.Name = "lbl_paymoney";
			this.lbl_paymoney.Size = new System.Drawing.Size(93, 16);
			this.lbl_paymoney.TabIndex = 12;
			this.lbl_paymoney.Text = "付款金额：";
			this.lbl_paymoney.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_paymentrate
			// 
			this.lbl_paymentrate.BackColor = System.Drawing.Color.WhiteSmoke;
			this.lbl_paymentrate.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.lbl_paymentrate.Location = new System.Drawing.Point(296, 107);
			this.lbl_paymentrate.Name = "lbl_paymentrate";
			this.lbl_paymentrate.Size = new System.Drawing.Size(88, 16);
			this.lbl_paymentrate.TabIndex = 11;
			this.lbl_paymentrate.Text = "支付费率：";
			this.lbl_paymentrate.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_total_amount
			// 
			this.lbl_total_amount.BackColor = System.Drawing.Color.WhiteSmoke;
			this.lbl_total_amount.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.lbl_total_amount.Location = new System.Drawing.Point(296, 85);
			this.lbl_total_amount.Name = "lbl_total_amount";
			this.lbl_total_amount.Size = new System.Drawing.Size(88, 16);
			this.lbl_total_amount.TabIndex = 10;
			this.lbl_total_amount.Text = "订单总金额：";
			this.lbl_total_amount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_freight
			// 
			this.lbl_freight.BackColor = System.Drawing.Color.WhiteSmoke;
			this.lbl_freight.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.lbl_freight.Location = new System.Drawing.Point(296, 63);
			this.lbl_freight.Name = "lbl_freight";
			this.lbl_freight.Size = new System.Drawing.Size(88, 16);
			this.lbl_freight.TabIndex = 9;
			this.lbl_freight.Text = "商品运费：";
			this.lbl_freight.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_item_amount
			// 
			this.lbl_item_amount.BackColor = System.Drawing.Color.WhiteSmoke;
			this.lbl_item_amount.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.lbl_item_amount.Location = new System.Drawing.Point(282, 41);
			this.lbl_item_amount.Name = "lbl_item_amount";
			this.lbl_item_amount.Size = new System.Drawing.Size(104, 16);
			this.lbl_item_amount.TabIndex = 8;
			this.lbl_item_amount.Text = "商品总金额：";
			this.lbl_item_amount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_ifinvoicename
			// 
			this.lbl_ifinvoicename.BackColor = System.Drawing.Color.WhiteSmoke;
			this.lbl_ifinvoicename.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.lbl_ifinvoicename.Location = new System.Drawing.Point(8, 151);
			this.lbl_ifinvoicename.Name = "lbl_ifinvoicename";
			this.lbl_ifinvoicename.Size = new System.Drawing.Size(104, 18);
			this.lbl_ifinvoicename.TabIndex = 7;
			this.lbl_ifinvoicename.Text = "需要发票：";
			this.lbl_ifinvoicename.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_paycur
			// 
			this.lbl_paycur.BackColor = System.Drawing.Color.WhiteSmoke;
			this.lbl_paycur.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.lbl_paycur.Location = new System.Drawing.Point(3, 129);
			this.lbl_paycur.Name = "lbl_paycur";
			this.lbl_paycur.Size = new System.Drawing.Size(109, 16);
			this.lbl_paycur.TabIndex = 6;
			this.lbl_paycur.Text = "付款货币：";
			this.lbl_paycur.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_ptypename
			// 
			this.lbl_ptypename.BackColor = System.Drawing.Color.WhiteSmoke;
			this.lbl_ptypename.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.lbl_ptypename.Location = new System.Drawing.Point(8, 107);
			this.lbl_ptypename.Name = "lbl_ptypename";
			this.lbl_ptypename.Size = new System.Drawing.Size(104, 16);
			this.lbl_ptypename.TabIndex = 5;
			this.lbl_ptypename.Text = "支付方式：";
			this.lbl_ptypename.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_weight
			// 
			this.lbl_weight.BackColor = System.Drawing.Color.WhiteSmoke;
			this.lbl_weight.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.lbl_weight.Location = new System.Drawing.Point(8, 85);
			this.lbl_weight.Name = "lbl_weight";
			this.lbl_weight.Size = new System.Drawing.Size(104, 16);
			this.lbl_weight.TabIndex = 4;
			this.lbl_weight.Text = "商品重量：";
			this.lbl_weight.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_ttypename
			// 
			this.lbl_ttypename.BackColor = System.Drawing.Color.WhiteSmoke;
			this.lbl_ttypename.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.lbl_ttypename.Location = new System.Drawing.Point(8, 63);
			this.lbl_ttypename.Name = "lbl_ttypename";
			this.lbl_ttypename.Size = new System.Drawing.Size(104, 16);
			this.lbl_ttypename.TabIndex = 3;
			this.lbl_ttypename.Text = "配送方式：";
			this.lbl_ttypename.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_areaname
			// 
			this.lbl_areaname.BackColor = System.Drawing.Color.WhiteSmoke;
			this.lbl_areaname.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.lbl_areaname.Location = new System.Drawing.Point(8, 41);
			this.lbl_areaname.Name = "lbl_areaname";
			this.lbl_areaname.Size = new System.Drawing.Size(104, 16);
			this.lbl_areaname.TabIndex = 2;
			this.lbl_areaname.Text = "配送地区：";
			this.lbl_areaname.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_ordertimevalue
			// 
			this.lbl_ordertimevalue.BackColor = System.Drawing.Color.WhiteSmoke;
			this.lbl_ordertimevalue.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.lbl_ordertimevalue.Location = new System.Drawing.Point(291, 19);
			this.lbl_ordertimevalue.Name = "lbl_ordertimevalue";
			this.lbl_ordertimevalue.Size = new System.Drawing.Size(96, 16);
			this.lbl_ordertimevalue.TabIndex = 1;
			this.lbl_ordertimevalue.Text = "下单时间：";
			this.lbl_ordertimevalue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_orderid
			// 
			this.lbl_orderid.BackColor = System.Drawing.Color.WhiteSmoke;
			this.lbl_orderid.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.lbl_orderid.Location = new System.Drawing.Point(7, 19);
			this.lbl_orderid.Name = "lbl_orderid";
			this.lbl_orderid.Size = new System.Drawing.Size(105, 16);
			this.lbl_orderid.TabIndex = 0;
			this.lbl_orderid.Text = "订单号：";
			this.lbl_orderid.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// btnAdminOrder
			// 
			this.btnAdminOrder.AdjustImageLocation = new System.Drawing.Point(0, 0);
			this.btnAdminOrder.BtnShape = ShopReminder.Controls.XpButtons.emunType.BtnShape.Rectangle;
			this.btnAdminOrder.BtnStyle = ShopReminder.Controls.XpButtons.emunType.XPStyle.Default;
			this.btnAdminOrder.Enabled = false;
			this.btnAdminOrder.Image = ((System.Drawing.Image)(resources.GetObject("btnAdminOrder.Image")));
			this.btnAdminOrder.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnAdminOrder.Location = new System.Drawing.Point(22, 11);
			this.btnAdminOrder.Name = "btnAdminOrder";
			this.btnAdminOrder.Size = new System.Drawing.Size(114, 32);
			this.btnAdminOrder.TabIndex = 18;
			this.btnAdminOrder.Text = "处理订单";
			this.btnAdminOrder.Click += new System.EventHandler(this.btnAdminOrder_Click);
			// 
			// btnGetNewInfo
			// 
			this.btnGetNewInfo.AdjustImageLocation = new System.Drawing.Point(0, 0);
			this.btnGetNewInfo.BtnShape = ShopReminder.Controls.XpButtons.emunType.BtnShape.Rectangle;
			this.btnGetNewInfo.BtnStyle = ShopReminder.Controls.XpButtons.emunType.XPStyle.Default;
			this.btnGetNewInfo.Enabled = false;
			this.btnGetNewInfo.Image = ((System.Drawing.Image)(resources.GetObject("btnGetNewInfo.Image")));
			this.btnGetNewInfo.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnGetNewInfo.Location = new System.Drawing.Point(168, 11);
			this.btnGetNewInfo.Name = "btnGetNewInfo";
			this.btnGetNewInfo.Size = new System.Drawing.Size(137, 32);
			this.btnGetNewInfo.TabIndex = 19;
			this.btnGetNewInfo.Text = "获取订单最新信息";
			this.btnGetNewInfo.Visible = false;
			this.btnGetNewInfo.Click += new System.EventHandler(this.btnGetNewInfo_Click);
			// 
			// OrderForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.AutoScroll = true;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(618, 624);
			this.Controls.Add(this.btnGetNewInfo);
			this.Controls.Add(this.btnAdminOrder);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "OrderForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "OrderForm";
			this.Load += new System.EventHandler(this.OrderForm_Load);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			this.groupBox3.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void btnFirst_Click(object sender, System.EventArgs e)
		{
			// Jumps straight to the first position, or to -1 when the list is empty, and always
			// rebinds.
			this._curIndex = _orderControl.OrderCount > 0 ? 0 : -1;

			this.BindOrder();
		}

		private void btnPrev_Click(object sender, System.EventArgs e)
		{
			// The bound check keeps _curIndex within 0..count-1. BindOrder runs even when the
			// index did not change.
			if (_orderControl.OrderCount > 0 && _curIndex > 0)
				this._curIndex--;

			this.BindOrder();
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			if (_orderControl.OrderCount > 0 && _curIndex < _orderControl.OrderCount-1)
				this._curIndex++;

			this.BindOrder();
		}

		private void btnLast_Click(object sender, System.EventArgs e)
		{
			this._curIndex = _orderControl.OrderCount > 0 ? _orderControl.OrderCount-1 : -1;

			this.BindOrder();
		}

		private void btnAdminOrder_Click(object sender, System.EventArgs e)
		{
			// Gets a session id through a modal progress dialog. The admin URL is built as
			// RedirectUrl?token=<session>&url=<encoded target>&uid=<encoded user>&loginas=<value>.
			// The target is encoded on its own so that its own "?id=" stays inside the url
			// parameter.
			GetSessionIDOperation op = new GetSessionIDOperation(SysConfig.BeldeVanApiServiceUrl
				, SysConfig.ProxyConfig, SysConfig.ServiceToken, SysConfig.ShopID);

			ProgressForm pf = new ProgressForm(Context.Current.GetResString("ConnectingServer"), op);
			if (pf.ShowDialog() == DialogResult.OK)
			{
				if (op.SessionID != string.Empty)
				{
					string shopUrl = SysConfig.RedirectUrl 
						+ "?token=" + op.SessionID 
						+ "&url=";
					string url = SysConfig.AdminOrderUrl;
					if (_orderControl.OrderCount > 0 && _curIndex < _orderControl.OrderCount)
					{
						// The order id comes from the full Orders set at _curIndex, not from the
						// per-index dataset that BindOrder displays.
						url += "?id=" + ((orders.orderRow)this._orderControl.Orders.order.Rows[_curIndex]).orderid;
					}
					shopUrl += HttpUtility.UrlEncode(Utils.FormalUrl(url));
					
					//登录由会话ID完成，密码不放进浏览器地址
					shopUrl += 
						"&uid=" + HttpUtility.UrlEncode(SysConfig.ServerAdminUser)
						+ "&loginas=" + SysConfig.ServerAdminLoginAs.ToString();
					shopUrl = Utils.FormalUrl(shopUrl);

					Utils.GoUrl(shopUrl);
				}
				else
				{
					// An empty SessionID shows the operation's error. If the dialog does not
					// return OK, nothing is shown. The dialog is disposed on either path.
					MessageBox.Show(op.ErrorMessage);
				}
			}
			pf.Dispose();
		}

		private void OrderForm_Load(object sender, System.EventArgs e)
		{
		
		}

		private void btnGetNewInfo_Click(object sender, System.EventArgs e)
		{
			// Refreshes the order on screen from the server, using the id at _curIndex in the full
			// Orders set.
			if (_orderControl.OrderCount > 0 && _curIndex < _orderControl.OrderCount)
			{
				String orderID = ((orders.orderRow)this._orderControl.Orders.order.Rows[_curIndex]).orderid;

				GetOrderInfoOperation op = new GetOrderInfoOperation(SysConfig.BeldeVanApiServiceUrl
					, SysConfig.ProxyConfig, SysConfig.ServiceToken, SysConfig.ShopID, orderID);

				ProgressForm pf = new ProgressForm(Context.Current.GetResString("ConnectingServer"), op);
				if (pf.ShowDialog() == DialogResult.OK)
				{
					if (op.OrderInfo != null && op.OrderInfo.order.Rows.Count > 0)
					{
						// The control is cleared and given only the fetched order, so the form
						// then shows that single order at index 0 and the navigation reads "1/1".
						this._orderControl.InitOrderDataSet(op.OrderInfo);

						this._orderControl.Clear();
						this._orderControl.Push(op.OrderInfo);
						this._curIndex = 0;

						this.BindOrder();

                        _orderChanged = true;

                        //从本地订单文件中获取，更新本地数据
                        try
                        {
                            // Only an 8-character index value is used. The file goes to
                            // OrderDataPath/<first 6 chars>/<id>.dat, so "abcdefgh" maps to
                            // abcdef\abcdefgh.dat. The file's orders are pushed first and the
                            // fetched order after them, then everything is saved to that same
                            // path.
                            string originalOrderID = OrderIndexControl.instance.GetOrderIndex(orderID);
                            if (originalOrderID.Length == 8)
                            {
                                OrderControl originalOrder = new OrderControl();

                                LoadOrdersOperation loadFileOp = new LoadOrdersOperation(originalOrderID);
                                loadFileOp.ExecOperation();
                                if (loadFileOp.Orders != null)
                                {
                                    originalOrder.Push(loadFileOp.Orders);

                                    originalOrder.Push(op.OrderInfo);

                                    string filename = Path.Combine(
                                        SysConfig.OrderDataPath,
                                        Path.Combine(originalOrderID.Substring(0, 6), originalOrderID + ".dat"));
                                    originalOrder.SaveOrdersToFile(filename);
                                }
                            }
                        }
                        catch(Exception ee)
                        {
                            // Failures in the local file update are only logged; _orderChanged is
                            // already true and the screen already shows the fetched data.
                            Context.Current.AppLog.WriteException(ee);
                        }
					}
					else
					{
						// Shows the operation's error when no order info came back or it has no
						// order rows.
						MessageBox.Show(op.ErrorMessage);
					}
				}
				pf.Dispose();
			}
		}
	}
}
