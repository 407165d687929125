/*
 * Keeps one day's orders in an OrderControl. The constructor loads today's orders, and the Orders
 * getter reloads them once the calendar date changes or after Invalidate sets the stamp to
 * DateTime.MinValue.
 */
using System;

using ShopReminder.Components;

using ZenvaDor.Schema;
using ZenvaDor.Protocol;

namespace ShopReminder.Components
{
	public class TimeOrderCache
	{
		private DateTime _cacheDay;

		private OrderControl _orderControl = new OrderControl();

		public TimeOrderCache()
		{
			_cacheDay = DateTime.Now;
			this.LoadOrders();
		}

		public DateTime CacheDay{
			get{return _cacheDay;}
		}

		public void Invalidate()
		{
			_cacheDay = DateTime.MinValue;
		}

		public void SetOrders(orders orderDataSet)
		{
			_orderControl.Clear();
			_orderControl.Push(orderDataSet);
		}

		public orders Orders
		{
			get
			{
				// SetOrders leaves _cacheDay unchanged, so orders passed in that way last until
				// the date changes or Invalidate is called.
				if(_cacheDay == DateTime.MinValue || DateTime.Now.Date != _cacheDay.Date){
					_cacheDay = DateTime.Now;
					LoadOrders();
				}
				return _orderControl.Orders;
			}
		}

		private void LoadOrders()
		{
			LoadOrdersOperation oper = new LoadOrdersOperation(_cacheDay.ToString("yyyyMMdd"));
			oper.ExecOperation();
			_orderControl.Clear();
			_orderControl.Push(oper.Orders);
		}

	}
}
