/*
 * Loads locally saved orders for one day or a whole month into an OrderControl, which merges them
 * by order ID. A date of 8 characters selects a single day file. Otherwise every file in the month
 * folder named with exactly 8 digits is loaded in sorted name order, so later days replace earlier
 * copies of the same order. Progress is reported per file to registered subscribers.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using ShopLib;
using ShopLib.Operation;
using ZenvaDor.Schema;

namespace ShopReminder.Components
{
	/// <summary>
	/// 从本地文件读取一天(yyyyMMdd)或一个月(yyyyMM)的订单
	/// </summary>
	public class LoadOrdersOperation : IOperation
	{
		private string _date;
		private OrderControl _orderControl = new OrderControl();
		private ArrayList subscriberList = new ArrayList();

		public LoadOrdersOperation(string date)
		{
			_date = date;
		}

		/// <summary>
		/// 读取的订单
		/// </summary>
		public orders Orders
		{
			get
			{
				return _orderControl.Orders;
			}
		}

		private void ReceiveOperationProgress(int percent)
		{
			foreach (IOperationSubscriber subscriber in subscriberList)
			{
				subscriber.ReceiveOperationProgress(percent);
			}
		}

		#region IOperation 成员

		public void ExecOperation()
		{
			// The first six characters name the month folder for both date forms; a date shorter
			// than six characters throws here.
			string dir = Path.Combine(SysConfig.OrderDataPath, _date.Substring(0, 6));
			ArrayList fileList = new ArrayList();
			if (_date.Length == 8)
			{
				fileList.Add(Path.Combine(dir, _date + ".dat"));
			}
			else if (Directory.Exists(dir))
			{
				Regex reg = new Regex(@"^\d{8}$");
				foreach (string file in Directory.GetFiles(dir, "*.dat"))
				{
					if (reg.IsMatch(Path.GetFileNameWithoutExtension(file)))
					{
						fileList.Add(file);
					}
				}
				fileList.Sort();
			}

			for (int i = 0; i < fileList.Count; i++)
			{
				string file = (string)fileList[i];
				if (File.Exists(file))
				{
					try
					{
						orders dayOrders = new orders();
						dayOrders.ReadXml(file, System.Data.XmlReadMode.Auto);
						_orderControl.Push(dayOrders);
					}
					catch (Exception ex)
					{
						Context.Current.AppLog.WriteException(ex);
					}
				}
				// Example: with 4 files progress runs 25, 50, 75, 100; the final report still
				// fires when no file was found.
				ReceiveOperationProgress((i + 1) * 100 / fileList.Count);
			}
			ReceiveOperationProgress(100);
		}

		public void RegisterOperationSubscriber(IOperationSubscriber subscriber)
		{
			subscriberList.Add(subscriber);
		}

		public string GetName()
		{
			return "LoadOrdersOperation";
		}

		#endregion
	}
}
