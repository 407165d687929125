/*
 * Refreshes stored order files with current data from the order service and reports progress to
 * registered subscribers. A six-character date covers every eight-digit .dat file in that month
 * folder; an eight-character date covers just that day's file. Each order is fetched on its own
 * and merged over the local copy, and the file is rewritten. The results end up in AllOrders and
 * the most recent error in ErrorMessage. A date of any other length does nothing except report
 * 100.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Text.RegularExpressions;
using ShopLib;
using ShopLib.Util;
using ShopLib.Operation;
using ShopLib.Proxy;
using ZenvaDor.Schema;

namespace ShopReminder.Components
{
	public class SyncOrdersOperation : IOperation
	{
		private Timer timer; 
		private string _date;
		private ArrayList subscriberList = new ArrayList();
		
		private string _errorMessage = "";
		private bool _execComplete = false;
		private orders _allOrders = new orders();
		/// <summary>
		/// Starts at 10, and the file loop adds at most 80 on top of it.
		/// </summary>
		private int progress = 10;

		public SyncOrdersOperation(string date)
		{
			_date = date;
		}
		public orders AllOrders
		{
			get{return _allOrders;}
		}
		public string ErrorMessage
		{
			get{return _errorMessage;}
		}

		#region implements
		private void ReceiveOperationProgress(int percent)
		{
			foreach(IOperationSubscriber subscriber in subscriberList)
			{
				subscriber.ReceiveOperationProgress(percent);
			}
		}
		private void UpdateOperationProgress(object state)
		{
			try
			{
				if (timer != null)
				{
					timer.Change(Timeout.Infinite,Timeout.Infinite);
				}
				if (_execComplete)
				{
					this.ReceiveOperationProgress(100);
					if (timer != null)
					{
						timer.Dispose();
						timer = null;
					}
				}
				else
				{
					// While work is still going on, the reported value wraps around: at 99 or more
					// it reports 100, then restarts at 0.
					if (progress >= 99)
					{
						this.ReceiveOperationProgress(100);
						this.progress = 0;
						this.ReceiveOperationProgress(progress++);
					}
					else
					{
						this.ReceiveOperationProgress(progress++);
					}
				}
			}
			finally
			{
				if (timer != null)
				{
					// Re-arms every 200 ms unless the completed branch above has already disposed
					// and cleared the timer.
					timer.Change(200,200);
				}
			}
		}
		#endregion 


		public void ExecOperation()
		{
			try
			{
				ReceiveOperationProgress(progress);
				OrderProxy proxy = new OrderProxy(SysConfig.BeldeVanApiServiceUrl,SysConfig.ProxyConfig,SysConfig.ServiceToken);
				OrderControl control = new OrderControl();
				// Month mode: a missing folder is created, and only files whose base name is
				// exactly eight digits are used.
				if (_date.Length == 6)
				{
					string dir = Path.Combine(SysConfig.OrderDataPath,_date);
					FileHelper.EnsurePath(dir);
                    
					ArrayList fileList = new ArrayList();
					Regex reg = new Regex(@"^\d{8}$");
					foreach (string file in Directory.GetFiles(dir,"*.dat"))
					{
						string fileName = Path.GetFileNameWithoutExtension(file);
						if (reg.IsMatch(fileName))
						{
							fileList.Add(fileName);
						}
					}
					int increment = 0;
					if (fileList.Count > 0)
					{
						// Integer division: 3 files give 26 each, and more than 80 files give 0,
						// so progress stops moving.
						increment = 80/fileList.Count;
					}
					foreach (string fileName in fileList)
					{
						try
						{
							orders orders = new orders();
							string fileFull = Path.Combine(dir,fileName + ".dat");
							orders.ReadXml(fileFull,System.Data.XmlReadMode.Auto);
							if (orders.order.Rows.Count > 0)
							{
								// Example: 26 points spread over 4 orders gives 6 per order.
								int orderIncrement = increment/orders.order.Rows.Count;
								OrderControl innerControl = new OrderControl();
								//先放入本地的订单，取不到最新信息的订单保留原样
								innerControl.Push(orders);
								foreach (orders.orderRow row in orders.order.Rows)
								{
									ReceiveOperationProgress(progress);
									progress = progress + orderIncrement;
									// The result is read from proxy.Orders right after this call.
									// This branch has no try around each order, so one failing
									// fetch skips the rest of that file.
									proxy.GetOrder(SysConfig.ShopID,row.orderid,false,0,0);
									if (proxy.Orders != null && proxy.Orders.order.Rows.Count > 0)
									{
										innerControl.Push(proxy.Orders);
									}
								}
								innerControl.Orders.WriteXml(fileFull,System.Data.XmlWriteMode.IgnoreSchema);
								// Reads the rewritten file into _allOrders, which builds up the
								// whole month across files.
								_allOrders.ReadXml(fileFull,System.Data.XmlReadMode.Auto);
							}
							else
							{
								ReceiveOperationProgress(progress);
								progress = progress + increment;
							}
							control.InitOrderDataSet(_allOrders);
						}
						catch (Exception ex)
						{
							// Only the latest message is kept. Processing goes on with the next
							// file.
							_errorMessage = ex.Message;
							Context.Current.AppLog.WriteException(ex);
						}
					}
				}
				else if (_date.Length == 8)
				{
					string dir = Path.Combine(SysConfig.OrderDataPath,_date.Substring(0,6));
					FileHelper.EnsurePath(dir);
					// Day mode: the file lives in the month folder named by the first six
					// characters. If the file is missing, nothing is fetched.
					string file = Path.Combine(dir,_date + ".dat");
					if (File.Exists(file))
					{
						try
						{
							orders orders = new orders();
							orders.ReadXml(file,System.Data.XmlReadMode.Auto);
							int increment = 0;
							if (orders.order.Rows.Count > 0)
							{
								increment = 80/orders.order.Rows.Count;
							}
							OrderControl innerControl = new OrderControl();
							//先放入本地的订单，取不到最新信息的订单保留原样
							innerControl.Push(orders);
							foreach (orders.orderRow row in orders.order.Rows)
							{
								ReceiveOperationProgress(progress);
								progress = progress + increment;
								try
								{
									// Here each fetch has its own try, so one failing order keeps
									// its local copy and the loop carries on.
									proxy.GetOrder(SysConfig.ShopID,row.orderid,false,0,0);
									if (proxy.Orders != null && proxy.Orders.order.Rows.Count > 0)
									{
										innerControl.Push(proxy.Orders);
									}
								}
								catch (Exception ex)
								{
									Context.Current.AppLog.WriteException(ex);
								}
							}
							innerControl.Orders.WriteXml(file,System.Data.XmlWriteMode.IgnoreSchema);
							// Replaces _allOrders rather than merging into it, because only one
							// file is read in this mode.
							_allOrders = innerControl.Orders;
							innerControl.InitOrderDataSet(_allOrders);
						}
						catch (Exception ex)
						{
							_errorMessage = ex.Message;
							Context.Current.AppLog.WriteException(ex);
						}
					}
				}
			}
			catch (Exception ex)
			{
				_errorMessage = ex.Message;
				Context.Current.AppLog.WriteException(ex);
			}
			catch
			{
				Context.Current.AppLog.WriteException(new ApplicationException("unknow error"));
			}
			// Runs after every path, including errors, so subscribers always see 100 before
			// completion is flagged.
			ReceiveOperationProgress(100);
			_execComplete = true;
		}
		public void RegisterOperationSubscriber(IOperationSubscriber subscriber)
		{
			subscriberList.Add(subscriber);
		}
		
		public string GetName()
		{
			return "GetOrderInfo";
		}
	}
}
