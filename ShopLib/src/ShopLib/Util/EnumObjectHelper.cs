using ZenvaDor.Schema;

namespace ShopLib.Util
{
	/// <summary>
	/// 辅助显示枚举类信息
	/// </summary>
	public class EnumObjectHelper
	{
		/// <summary>
		/// 获取包含“全部”描述的对象
		/// </summary>
		/// <returns></returns>
		public static EnumObject GetAllStateEnumObject()
		{
			// -1 marks the "all statuses" choice. It stays distinct only while no real status uses
			// -1.
			return new EnumObject(-1, Context.Current.GetResString("Enum.AllStatus"));
		}
	}
}
