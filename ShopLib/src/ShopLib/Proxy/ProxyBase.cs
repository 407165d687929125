/*
 * Holds the state shared by the API proxies: service URL, proxy settings, token, one
 * ServiceReceiver that collects each call's outcome, and one Scheduler for asynchronous runs. Both
 * the receiver and the scheduler are created per instance, so separate proxies never share
 * results. The status properties simply read the receiver and the scheduler, and Dispose only ends
 * any running task.
 */
using ZenvaDor.Protocol;

namespace ShopLib.Proxy
{
	/// <summary>
	/// 代理类的基类
	/// </summary>
	public class ProxyBase : System.IDisposable
	{
		protected ShopLib.Task.Scheduler _schd;
		/// <summary>
		/// Written by HttpPostService from request threads and read by subclass properties; derived
		/// calls reset it before each request.
		/// </summary>
		protected ServiceReceiver _receiver;
		protected string _serviceUrl;
		protected ServiceToken _token;
		protected WebProxyConfig _proxyConfig;
	
		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="serviceUrl">公共API的url</param>
		/// <param name="proxyConfig">使用代理时的代理服务器配置</param>
		/// <param name="token">Token类</param>
		public ProxyBase(string serviceUrl, WebProxyConfig proxyConfig, ServiceToken token)
		{
			_serviceUrl = serviceUrl;
			_token = token;
			_proxyConfig = proxyConfig;
			_receiver = new ServiceReceiver();
			_schd = new ShopLib.Task.Scheduler();
		}

		/// <summary>
		/// 发送操作请求后是否得到响应并且请求被API接收
		/// </summary>
		public bool ResultOK
		{
			get
			{	
				// True only after a response object (not just an exception) has arrived and that
				// response reports success.
				return _receiver.IsReceived && _receiver.Response != null && _receiver.Response.ResultOK;
			}
		}

		/// <summary>
		/// 负责接收ZenvaDor.Protocol的接收器
		/// </summary>
		public ServiceReceiver Receiver
		{
			get
			{	
				return _receiver;
			}
		}

		/// <summary>
		/// 获取发送请求产生的异常
		/// </summary>
		public System.Exception ReceiverException
		{
			get
			{
				// Null while no request has failed; failed results returned by the server do not
				// set it.
				return _receiver.InnerException;
			}
		}

		/// <summary>
		/// 代理类是否在运行中
		/// </summary>
		public bool IsRunning
		{
			get
			{
				if (_schd != null)
				{
					// In interval mode this stays true between repeated runs until EndAsync is
					// called.
					return _schd.IsTaskAlive;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// 结束操作
		/// </summary>
		public void EndAsync()
		{
			// Aborts the scheduler's threads; safe to call when nothing is running, which is why
			// each request method calls it first.
			if (_schd != null)
			{
				_schd.EndTask();
			}
		}

		#region IDisposable 成员

		public void Dispose()
		{
			this.EndAsync();
		}
		#endregion

	}
}
