/*
 * Button subclass that carries shape, style and image-offset settings. Of these, only the style
 * has a visible effect here, by switching the back color. The shape enum has a single member,
 * Rectangle.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ShopReminder.Controls.XpButtons
{
	/// <summary>
	/// 按钮的形状和风格
	/// </summary>
	public class emunType
	{
		public enum BtnShape
		{
			Rectangle
		}

		public enum XPStyle
		{
			Default,
			OliveGreen
		}
	}

	/// <summary>
	/// XP风格的按钮
	/// </summary>
	public class MyXPButton : System.Windows.Forms.Button
	{
		private Point _adjustImageLocation = new Point(0, 0);
		private emunType.BtnShape _btnShape = emunType.BtnShape.Rectangle;
		private emunType.XPStyle _btnStyle = emunType.XPStyle.Default;

		/// <summary>
		/// 图片位置的偏移
		/// </summary>
		public Point AdjustImageLocation
		{
			get
			{
				return _adjustImageLocation;
			}
			set
			{
				_adjustImageLocation = value;
			}
		}

		/// <summary>
		/// 按钮形状
		/// </summary>
		public emunType.BtnShape BtnShape
		{
			get
			{
				return _btnShape;
			}
			set
			{
				_btnShape = value;
			}
		}

		/// <summary>
		/// 按钮风格
		/// </summary>
		public emunType.XPStyle BtnStyle
		{
			get
			{
				return _btnStyle;
			}
			set
			{
				_btnStyle = value;
				// OliveGreen gets its own back color, and every other style restores the system
				// control color.
				this.BackColor = value == emunType.XPStyle.OliveGreen ? Color.FromArgb(214, 223, 184) : SystemColors.Control;
			}
		}
	}
}
