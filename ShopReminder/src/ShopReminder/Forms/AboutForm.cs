/*
 * Fixed-size about dialog showing the product name and application version, with its title and OK
 * text taken from localized resources.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ShopReminder
{
	/// <summary>
	/// 关于窗口
	/// </summary>
	public class AboutForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblProduct;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Button btnClose;

		public AboutForm()
		{
			InitializeComponent();
		}

		#region Windows 窗体设计器生成的代码
		private void InitializeComponent()
		{
			this.lblProduct = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.btnClose = new System.Windows.Forms.Button();

			this.lblProduct.Location = new Point(20, 20);
			this.lblProduct.Size = new Size(260, 20);
			this.lblProduct.Text = "ShopEx小信使";
			this.lblVersion.Location = new Point(20, 48);
			this.lblVersion.Size = new Size(260, 20);
			this.lblVersion.Text = "v" + Application.ProductVersion;
			this.btnClose.Location = new Point(205, 80);
			this.btnClose.Text = ShopLib.Context.Current.GetResString("Form.OK");
			this.btnClose.DialogResult = DialogResult.OK;

			this.Controls.Add(this.lblProduct);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.btnClose);
			this.AcceptButton = this.btnClose;
			this.ClientSize = new Size(300, 115);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = ShopLib.Context.Current.GetResString("PromptForm.cmiAbout.Text");
		}
		#endregion
	}
}
