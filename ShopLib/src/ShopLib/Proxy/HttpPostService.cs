/*
 * Posts one protocol request to the service URL as a form-encoded HTTP POST, optionally through a
 * configured proxy, and delivers the outcome to a ServiceReceiver. The body carries the
 * URL-encoded request XML plus an MD5 signature of that XML concatenated with the token salt. The
 * response text is turned back into an object through the request's paired Response object.
 * ExecWebService never throws: every failure is logged with a 300-second distinct throttle and
 * handed to the receiver as an exception, so callers read results only through the receiver.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using ZenvaDor.Protocol;
using ShopLib.Util;

namespace ShopLib.Proxy
{
	/// <summary>
	/// 请求webservice服务
	/// </summary>
	public class HttpPostService
	{
		/// <summary>
		/// Supplies the XML body, the token salt used for signing, and the response prototype used
		/// for parsing.
		/// </summary>
		private RequestObject _request;
		private ServiceReceiver _receiver;
		private string _serviceUrl;
		private WebProxyConfig _proxyConfig;

		/// <summary>
		/// 初始化 HttpPostService 新实例。
		/// </summary>
		/// <param name="serviceUrl"></param>
		/// <param name="request"></param>
		/// <param name="receiver"></param>
		/// <param name="proxyConfig"></param>
		public HttpPostService(string serviceUrl, RequestObject request,
			ServiceReceiver receiver, WebProxyConfig proxyConfig)
		{
			_serviceUrl = serviceUrl;
			_request = request;
			_receiver = receiver;
			_proxyConfig = proxyConfig;
		}

		/// <summary>
		/// 调用API接口
		/// </summary>
		public void ExecWebService()
		{
			try
			{
				//连接的目的地
				HttpWebRequest req =
					(HttpWebRequest)WebRequest.Create(Utils.FormalUrl(_serviceUrl));

				//使用post提交方式
				req.Method = "POST";
				//内容类型上application/x-www-form-urlencoded
				req.ContentType = "application/x-www-form-urlencoded";

				//使用代理
				if (_proxyConfig.UseProxy)
				{
					//使用代理
					WebProxy proxy = new WebProxy(_proxyConfig.ProxyAddr, _proxyConfig.ProxyPort);
					// Proxy credentials are attached only when the configuration asks for them;
					// otherwise the proxy is used without authentication.
					if (_proxyConfig.ProxyNeedLogin)
					{
						proxy.Credentials = new NetworkCredential(_proxyConfig.ProxyLoginName, _proxyConfig.ProxyLoginPassword);
					}
					req.Proxy = proxy;
				}

				// 第一个参数:Xml内容（表单编码）
				string xmlContent = _request.SerializeToXml();
				// Only the xmldata value is URL-encoded; the signature is computed over the raw
				// XML plus salt, not over the encoded form.
				string data = "xmldata=" + HttpUtility.UrlEncode(xmlContent);
				// 第二个参数:签名
				//xmlContent + token.salt 进行MD5
				data = data + "&sign=" + Utils.MD5(xmlContent + _request.Token.Salt);

				//乱码问题
				byte[] byteData = Encoding.UTF8.GetBytes(data);

				// The length is the UTF-8 byte count of the whole body and must be set before the
				// request stream is opened.
				req.ContentLength = byteData.Length;
				Stream reqStream = req.GetRequestStream();
				reqStream.Write(byteData, 0, byteData.Length);
				reqStream.Close();

				//发送完请求需要处理返回数据
				HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
				// The response is decoded as UTF-8 regardless of any charset the server declares.
				StreamReader sr = new StreamReader(resp.GetResponseStream(), Encoding.UTF8);
				string responseData = sr.ReadToEnd();
				resp.Close();

				//接收到响应
				ResponseObject retObject = ParseResponseObject(responseData);

				// ParseResponseObject either returns a value or throws; a null would leave the
				// receiver untouched with IsReceived still false.
				if (retObject != null)
				{
					// The receiver is marked as received even for a failed result, which is only
					// noted in the debug log below.
					_receiver.ProcessResponse(retObject);
					if (!retObject.ResultOK)
					{
						Context.Current.AppLog.WriteDebug("Proxy:" + retObject.Command + " Fail:" + retObject.GetResponseMainData().ErrorInfo);
					}
				}
			}
			catch (System.UriFormatException ex)
			{
				// A malformed URL is wrapped in a localized message and the original exception is
				// kept as the inner exception.
				Context.Current.AppLog.DelayWriteException(ex, 300, true);
				//小小提示
				_receiver.ProcessException(new ApplicationException(Context.Current.GetResString("Proxy.ApiUrlError"), ex));
			}
			catch (System.Net.WebException ex)
			{
				// Connection, timeout and HTTP status errors all surface as WebException and share
				// one localized message.
				Context.Current.AppLog.DelayWriteException(ex, 300, true);
				_receiver.ProcessException(new ApplicationException(Context.Current.GetResString("Proxy.ApiOrNetError"), ex));
			}
			catch (System.Exception ex)
			{
				// Catches everything else, including the ApplicationException from
				// ParseResponseObject, and passes it on unwrapped.
				Context.Current.AppLog.DelayWriteException(ex, 300, true);
				_receiver.ProcessException(ex);
			}
		}

		/// <summary>
		/// 转换成对象
		/// </summary>
		/// <param name="responseData">响应的xml字符串</param>
		/// <returns></returns>
		private ResponseObject ParseResponseObject(string responseData)
		{
			ResponseObject retObject = null;
			try
			{
				// The request's Response object acts as the deserializer, so each request type
				// determines its own response type.
				retObject = (ResponseObject)_request.Response.DeserializeFromXml(responseData);
			}
			catch (Exception ex)
			{
				// Any parse failure becomes an ApplicationException with a localized message,
				// which the general catch in ExecWebService then forwards.
				throw new ApplicationException(Context.Current.GetResString("Proxy.ResponseFormatError"), ex);
			}

			return retObject;
		}
	}
}
