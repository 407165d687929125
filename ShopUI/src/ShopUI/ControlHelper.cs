/*
 * Static WinForms helpers that unselect a DataGrid's first rows and pad an ImageList with blank
 * bitmaps of its ImageSize.
 */
using System.Windows.Forms;

namespace ShopUI
{
	public class ControlHelper 
	{
		public ControlHelper()
		{
		}
		public static void ClearDataGridSelection(DataGrid dtg,int rowCount)
		{
			// Unselects rows 0 to rowCount-1. A count of zero or less does nothing.
			for(int i=0;i< rowCount ;i++)
			{
				dtg.UnSelect( i );
			}
			
		}

		/// <summary>
		/// 图片资源缺少时用空白图片占位，使按ImageIndex取图不越界
		/// </summary>
		public static void FillBlankImages(ImageList imageList, int count)
		{
			while (imageList.Images.Count < count)
			{
				imageList.Images.Add(new System.Drawing.Bitmap(imageList.ImageSize.Width, imageList.ImageSize.Height));
			}
		}
	
	}
}
