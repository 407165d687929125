/*
 * Watches a remote order service on a timer and raises events for new orders, order messages, shop
 * BBS posts and goods comments. Each timer tick, in MonitorTask, may first re-validate the login,
 * then advances _taskState by one step. The cycle runs: start a check for new order IDs, read that
 * result and queue the IDs, fetch the queued orders one at a time, then deliver them all and start
 * a new check. Start, Stop and the tick share _syncRoot, _isRunning and _taskRunning, so a Stop
 * during a tick leaves the proxies to EndMonitorTask.
 */
using System;
using System.Threading;
using ShopLib;
using ShopLib.Util;
using ShopLib.Proxy;
using ZenvaDor.Schema;
using ZenvaDor.Protocol;
using SoapProxy;

namespace ShopReminder.Components
{
	public class ReminderMonitor
	{
		/// <summary>
		/// Counts calls to MonitorCheckTask. It picks which of three extra polls runs on a call,
		/// and cycles back to 1 after the value 5.
		/// </summary>
		private int _checkMessageInterval = 0;

		#region New Receive Task
		/// <summary>
		/// Steps of the receive cycle. MonitorTask's switch ignores Unstarted and Stopped.
		/// </summary>
		private enum TaskStateType {Unstarted, Started, Checking, DataChecked, DataReceiving, DataReceived, Stopped}
		#endregion


		/// <summary>
		/// Read once, when the class is first used; for example 30 configured seconds give 30000
		/// ms.
		/// </summary>
		private static readonly int MonitorInterval = SysConfig.MonitorIntervalSeconds*1000;

		private Timer _monitorTimer = null;
		private bool _isRunning = false;
		private OrderProxy _checkProxy = null;
		private OrderProxy _dataProxy = null;
		private MonitorStatusType curStatus = MonitorStatusType.None;
		/// <summary>
		/// Starts at construction time, so the first login check waits a full
		/// ValidateLoginIntervalSeconds. It is set to MinValue after a failed login so the next
		/// tick checks again.
		/// </summary>
		private DateTime _lastValidateLoginTime = DateTime.Now;
		/// <summary>
		/// Queue of order IDs still to be fetched. It is filled from a check result and popped one
		/// ID per StartDataTask.
		/// </summary>
		private OrderStatControl _statControl = new OrderStatControl();
		/// <summary>
		/// Collects every order fetched in the current round. StartCheckTask clears it, and
		/// MonitorDataTask hands it on in NewOrderReceived.
		/// </summary>
		private OrderControl _orderControl = new OrderControl();
		/// <summary>
		/// IDs from the check that no fetched order has yet matched. Anything left over is
		/// re-queued once when the fetch queue runs dry.
		/// </summary>
		private System.Collections.ArrayList _waitingOrderList = new System.Collections.ArrayList();

		/// <summary>
		/// Failed fetches in a row. It is reset by a success or by giving up on an order.
		/// </summary>
		private int _dataFailCount = 0;
		private TaskStateType _taskState = TaskStateType.Unstarted;

		//Start、Stop 与定时任务之间的同步；定时任务执行中时 Stop 不释放代理，由任务结束时释放
		private readonly object _syncRoot = new object();
		private bool _taskRunning = false;

		/// <summary>
		/// 构造函数
		/// </summary>
		public ReminderMonitor()
		{}

		#region 属性
		public bool IsRunning
		{
			get {return _isRunning;}
		}
		/// <summary>
		/// Counts only the orders of the current round, because StartCheckTask clears
		/// _orderControl.
		/// </summary>
		public int OrderCountReceived
		{
			get {return _orderControl.OrderCount;}
		}
		#endregion

		#region Event
		public event NewOrderReceivedEventHandler NewOrderReceived;
		public event MonitorStatusChangedHandler MonitorStatusChanged;
		public event NewOrderMessageReceivedEventHandler NewOrderMessageReceived;
		public event NewShopBbsReceivedEventHandler NewShopBbsReceived;
		public event NewGoodsCommentReceivedEventHandler NewGoodsCommentReceived;
		public event NewOrderStatReceivedEventHandler NewOrderStatReceived;

		#endregion

		public void Start()
		{
			lock (_syncRoot)
			{
				if (!_isRunning)
				{
					Context.Current.AppLog.WriteDebug("Monitor:Start");
					_isRunning = true;
					_taskState = TaskStateType.Started;
					// A due time of 0 makes the first tick run at once; after that the tick
					// re-arms the timer itself.
					_monitorTimer = new Timer(new TimerCallback(this.MonitorTask),null,0,MonitorInterval);
				}
			}
		}
		public void Stop()
		{
			Context.Current.AppLog.WriteDebug("Monitor:Stop");
			lock (_syncRoot)
			{
				if (_monitorTimer != null)
				{
					_monitorTimer.Dispose();
					_monitorTimer = null;
				}
				// A running tick may still be using the proxies, so they are left for
				// EndMonitorTask to release.
				if (!_taskRunning)
				{
					if (_checkProxy != null)
					{
						_checkProxy.Dispose();
						_checkProxy = null;
					}
					if (_dataProxy != null)
					{
						_dataProxy.Dispose();
						_dataProxy = null;
					}
				}
				// Start sets this back to Started, so a restart begins with a fresh check.
				_taskState = TaskStateType.Stopped;

				_isRunning = false;
			}
		}

		/// <summary>
		/// 定时任务结束；执行中被停止时，在这里释放代理
		/// </summary>
		private void EndMonitorTask()
		{
			lock (_syncRoot)
			{
				_taskRunning = false;
				// Stop ran while this tick was busy. Calling it again now that _taskRunning is
				// false disposes the proxies; the lock on _syncRoot can be entered again by the
				// same thread.
				if (!_isRunning)
				{
					Stop();
				}
			}
		}

		/// <summary>
		/// Replaces any earlier check proxy and starts an asynchronous request for order IDs after
		/// LastCheckOrderTime. MonitorCheckTask then polls it on later ticks.
		/// </summary>
		private void StartCheckTask()
		{
			if (_checkProxy != null)
			{
				_checkProxy.Dispose();
				_checkProxy = null;
			}
			_checkProxy = new OrderProxy(SysConfig.BeldeVanApiServiceUrl,SysConfig.ProxyConfig,SysConfig.ServiceToken);
			_checkProxy.CheckNewOrder(SysConfig.ShopID,SysConfig.LastCheckOrderTime,true,SysConfig.CheckIntervalSeconds,SysConfig.CheckTaskTimeoutSeconds);
			_taskState = TaskStateType.Checking;

			// A new round begins here, so orders delivered in the last round are dropped.
			_orderControl.Clear();
		}
		private void MonitorCheckTask()
		{
			//Called in MonitorTask
			if (_checkProxy.Receiver.IsReceived)
			{
				// Locks the receiver and tests IsReceived again, so the response is read only if
				// it is still marked received once the lock is held.
				lock(_checkProxy.Receiver)
				{
					if (_checkProxy.Receiver.IsReceived)
					{
						GetNewOrderID_ResponseObject checkResult = (GetNewOrderID_ResponseObject)_checkProxy.Receiver.Response;
						if (checkResult != null && checkResult.ResultOK)
						{
							_checkProxy.EndAsync();
							// The IDs go both to the fetch queue and to the waiting list. That
							// lets MonitorDataTask later find IDs whose orders never came back.
							string[] orderIDs = new string[checkResult.MainData.OrderIDList.Count];
							checkResult.MainData.OrderIDList.CopyTo(orderIDs);
							_waitingOrderList.AddRange(orderIDs);
							this._statControl.Push(checkResult.MainData.OrderIDList);
							_taskState = TaskStateType.DataChecked;
							// Raised even when zero IDs came back. In that case StartDataTask
							// finds the queue empty and sends the cycle back to Started.
							OnNewOrderStatReceived(orderIDs.Length);
							if (checkResult.MainData.OrderIDList.Count > 0)
							{
								Context.Current.AppLog.WriteDebug("Monitor:" + checkResult.MainData.OrderIDList.Count.ToString() + " New Order Checked");
							}
						}
						else
						{
							// On failure the state stays Checking. The reset below clears the
							// receiver, so a later tick restarts the check once the proxy stops
							// running.
							Context.Current.AppLog.WriteDebug("Monitor:Check New Order Fail:" + (checkResult!=null?checkResult.MainData.ErrorInfo:"Response Is Null"));
						}
						_checkProxy.Receiver.Reset();
					}
				}
			}
			else if (!_checkProxy.IsRunning)
			{ 
				// The proxy ended without a response, for example after its timeout, so the check
				// is started again with a new proxy.
				StartCheckTask();
			}

			// Starting from 0, calls see 0, 1, 2, 3, 4, 5, then 1 again after the reset. Order
			// messages are polled at 1, shop BBS at 3 and goods comments at 5, each once every
			// five calls after the first.
			if (_checkMessageInterval == 1)
			{
				try
				{
					string rawData = SoapProxy.ProxyFactory.GetApiProxy(SysConfig.BeldeVanSoapApiServiceUrl,SysConfig.ServiceToken).GetNewOrderMessage(SysConfig.ShopID,Utils.DateTimeToSeconds(SysConfig.LastCheckOrderMessageTime));
					orderMessages messages = new orderMessages();
					System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(rawData,System.Xml.XmlNodeType.Document,null);
					// With no resolver, the reader does not load external resources named in the
					// returned document.
					reader.XmlResolver = null;
					messages.ReadXml(reader);
					// Only a result of exactly one row moves LastCheckOrderMessageTime to that
					// row's uptimestring and raises the event. Any other row count leaves the
					// stored time as it is.
					if (messages.orderMessage.Rows.Count == 1)
					{
						orderMessages.orderMessageRow row = (orderMessages.orderMessageRow)messages.orderMessage.Rows[0];
						SysConfig.LastCheckOrderMessageTime = Utils.ParseDateTime(row.uptimestring,Utils.MinSqlDateTime);
						OnNewOrderMessageReceived(messages);
					}
				}
				catch (Exception ex)
				{
					// Poll errors are only logged, so the order check above is not affected and
					// the next cycle tries again.
					Context.Current.AppLog.WriteException(ex);
				}
			}
			else if (_checkMessageInterval == 3)
			{
				try
				{
					string rawData = SoapProxy.ProxyFactory.GetApiProxy(SysConfig.BeldeVanSoapApiServiceUrl,SysConfig.ServiceToken).GetNewShopBBS(SysConfig.ShopID,Utils.DateTimeToSeconds(SysConfig.LastCheckShopBBSTime));
					shopBbsList messages = new shopBbsList();
					System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(rawData,System.Xml.XmlNodeType.Document,null);
					reader.XmlResolver = null;
					messages.ReadXml(reader);
					if (messages.shopBbs.Rows.Count == 1)
					{
						shopBbsList.shopBbsRow row = (shopBbsList.shopBbsRow)messages.shopBbs.Rows[0];
						SysConfig.LastCheckShopBBSTime = Utils.ParseDateTime(row.uptimestring,Utils.MinSqlDateTime);
						OnNewShopBbsReceived(messages);
					}
				}
				catch (Exception ex)
				{
					Context.Current.AppLog.WriteException(ex);
				}

			}
			else if (_checkMessageInterval == 5)
			{
				// Set to 0 here so that the increment at the end of the method leaves it at 1.
				_checkMessageInterval = 0;
				try
				{
					string rawData = SoapProxy.ProxyFactory.GetApiProxy(SysConfig.BeldeVanSoapApiServiceUrl,SysConfig.ServiceToken).GetNewGoodsComment(SysConfig.ShopID,Utils.DateTimeToSeconds(SysConfig.LastCheckGoodsCommentTime));
					goodsComments messages = new goodsComments();
					System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(rawData,System.Xml.XmlNodeType.Document,null);
					reader.XmlResolver = null;
					messages.ReadXml(reader);
					if (messages.goodsComment.Rows.Count == 1)
					{
						goodsComments.goodsCommentRow row = (goodsComments.goodsCommentRow)messages.goodsComment.Rows[0];
						SysConfig.LastCheckGoodsCommentTime = Utils.ParseDateTime(row.uptimestring,Utils.MinSqlDateTime);
						OnNewGoodsCommentReceived(messages);
					}
				}
				catch (Exception ex)
				{
					Context.Current.AppLog.WriteException(ex);
				}

			}
			_checkMessageInterval +=1;
		}

		private void StartDataTask()
		{
			// Starts one asynchronous fetch for the next queued ID. MonitorDataTask polls it on
			// later ticks.
			if (!_statControl.Empty)
			{

				if (_dataProxy != null)
				{
					_dataProxy.Dispose();
					_dataProxy = null;
				}
				string orderId = _statControl.Pop();
				Context.Current.AppLog.WriteDebug("Monitor:Start Receive Order " + orderId);
				_dataProxy = new OrderProxy(SysConfig.BeldeVanApiServiceUrl,SysConfig.ProxyConfig,SysConfig.ServiceToken);
				_dataProxy.GetOrder(SysConfig.ShopID,orderId,true,SysConfig.ReceiveDataIntervalSeconds,SysConfig.ReceiveDataTimeoutSeconds);
				_taskState = TaskStateType.DataReceiving;
				return;
			}
			// With nothing queued, the next tick starts a new check instead.
			_taskState = TaskStateType.Started;
		}
		private void MonitorDataTask()
		{
			//Called in MonitorTask
			if (_dataProxy.Receiver.IsReceived)
			{
				// Same lock and re-check on the receiver as in MonitorCheckTask.
				lock(_dataProxy.Receiver)
				{
					if (_dataProxy.Receiver.IsReceived)
					{
						GetOrderInfo_ResponseObject dataResult = (GetOrderInfo_ResponseObject)_dataProxy.Receiver.Response;
						if (dataResult != null && dataResult.ResultOK)
						{
							_dataFailCount = 0;
							Context.Current.AppLog.WriteDebug("Monitor:" + dataResult.MainData.OrderData.order.Rows.Count.ToString() + " Order Received");
							_dataProxy.EndAsync();
							// Orders pile up in _orderControl until the whole queue is drained,
							// and are then delivered as one set.
							_orderControl.Push(dataResult.MainData.OrderData);
							if (_statControl.Empty)
							{
#region 过滤订单
								//此处过滤出的订单功能可实现业务需求，现在如此操作，
								//仅仅因为发现shopExServer的新订单数量与getorderinfo获取的订单数目不等原因。
								//precondition: count(_orderControl.getOrderInfo()) <= _statControl.Orderstat();
								foreach (orders.orderRow ord in _orderControl.Orders.order.Rows)
								{
									// Example: checked IDs A, B and C with fetched orders A and C
									// leave B. B is queued again and the list is cleared. When the
									// queue next drains, nothing is left, so the orders are
									// delivered.
									_waitingOrderList.Remove(ord.orderid);
								}
								if (_waitingOrderList.Count > 0)
								{
									//未取到的订单只再取一次，免得一直重取
									_statControl.Push(_waitingOrderList);
									_waitingOrderList.Clear();
									StartDataTask();
								}
								else
								{
									DateTime lastOrderTime = _orderControl.GetLastOrderTime();
									// LastCheckOrderTime only ever moves forward here, so older
									// orders in this set never wind it back.
									if (lastOrderTime > SysConfig.LastCheckOrderTime)
									{
										SysConfig.LastCheckOrderTime = lastOrderTime;
									}
									OnNewOrderReceived(_orderControl.Orders);
									// On the next tick StartCheckTask begins a new round.
									_taskState = TaskStateType.DataReceived;
								}
#endregion

							}
							else
							{
								// More IDs are queued, so the next tick starts fetching the next
								// one.
								_taskState = TaskStateType.DataChecked;
							}
						}
						else
						{
							Context.Current.AppLog.WriteDebug("Monitor:Receive Data Fail:" + (dataResult!=null?dataResult.MainData.ErrorInfo:"Response Is Null"));
							_dataFailCount +=1;
							// A setting of -1 turns off the limit, so failed fetches are never
							// given up here.
							if (SysConfig.DataFailTryAgainTimes != -1)
							{
								// With a limit of 2, the third failure in a row gives up. The ID
								// is dropped from the waiting list so it is not queued again, and
								// the cycle moves on to the next queued ID.
								if (_dataFailCount > SysConfig.DataFailTryAgainTimes)
								{
									_dataFailCount = 0;
									_waitingOrderList.Remove(_dataProxy.OrderIdOfReceiving);
									_dataProxy.EndAsync();
									_taskState = TaskStateType.DataChecked;
								}
							}
						}
						// Cleared after success or failure, so the same response is never handled
						// twice.
						_dataProxy.Receiver.Reset();
					}
				}
			}
			else if (!_dataProxy.IsRunning)
			{
				// The fetch ended without a response, so StartDataTask starts the next queued ID,
				// or goes back to Started if the queue is empty.
				StartDataTask();
			}
		}

		private void MonitorTask(object state)
		{
			// Timer callbacks run on thread-pool threads. This makes the tick and every event
			// handler it calls use the application culture.
			System.Threading.Thread.CurrentThread.CurrentCulture = Context.Current.Culture;
			System.Threading.Thread.CurrentThread.CurrentUICulture = Context.Current.Culture;

			lock (_syncRoot)
			{
				//已停止或上一次任务还在执行时不执行
				if (!_isRunning || _taskRunning)
				{
					return;
				}
				_taskRunning = true;
				if (_monitorTimer != null)
				{
					// Pauses the timer while the tick works; the finally block or the
					// login-failure path arms it again.
					_monitorTimer.Change(Timeout.Infinite,Timeout.Infinite);
				}
			}

			Context.Current.AppLog.DelayWriteDebug("Monitor:Running",SysConfig.DelayLogSeconds,true);
			// Validation happens at most once per ValidateLoginIntervalSeconds. The status events
			// fire only when the status actually changes.
			if ((DateTime.Now - _lastValidateLoginTime).TotalSeconds > SysConfig.ValidateLoginIntervalSeconds)
			{
				_lastValidateLoginTime = DateTime.Now;
				bool loginSuccess = false;
				try 
				{
					LoginProxy proxy = new LoginProxy(SysConfig.BeldeVanApiServiceUrl,SysConfig.ProxyConfig,SysConfig.ServiceToken);
					proxy.Login(SysConfig.ServerAdminLoginAs,SysConfig.ServerAdminUser,SysConfig.ServerAdminPassword,false);
					if (proxy.LoginOK)
					{
						loginSuccess = true;
						OnMonitorStatusChanged(MonitorStatusType.Online);
					}
					else
					{
						OnMonitorStatusChanged(MonitorStatusType.Offline);
					}
				}
				catch
				{
					// Any exception from the login, or from an Online handler, counts as Offline.
					// The inner catch also swallows exceptions thrown by the Offline handlers.
					try {OnMonitorStatusChanged(MonitorStatusType.Offline);}catch{}
				}

				if (!loginSuccess)
				{
					//重试时再次验证登录
					_lastValidateLoginTime = DateTime.MinValue;
					lock (_syncRoot)
					{
						if (_monitorTimer != null)
						{
							// After a failed login the timer fires every TryAgainSeconds, not
							// every MonitorInterval, until a login succeeds.
							_monitorTimer.Change(SysConfig.TryAgainSeconds*1000,SysConfig.TryAgainSeconds*1000);
						}
					}
					EndMonitorTask();
					return;
				}
			}

			try
			{
				// Each tick advances the cycle by at most one step, so a full round takes several
				// ticks.
				switch (_taskState)
				{
					case TaskStateType.Started:
						StartCheckTask();
						break;
					case TaskStateType.Checking:
						MonitorCheckTask();
						break;
					case TaskStateType.DataChecked:
						StartDataTask();
						break;
					case TaskStateType.DataReceiving:
						MonitorDataTask();
						break;
					case TaskStateType.DataReceived:
						StartCheckTask();
						break;
				}
			}
			finally
			{
				lock (_syncRoot)
				{
					if (_monitorTimer != null)
					{
						// The due time is counted from the end of the tick, so there is always a
						// full interval between ticks.
						_monitorTimer.Change(MonitorInterval,MonitorInterval);
					}
				}
				EndMonitorTask();
			}
			
		}

		#region Events
		private void OnNewOrderStatReceived(int newOrderCount)
		{
			if (NewOrderStatReceived != null)
			{
				NewOrderStatReceived(newOrderCount);
			}
		}
		private void OnNewOrderReceived(orders neworders)
		{
			Context.Current.AppLog.WriteDebug("Monitor:" + neworders.order.Rows.Count.ToString() + " New Orders Received");
			if(NewOrderReceived != null)
			{
				NewOrderReceived(neworders);
			}
		}

		private void OnMonitorStatusChanged(MonitorStatusType status)
		{
			// curStatus starts as None, so the first Online or Offline result always raises the
			// event.
			if (curStatus != status)
			{
				curStatus = status;
				Context.Current.AppLog.WriteDebug("Monitor:Status Changed To " + MonitorStatusTypeHelper.GetDescription(curStatus));
				if (MonitorStatusChanged != null)
				{
					MonitorStatusChanged(status);
				}
			}
		}
		private void OnNewOrderMessageReceived(orderMessages messages)
		{
			Context.Current.AppLog.WriteDebug("Monitor:" + messages.orderMessage.Rows.Count.ToString() + " New Orders Messages Received");
			if(NewOrderMessageReceived != null)
			{
				NewOrderMessageReceived(messages);
			}
		}
		private void OnNewShopBbsReceived(shopBbsList bbs)
		{
			Context.Current.AppLog.WriteDebug("Monitor:" + bbs.shopBbs.Rows.Count.ToString() + " New Shop BBS Received");
			if(NewShopBbsReceived != null)
			{
				NewShopBbsReceived(bbs);
			}
		}
		private void OnNewGoodsCommentReceived(goodsComments comments)
		{
			Context.Current.AppLog.WriteDebug("Monitor:" + comments.goodsComment.Rows.Count.ToString() + " New Goods Comment Received");
			if(NewGoodsCommentReceived != null)
			{
				NewGoodsCommentReceived(comments);
			}
		}
		#endregion
	}
}
