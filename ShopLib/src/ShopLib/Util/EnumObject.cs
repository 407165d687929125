namespace ShopLib.Util
{
	/// <summary>
	/// 可以用于combobox的枚举对象
	/// </summary>
	public class EnumObject
	{
		/// <summary>
		/// A plain int, so enum values must be cast in and out.
		/// </summary>
		private int _enumValue;
		private string _description;

		/// <summary>
		/// 创建一个 EnumObject 的新实例。
		/// </summary>
		/// <param name="enumValue">枚举值</param>
		/// <param name="description">枚举描述</param>
		public EnumObject(int enumValue, string description)
		{
			_enumValue = enumValue;
			_description = description;
		}

		/// <summary>
		/// 枚举值
		/// </summary>
		public int Value
		{
			get
			{
				return _enumValue;
			}
		}

		/// <summary>
		/// 枚举值被选中时显示的描述
		/// </summary>
		public string Description
		{
			get
			{
				return _description;
			}
		}

		/// <summary>
		/// 返回描述
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Controls that display items through ToString, such as a combobox, show this
			// description.
			return _description;
		}
	}
}
