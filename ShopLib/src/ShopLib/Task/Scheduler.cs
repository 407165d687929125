/*
 * Runs a ThreadStart either once on a new thread, or repeatedly under a supervising loop thread
 * that wakes about once a second. Every thread it creates takes its culture from Context.Current.
 * In interval mode the loop starts a task thread when none exists, drops a finished one only after
 * more than the interval has passed since it started, and aborts one still running past the
 * timeout. BeginTask always calls EndTask first, so one scheduler runs at most one task at a time.
 */
using System.Threading;
using ShopLib.Util;
using ShopLib;

namespace ShopLib.Task
{
	/// <summary>
	/// 实时订单执行计划
	/// </summary>
	public class Scheduler
	{
		private ThreadStart _taskMain;
		/// <summary>
		/// In once mode this is the only thread; in interval mode it is replaced by ScheduleMain
		/// after each run.
		/// </summary>
		private Thread _taskThread = null;
		/// <summary>
		/// Seconds since the current task thread started, counted by the loop after each one-second
		/// sleep, so it is approximate.
		/// </summary>
		private int _taskExecSeconds = 0;
		private int _taskIntervalSeconds = 30;
		private int _taskTimeoutSeconds = 30;
		private bool _runTaskOnce = false;

		private Thread _mainThread = null;

		/// <summary>
		/// 初始化 Scheduler 新实例。
		/// </summary>
		public Scheduler()
		{
		}

		/// <summary>
		/// 检查线程是否处于活动状态
		/// </summary>
		/// <returns>如果没有开始或者开始后终止返回false</returns>
		public bool IsTaskAlive
		{
			get
			{
				// Which thread counts as alive depends on the mode; in interval mode the loop
				// thread stays alive across runs.
				if (_runTaskOnce)
				{
					return _taskThread != null && _taskThread.IsAlive;
				}
				else
				{
					return _mainThread != null && _mainThread.IsAlive;
				}
			}
		}

		/// <summary>
		/// 终止任务线程
		/// </summary>
		public void EndTask()
		{
			if (_mainThread != null && _mainThread.IsAlive)
			{
				_mainThread.Abort();
				//等循环结束，免得它在清理之后又启动任务线程
				_mainThread.Join();
			}
			_mainThread = null;

			// The task thread is aborted only after the loop has stopped, so the loop cannot start
			// a replacement in between.
			if (_taskThread != null && _taskThread.IsAlive)
			{
				_taskThread.Abort();
			}
			_taskThread = null;
		}

		/// <summary>
		/// 开始任务，并只执行一次便停止
		/// </summary>
		/// <param name="taskMain">要执行的操作</param>
		public void BeginTaskOnce(ThreadStart taskMain)
		{
			// Interval and timeout are passed as 0 because the once path never reads them.
			this.BeginTask(taskMain, 0, 0, true);
		}

		/// <summary>
		/// 开始按时间循环的任务
		/// </summary>
		/// <param name="taskMain">要执行的操作</param>
		/// <param name="taskIntervalSeconds">操作执行间隔时间（秒）</param>
		/// <param name="taskTimeoutSeconds">单个操作超时时间（秒）</param>
		public void BeginTaskInterval(ThreadStart taskMain, int taskIntervalSeconds, int taskTimeoutSeconds)
		{
			this.BeginTask(taskMain, taskIntervalSeconds, taskTimeoutSeconds, false);
		}

		private void BeginTask(ThreadStart taskMain, int taskIntervalSeconds, int taskTimeoutSeconds, bool runOnce)
		{
			// Stops whatever ran before, so starting a new task silently replaces the old one.
			this.EndTask();

			_runTaskOnce = runOnce;

			if (runOnce)
			{
				_taskThread = new Thread(taskMain);
				_taskThread.CurrentCulture = Context.Current.Culture;
				_taskThread.CurrentUICulture = Context.Current.Culture;
				_taskThread.Start();
			}
			else
			{
				_taskMain = taskMain;
				_taskIntervalSeconds = taskIntervalSeconds;
				_taskTimeoutSeconds = taskTimeoutSeconds;

				_mainThread = new Thread(new ThreadStart(this.ScheduleMain));
				_mainThread.CurrentCulture = Context.Current.Culture;
				_mainThread.CurrentUICulture = Context.Current.Culture;
				_mainThread.Start();
			}
		}

		private void ScheduleMain()
		{
			while (true)
			{
				//检查是否执行完成并且时间超过近期限定
				if (_taskThread != null)
				{
					// Example with interval 30: the count is reset to 0 at start and reaches 31 on
					// the 31st check, so a quick task is dropped and restarted about 31 seconds
					// after its previous start.
					if (_taskThread.ThreadState == ThreadState.Stopped 
						&& _taskExecSeconds > _taskIntervalSeconds)
					{
						_taskThread = null;
					}
				}

				//检查是否没有或者发现的时间相当远
				if (_taskThread == null)
				{
					//没有，则启动一个
					_taskThread = new Thread(_taskMain);
					_taskThread.CurrentCulture = Context.Current.Culture;
					_taskThread.CurrentUICulture = Context.Current.Culture;
					_taskThread.Start();
					_taskExecSeconds = 0;
				}
				else
				{
					//检查是否执行超时（只对仍在执行的任务）
					if (_taskExecSeconds > _taskTimeoutSeconds && _taskThread.IsAlive)
					{
						//超时则取消
						if (_taskThread.IsAlive)
						{
							//当前操作终止
							_taskThread.Abort();
						}

						_taskThread = null;
						_taskExecSeconds = 0;
					}
				}

				// The one-second sleep sets the loop's resolution; intervals and timeouts are
				// checked only at these ticks.
				Thread.Sleep(1000);
				_taskExecSeconds ++;
			}
		}
	}
}
