/*
 * Drives the progress form from its timer. The first tick starts the operation on a new thread
 * using the context culture. Later ticks copy the reported percent to the bar and close the form
 * when the thread ends or the timeout passes.
 */
using System;
using System.Threading;
using ShopLib;

namespace ShopUI
{
	/// <summary>
	/// 进度窗口：在后台线程中执行操作
	/// </summary>
	public partial class ProgressForm
	{
		/// <summary>
		/// 操作最近报告的进度（百分比）
		/// </summary>
		private int _percent = 0;

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			//第一次触发时启动操作
			if (_taskThread == null)
			{
				_startTime = DateTime.Now;
				_taskThread = new Thread(new ThreadStart(_op.ExecOperation));
				// Gives the worker thread the chosen language, so resource strings looked up
				// inside the operation match the UI.
				_taskThread.CurrentCulture = Context.Current.Culture;
				_taskThread.CurrentUICulture = Context.Current.Culture;
				_taskThread.Start();
				return;
			}

			this.pgb.Value = _percent;
			if (!_taskThread.IsAlive)
			{
				//操作完成
				this.timer1.Enabled = false;
				this.pgb.Value = this.pgb.Maximum;
				this.Close();
			}
			else if (_timeoutSeconds > 0 && (DateTime.Now - _startTime).TotalSeconds > _timeoutSeconds)
			{
				//超时
				this.timer1.Enabled = false;
				this.Close();
			}
		}
	}
}
