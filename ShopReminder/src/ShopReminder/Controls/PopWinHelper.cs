/*
 * Applies the two popup styles: orders get a 220×120 window and messages a 260×140 one. Each style
 * has its own background color, and both set the same caption.
 */
using System.Drawing;

namespace ShopReminder.Controls
{
	/// <summary>
	/// 设置提示窗口的外观
	/// </summary>
	public class PopWinHelper
	{
		/// <summary>
		/// 订单提示的外观
		/// </summary>
		public static void InitializePopWin(PopWinNotifier popWin)
		{
			popWin.Text = "ShopEx小信使";
			popWin.BackColor = Color.FromArgb(228, 242, 243);
			popWin.Size = new Size(220, 120);
		}

		/// <summary>
		/// 消息提示的外观
		/// </summary>
		public static void InitializeMessagePopWin(PopWinNotifier popWin)
		{
			popWin.Text = "ShopEx小信使";
			popWin.BackColor = Color.FromArgb(255, 250, 225);
			popWin.Size = new Size(260, 140);
		}
	}
}
