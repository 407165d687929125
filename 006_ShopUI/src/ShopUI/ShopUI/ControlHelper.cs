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
			for(int i=0;i< rowCount ;i++)
			{
				dtg.UnSelect( i );
			}
			
		}
       
	
	}
}
