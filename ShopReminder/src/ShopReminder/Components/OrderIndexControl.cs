/*
 * Maps each order ID to the yyyyMMdd day file it was saved in. The map is kept in memory and
 * persisted as key=value lines in the order index file. The index loads lazily on first use, the
 * whole file is rewritten after every update, and all access locks the single shared instance.
 */
using System.Collections;
using System.IO;
using System.Text;
using ShopLib.Util;
using ZenvaDor.Schema;

namespace ShopReminder.Components
{
	/// <summary>
	/// 订单索引：记录每个订单保存在哪一天的订单文件中
	/// </summary>
	public class OrderIndexControl
	{
		public static OrderIndexControl instance = new OrderIndexControl();

		private Hashtable _index = null;

		private OrderIndexControl()
		{
		}

		/// <summary>
		/// 记录订单所在的日期(yyyyMMdd)
		/// </summary>
		public void UpdateIndex(orders data, string day)
		{
			lock (this)
			{
				Load();
				foreach (orders.orderRow row in data.order.Rows)
				{
					_index[row.orderid] = day;
				}

				StringBuilder sb = new StringBuilder();
				foreach (DictionaryEntry entry in _index)
				{
					sb.Append(entry.Key + "=" + entry.Value + "\r\n");
				}
				FileHelper.SaveContentToFile(sb.ToString(), SysConfig.OrderIndexFile);
			}
		}

		/// <summary>
		/// 获取订单所在的日期(yyyyMMdd)，未知时为空串
		/// </summary>
		public string GetOrderIndex(string orderid)
		{
			lock (this)
			{
				Load();
				string day = (string)_index[orderid];
				return day != null ? day : "";
			}
		}

		private void Load()
		{
			if (_index != null)
			{
				return;
			}

			_index = new Hashtable();
			StringReader sr = new StringReader(FileHelper.GetFileContent(SysConfig.OrderIndexFile));
			string line;
			while ((line = sr.ReadLine()) != null)
			{
				// Splitting at the last '=' lets an ID that contains '=' still parse; lines with
				// no '=' or with '=' only at the start are skipped.
				int pos = line.LastIndexOf('=');
				if (pos > 0)
				{
					_index[line.Substring(0, pos)] = line.Substring(pos + 1);
				}
			}
		}
	}
}
