/*
 * Lets the user pick which column rows of a dataConfig table are shown and in what order, using
 * two list boxes. BindConfigData puts rows with use=true, taken in sort order, into lstCur when
 * visible is true and into lstFree when it is false. The add, remove, double-click and move
 * buttons only shift row objects between or within the lists. OK writes lstCur's order back into
 * the rows, while Reset overwrites the passed-in config from the defaults at once.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using ShopLib;
using ShopLib.Config;

namespace ShopUI
{
	public class ColumnConfigForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox lstFree;
		private System.Windows.Forms.ListBox lstCur;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnUp;
		private System.Windows.Forms.Button btnDown;

		private dataConfig _config;
		private dataConfig _defaultConfig;
		private string _configTable;
		private System.Windows.Forms.Button btnReset;
		private System.Windows.Forms.Label lblFree;
		private System.Windows.Forms.Label lblCur;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ColumnConfigForm(dataConfig config,dataConfig defaultConfig,string configTable)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();

			_config = config;
			_defaultConfig = defaultConfig;
			_configTable = configTable;
			// Must run after the three fields are set, because it reads _config and _configTable.
			BindConfigData();

			this.Text = ShopLib.Context.Current.GetResString("ColumnConfigForm.Text");
			lblFree.Text = ShopLib.Context.Current.GetResString("ColumnConfigForm.lblFree.Text");
			lblCur.Text = ShopLib.Context.Current.GetResString("ColumnConfigForm.lblCur.Text");
			btnAdd.Text = ShopLib.Context.Current.GetResString("ColumnConfigForm.btnAdd.Text")+" =>";
			btnRemove.Text = "<= "+ShopLib.Context.Current.GetResString("ColumnConfigForm.btnRemove.Text");
			btnOK.Text = ShopLib.Context.Current.GetResString("Form.OK");
			btnCancel.Text = ShopLib.Context.Current.GetResString("Form.Cancel");
			btnReset.Text = ShopLib.Context.Current.GetResString("ColumnConfigForm.btnReset.Text");
			btnUp.Text = ShopLib.Context.Current.GetResString("ColumnConfigForm.btnUp.Text")+" ↑";
			btnDown.Text = ShopLib.Context.Current.GetResString("ColumnConfigForm.btnDown.Text")+" ↓";
		}

		/// <summary>
		/// Returns the same object passed to the constructor, which OK and Reset modify in place.
		/// </summary>
		public dataConfig ConfigData
		{
			get
			{
				return this._config;
			}
		}

		/// <summary>
		/// Compares by reference, so only the identical DataRow instance counts as a match.
		/// </summary>
		private bool ContainDataRow(DataRow rowFind,DataRow[] rows )
		{
			foreach(DataRow item in rows)
			{
				if(item==rowFind)
					return true;
			}

			return false;	
		}

		private void BindConfigData()
		{
			lstCur.BeginUpdate();
			lstFree.BeginUpdate();
			lstCur.Items.Clear();
			lstFree.Items.Clear();

			ArrayList rows = DataConfigHelper.GetSortedColumnConfigRows(_config,_configTable,"use=true","sort");

			foreach(dataConfig.columnConfigRow row in rows)
			{
				// Rows whose visible is null go into neither list, so OK never sets sort or
				// visible on them.
				if(row.IsvisibleNull() )
					continue;

				if( row.visible == true)
					lstCur.Items.Add(row);
				else
					lstFree.Items.Add(row);
			}
			lstCur.EndUpdate();
			lstFree.EndUpdate();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ColumnConfigForm));
			this.lstFree = new System.Windows.Forms.ListBox();
			this.lstCur = new System.Windows.Forms.ListBox();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.lblFree = new System.Windows.Forms.Label();
			this.lblCur = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnUp = new System.Windows.Forms.Button();
			this.btnDown = new System.Windows.Forms.Button();
			this.btnReset = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lstFree
			// 
			this.lstFree.ItemHeight = 12;
			this.lstFree.Location = new System.Drawing.Point(18, 40);
			this.lstFree.Name = "lstFree";
			this.lstFree.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.lstFree.Size = new System.Drawing.Size(142, 244);
			this.lstFree.TabIndex = 0;
			this.lstFree.DoubleClick += new System.EventHandler(this.lstFree_DoubleClick);
			// 
			// lstCur
			// 
			this.lstCur.ItemHeight = 12;
			this.lstCur.Location = new System.Drawing.Point(264, 40);
			this.lstCur.Name = "lstCur";
			this.lstCur.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.lstCur.Size = new System.Drawing.Size(142, 244);
			this.lstCur.TabIndex = 1;
			this.lstCur.DoubleClick += new System.EventHandler(this.lstCur_DoubleClick);
			// 
			// btnAdd
			// 
			this.btnAdd.Location = new System.Drawing.Point(172, 88);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.TabIndex = 2;
			this.btnAdd.Text = "添加 =>";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.Location = new System.Drawing.Point(172, 144);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.TabIndex = 3;
			this.btnRemove.Text = "<= 移除 ";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// lblFree
			// 
			this.lblFree.Location = new System.Drawing.Point(19, 17);
			this.lblFree.Name = "lblFree";
			this.lblFree.Size = new System.Drawing.Size(101, 14);
			this.lblFree.TabIndex = 4;
			this.lblFree.Text = "可用列：";
			// 
			// lblCur
			// 
			this.lblCur.Location = new System.Drawing.Point(265, 17);
			this.lblCur.Name = "lblCur";
			this.lblCur.Size = new System.Drawing.Size(103, 16);
			this.lblCur.TabIndex = 5;
			this.lblCur.Text = "当前列：";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(436, 25);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 6;
			this.btnOK.Text = "确定";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(436, 65);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "取消";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnUp
			// 
			this.btnUp.Location = new System.Drawing.Point(436, 217);
			this.btnUp.Name = "btnUp";
			this.btnUp.Size = new System.Drawing.Size(80, 23);
			this.btnUp.TabIndex = 8;
			this.btnUp.Text = "上移 ↑";
			this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
			// 
			// btnDown
			// 
			this.btnDown.Location = new System.Drawing.Point(436, 256);
			this.btnDown.Name = "btnDown";
			this.btnDown.Size = new System.Drawing.Size(80, 23);
			this.btnDown.TabIndex = 9;
			this.btnDown.Text = "下移 ↓";
			this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
			// 
			// btnReset
			// 
			this.btnReset.Location = new System.Drawing.Point(436, 105);
			this.btnReset.Name = "btnReset";
			this.btnReset.TabIndex = 10;
			this.btnReset.Text = "重置";
			this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
			// 
			// ColumnConfigForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(536, 302);
			this.Controls.Add(this.btnReset);
			this.Controls.Add(this.btnDown);
			this.Controls.Add(this.btnUp);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblCur);
			this.Controls.Add(this.lblFree);
			this.Controls.Add(this.btnRemove);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.lstCur);
			this.Controls.Add(this.lstFree);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ColumnConfigForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "自定义数据列";
			this.ResumeLayout(false);

		}
		#endregion

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			// Walks the selection from the highest index down, so removing an item never shifts an
			// index still to be read; moved items are appended in reverse, e.g. selecting 1 and 3
			// appends item 3 and then item 1.
			for(int i = lstFree.SelectedIndices.Count -1;i>=0   ;i--)
			{
				object item = lstFree.Items[lstFree.SelectedIndices[i]];
				lstFree.Items.Remove(item);
				lstCur.Items.Add(item);
			}
		}

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			for(int i = lstCur.SelectedIndices.Count -1;i>=0;i--)
			{
				object item = lstCur.Items[lstCur.SelectedIndices[i]];
				lstCur.Items.Remove(item);				
				lstFree.Items.Add(item);
			}
		}

		private void btnUp_Click(object sender, System.EventArgs e)
		{
			int idx = 0;
			int[] indexs = new int[lstCur.SelectedIndices.Count];

			// The indices are copied in ascending order, because Remove and Insert change the live
			// selection during the loop.
			lstCur.SelectedIndices.CopyTo(indexs,0);
			for(int i = 0; i<indexs.Length; i++)
			{
				idx = indexs[i];
				//上面的项都已选中且到顶时不动，选中的一组保持原序
				if(idx > i)
				{
					// Example: with 0, 1 and 3 selected, 0 and 1 fail idx > i and stay, while 3
					// passes and moves to index 2.
					object curItem = lstCur.Items[idx];
					lstCur.Items.Remove(curItem); 
					idx = idx- 1 <0 ?  0  : idx - 1;
					lstCur.Items.Insert(idx,curItem);
					// Removing the item dropped its selection, so it is selected again at its new
					// place.
					lstCur.SetSelected(idx,true);
				}
			}
		}

		private void btnDown_Click(object sender, System.EventArgs e)
		{
			int idx = 0;
			int[] indexs = new int[lstCur.SelectedIndices.Count];

			lstCur.SelectedIndices.CopyTo(indexs,0);
			// Example with 5 items: selecting 3 and 4 gives limits 3 and 4, so neither moves;
			// selecting 1 and 4 moves only 1, to index 2.
			for(int i = indexs.Length -1; i>=0  ; i--)
			{
				idx = indexs[i];

				//下面的项都已选中且到底时不动，选中的一组保持原序
				if( idx < lstCur.Items.Count - indexs.Length + i )
				{
					object curItem = lstCur.Items[idx];
					lstCur.Items.Remove(curItem);
					// Count has already dropped by one, so idx+1 is at most Count, and inserting
					// at Count appends.
					idx = idx+ 1 > lstCur.Items.Count ? lstCur.Items.Count : idx+1;
					lstCur.Items.Insert(idx,curItem);
					lstCur.SetSelected(idx,true);
				}
			}
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Rows left in lstFree get nothing below, so whatever this reset leaves on them
			// stands.
			DataConfigHelper.ResetColumnConfigData(_config,_configTable);

			for(int i = 0 ; i < lstCur.Items.Count;i++)
			{
				dataConfig.columnConfigRow row = (dataConfig.columnConfigRow)lstCur.Items[i];
				// sort becomes the list position, 0 to Count-1.
				row.sort = i;
				row.visible = true;
			}

			this.DialogResult = DialogResult.OK;
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		private void btnReset_Click(object sender, System.EventArgs e)
		{
			// This changes _config immediately, and Cancel does not restore it.
			DataConfigHelper.CopyColumnConfigData(_defaultConfig,_config,_configTable);
			BindConfigData();
		}

		private void lstFree_DoubleClick(object sender, System.EventArgs e)
		{
			// Moves the whole current selection, as the button does.
			this.btnAdd_Click(null,EventArgs.Empty);
		}

		private void lstCur_DoubleClick(object sender, System.EventArgs e)
		{
			this.btnRemove_Click(null,EventArgs.Empty);
		}
	}
}
