/*
 * Makes each column-config row display in lists as the localized string keyed
 * "tableName.columnName", or that key when no resource exists.
 */
namespace ShopLib.Config
{
	/// <summary>
	/// 数据显示配置(类型化DataSet由dataConfig.xsd生成)
	/// </summary>
	public partial class dataConfig
	{
		public partial class columnConfigRow
		{
			/// <summary>
			/// 在列表中显示列的标题
			/// </summary>
			public override string ToString()
			{
				return Context.Current.GetResString(this.tableConfigRow.tableName + "." + this.columnName);
			}
		}
	}
}
