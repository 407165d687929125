/*
 * Reads the per-table column settings of a dataConfig dataset and turns them into DataGrid column
 * styles. Each table lookup scans tableConfig for the first row whose tableName matches, then
 * reaches that table's columns through the tableConfig_columnConfig relation.
 * GetSortedColumnConfigRows returns an ArrayList of column rows, the same shape
 * CreateDataGridStyleFromConfigRows takes. The copy and reset methods change the sort and visible
 * fields that the filtering and styling depend on.
 */
using System.Collections;
using System.Windows.Forms;
using System.Data;
using ShopLib.Config;
using ShopLib;
namespace ShopUI
{
	public sealed class DataConfigHelper
	{
		/// <summary>
		/// Adds one text column per visible row, in list order, and skips hidden rows. Headers come
		/// from the resource key table + "." + columnName, so table "order" with column "price"
		/// looks up "order.price". A width of 0 or an empty format keeps the grid's default.
		/// </summary>
		public static DataGridTableStyle CreateDataGridStyleFromConfigRows(ArrayList configRows, MouseEventHandler gridClickHandler, string table)
		{
			DataGridTableStyle ts = new DataGridTableStyle();
			foreach(dataConfig.columnConfigRow row in configRows)
			{
				if(row.visible)
				{
					DataGridTextBoxColumn dc = new DataGridTextBoxColumn();
                    // The handler goes on the column's edit TextBox, so mouse presses inside a
                    // cell being edited also reach the caller.
                    if (gridClickHandler != null) dc.TextBox.MouseDown += gridClickHandler;
                    dc.MappingName = row.columnName;
					dc.HeaderText = Context.Current.GetResString(table+ "." + row.columnName);
					if(row.width != 0) dc.Width = row.width;
                    if (row.format != "") dc.Format = row.format;
					ts.GridColumnStyles.Add(dc);
				}
				
			}
			return ts;
		}
       

		/// <summary>
		/// Select applies filter and sort to the column rows of every table. The loop then keeps
		/// only children of the named table and preserves the sorted order. The table must have a
		/// tableConfig row, because tableRow is used without a check.
		/// </summary>
		public static ArrayList GetSortedColumnConfigRows(dataConfig dc,string table,string filter,string sort)
		{
			//get table row
			dataConfig.tableConfigRow tableRow = null;
			foreach(dataConfig.tableConfigRow row in dc.tableConfig.Rows)
			{
				if(row.tableName == table)
				{
					tableRow = row;
					break;
				}
			}

			//get child column rows
			DataRow[] childRows = tableRow.GetChildRows(dc.Relations["tableConfig_columnConfig"]);

			//get sorted column rows
			DataRow[] columnRows = dc.columnConfig.Select(filter,sort);

			//make user visable rows
			ArrayList rowList = new ArrayList();
			foreach(DataRow row in columnRows)
			{
				if(ContainDataRow(row,childRows))
				{
					rowList.Add(row);
				}
			}
			return rowList;
		}
        /// <summary>
        /// Columns are matched by position, so both datasets must list the table's child rows in
        /// the same order, and the destination needs at least as many rows. A source row with a
        /// null sort or visible value is skipped, and its destination row is left unchanged.
        /// </summary>
        public static void CopyColumnConfigData(dataConfig dcSrc, dataConfig dcDst, string table)
        {
            //get table row
            dataConfig.tableConfigRow tableRowSrc = null;
            foreach (dataConfig.tableConfigRow row in dcSrc.tableConfig.Rows)
            {
                if (row.tableName == table)
                {
                    tableRowSrc = row;
                    break;
                }
            }
            dataConfig.tableConfigRow tableRowDst = null;
            foreach (dataConfig.tableConfigRow row in dcDst.tableConfig.Rows)
            {
                if (row.tableName == table)
                {
                    tableRowDst = row;
                    break;
                }
            }
            //get child column rows
            DataRow[] childRowsSrc = tableRowSrc.GetChildRows(dcSrc.Relations["tableConfig_columnConfig"]);
            DataRow[] childRowsDst = tableRowDst.GetChildRows(dcDst.Relations["tableConfig_columnConfig"]);
            for (int i = 0; i < childRowsSrc.Length; i++)
            {
                dataConfig.columnConfigRow dstRow = (dataConfig.columnConfigRow)childRowsDst[i];
                dataConfig.columnConfigRow srcRow = (dataConfig.columnConfigRow)childRowsSrc[i];
                if (!srcRow.IsvisibleNull() && !srcRow.IssortNull())
                {
                    dstRow.sort = srcRow.sort;
                    dstRow.visible = srcRow.visible;
                }
            }

        }
        public static void ResetColumnConfigData(dataConfig dc, string table)
        {
            //get table row
            dataConfig.tableConfigRow tableRow = null;
            foreach (dataConfig.tableConfigRow row in dc.tableConfig.Rows)
            {
                if (row.tableName == table)
                {
                    tableRow = row;
                    break;
                }
            }

            //get child column rows
            DataRow[] childRows = tableRow.GetChildRows(dc.Relations["tableConfig_columnConfig"]);
            
            //reset 
            foreach (dataConfig.columnConfigRow row in childRows)
            {
                row.sort = 0;
                row.visible = false;
            }
        }


        /// <summary>
        /// DataRow == compares references, so only the same row object counts as contained.
        /// </summary>
        private static bool ContainDataRow(DataRow rowFind, DataRow[] rows)
        {

            foreach (DataRow row in rows)
            {
                if (row == rowFind)
                   return true;
            }
            return false;

        }



	}
}
