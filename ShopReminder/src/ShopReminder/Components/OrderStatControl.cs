/*
 * First-in-first-out queue of order IDs waiting for details, which skips IDs already queued. It
 * has no locking, and Pop on an empty queue throws, so check Empty first.
 */
using System.Collections;

namespace ShopReminder.Components
{
	/// <summary>
	/// 等待获取详细信息的新订单编号队列
	/// </summary>
	public class OrderStatControl
	{
		private Queue _orderIds = new Queue();

		public OrderStatControl()
		{
		}

		/// <summary>
		/// 队列是否为空
		/// </summary>
		public bool Empty
		{
			get
			{
				return _orderIds.Count == 0;
			}
		}

		/// <summary>
		/// 加入订单编号
		/// </summary>
		public void Push(ArrayList orderIds)
		{
			foreach (string orderId in orderIds)
			{
				if (!_orderIds.Contains(orderId))
				{
					_orderIds.Enqueue(orderId);
				}
			}
		}

		/// <summary>
		/// 取出下一个订单编号
		/// </summary>
		public string Pop()
		{
			return (string)_orderIds.Dequeue();
		}
	}
}
