/*
 * Keeps one orders DataSet and merges, copies, saves and prepares it for display. Each order's
 * buyerinfo and orderitem rows always travel with its order row. Push, Clear and SaveOrdersToFile
 * lock on the instance, while the clone and lookup methods read without locking. Orders match by
 * orderid, so pushing an order again replaces its order, buyer and item rows instead of
 * duplicating them.
 */
using System;
using System.Data;
using System.IO;
using ShopLib;
using ShopLib.Util;
using ZenvaDor.Schema;

namespace ShopReminder.Components
{
	/// <summary>
	/// 订单集合的管理：合并、复制、保存
	/// </summary>
	public class OrderControl
	{
		private orders _orders = new orders();

		public OrderControl()
		{
		}

		/// <summary>
		/// 当前的订单数据
		/// </summary>
		public orders Orders
		{
			get
			{
				return _orders;
			}
		}

		/// <summary>
		/// 订单数
		/// </summary>
		public int OrderCount
		{
			get
			{
				return _orders.order.Rows.Count;
			}
		}

		/// <summary>
		/// 合并订单，已有的同号订单被替换
		/// </summary>
		public void Push(orders neworders)
		{
			// Null input is ignored.
			if (neworders == null)
			{
				return;
			}

			lock (this)
			{
				foreach (orders.orderRow row in neworders.order.Rows)
				{
					// Removing the old order and its child rows first means a repeated orderid
					// ends with only the newest copy.
					RemoveOrder(row.orderid);
					CopyOrder(neworders, row, _orders);
				}
				_orders.AcceptChanges();
			}
		}

		/// <summary>
		/// 清空订单
		/// </summary>
		public void Clear()
		{
			lock (this)
			{
				_orders.Clear();
			}
		}

		/// <summary>
		/// 复制全部订单
		/// </summary>
		public orders CloneOrders()
		{
			// DataSet.Copy duplicates structure and data, so callers can edit the result without
			// touching the stored orders.
			return (orders)_orders.Copy();
		}

		/// <summary>
		/// 复制指定编号的订单
		/// </summary>
		public orders CloneOrdersByOrderID(string orderid)
		{
			orders ret = new orders();
			orders.orderRow row = _orders.order.FindByorderid(orderid);
			if (row != null)
			{
				CopyOrder(_orders, row, ret);
			}
			// An unknown ID yields an empty orders set rather than null; CloneOrdersByOrderIndex
			// does the same for an out-of-range index.
			return ret;
		}

		/// <summary>
		/// 复制指定位置的订单
		/// </summary>
		public orders CloneOrdersByOrderIndex(int index)
		{
			orders ret = new orders();
			if (index >= 0 && index < _orders.order.Rows.Count)
			{
				CopyOrder(_orders, (orders.orderRow)_orders.order.Rows[index], ret);
			}
			return ret;
		}

		/// <summary>
		/// 为显示准备订单数据：缺少订单状态和支付状态名称时按状态值以当前语言补上
		/// </summary>
		public void InitOrderDataSet(orders data)
		{
			foreach (orders.orderRow row in data.order.Rows)
			{
				// A name is filled only when the state value exists and the name is null or empty.
				// The key is the enum member name, and an undefined value makes ToString give its
				// number instead.
				if (!row.IsordstateNull() && (row.IsordstatenameNull() || row.ordstatename == ""))
				{
					row.ordstatename = Context.Current.GetResString("OrderStateType." + ((OrderStateType)row.ordstate).ToString());
				}
				if (!row.IsifskNull() && (row.IspaystatenameNull() || row.paystatename == ""))
				{
					row.paystatename = Context.Current.GetResString("PaymentStateType." + ((PaymentStateType)row.ifsk).ToString());
				}
			}
			data.AcceptChanges();
		}

		/// <summary>
		/// 最新的下单时间
		/// </summary>
		public DateTime GetLastOrderTime()
		{
			DateTime last = DateTime.MinValue;
			foreach (orders.orderRow row in _orders.order.Rows)
			{
				if (!row.IsordertimevalueNull())
				{
					// Unparsable times count as DateTime.MinValue, which is also the result when
					// no order has a time.
					DateTime time = Utils.ParseDateTime(row.ordertimevalue, DateTime.MinValue);
					if (time > last)
					{
						last = time;
					}
				}
			}
			return last;
		}

		/// <summary>
		/// 保存订单到文件
		/// </summary>
		public void SaveOrdersToFile(string file)
		{
			lock (this)
			{
				// The target folder is created first, and only the data is written, without a
				// schema.
				FileHelper.EnsurePath(Path.GetDirectoryName(file));
				_orders.WriteXml(file, XmlWriteMode.IgnoreSchema);
			}
		}

		private void RemoveOrder(string orderid)
		{
			orders.orderRow row = _orders.order.FindByorderid(orderid);
			if (row != null)
			{
				// Child rows are removed before their parent, and each filter quotes the ID
				// through Quote.
				foreach (DataRow child in _orders.buyerinfo.Select("orderid=" + Quote(orderid)))
				{
					_orders.buyerinfo.Rows.Remove(child);
				}
				foreach (DataRow child in _orders.orderitem.Select("orderid=" + Quote(orderid)))
				{
					_orders.orderitem.Rows.Remove(child);
				}
				_orders.order.Rows.Remove(row);
			}
		}

		private static void CopyOrder(orders src, orders.orderRow row, orders dst)
		{
			dst.order.ImportRow(row);
			foreach (DataRow child in src.buyerinfo.Select("orderid=" + Quote(row.orderid)))
			{
				dst.buyerinfo.ImportRow(child);
			}
			foreach (DataRow child in src.orderitem.Select("orderid=" + Quote(row.orderid)))
			{
				dst.orderitem.ImportRow(child);
			}
		}

		private static string Quote(string value)
		{
			// Doubles single quotes for DataTable.Select filters: a'b becomes 'a''b'.
			return "'" + value.Replace("'", "''") + "'";
		}
	}
}
