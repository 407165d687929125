using System;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using ZenvaDor.Protocol;
using ShopLib.Util;

namespace SoapProxy
{
	/// <summary>
	/// 商店 SOAP 接口（api.php）的客户端代理
	/// </summary>
	/// <remarks>
	/// Document/Literal，命名空间 http://api.beldevan.cn/soapapi/ 。
	/// 每个调用都带 clientid 和 sign，sign = MD5(clientid + shopid + sincetime + salt)。
	/// 返回值为 XML 字符串（orderMessages / shopBbsList / goodsComments），
	/// 只含比 sincetime 新的最早一条，没有则为空的根元素。
	/// </remarks>
	[DesignerCategory("code")]
	[WebServiceBinding(Name="ShopApiSoap", Namespace=ShopApi.ApiNamespace)]
	public class ShopApi : SoapHttpClientProtocol
	{
		/// <summary>
		/// SOAP 接口的命名空间
		/// </summary>
		public const string ApiNamespace = "http://api.beldevan.cn/soapapi/";

		private ServiceToken _token;

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="url">api.php 的网址</param>
		/// <param name="token">通讯密钥（ClientID 和 salt）</param>
		public ShopApi(string url, ServiceToken token)
		{
			this.Url = url;
			// A null token is replaced here, so Sign and the calls never dereference null.
			_token = token == null ? new EmptyServiceToken() : token;
		}

		/// <summary>
		/// 计算签名：MD5(clientid + shopid + sincetime + salt)
		/// </summary>
		private string Sign(int shopId, int sinceSeconds)
		{
			// The parts are joined with no separator, in this fixed order. For example, client
			// "c", shop 12, since 345 and salt "s" give the MD5 of "c12345s".
			return Utils.MD5(_token.ClientID + shopId.ToString() + sinceSeconds.ToString() + _token.Salt);
		}

		#region 对外的方法
		/// <summary>
		/// 获取比 sinceSeconds 新的最早一条订单留言（orderMessages 的 XML）
		/// </summary>
		/// <param name="shopId">店铺ID</param>
		/// <param name="sinceSeconds">上次检查的时间（秒）</param>
		public string GetNewOrderMessage(int shopId, int sinceSeconds)
		{
			// The same shopId and sinceSeconds go both into the request and into the signature, so
			// they always match.
			return CallGetNewOrderMessage(_token.ClientID, shopId, sinceSeconds, Sign(shopId, sinceSeconds));
		}

		/// <summary>
		/// 获取比 sinceSeconds 新的最早一条商店留言（shopBbsList 的 XML）
		/// </summary>
		/// <param name="shopId">店铺ID</param>
		/// <param name="sinceSeconds">上次检查的时间（秒）</param>
		public string GetNewShopBBS(int shopId, int sinceSeconds)
		{
			return CallGetNewShopBBS(_token.ClientID, shopId, sinceSeconds, Sign(shopId, sinceSeconds));
		}

		/// <summary>
		/// 获取比 sinceSeconds 新的最早一条商品评论（goodsComments 的 XML）
		/// </summary>
		/// <param name="shopId">店铺ID</param>
		/// <param name="sinceSeconds">上次检查的时间（秒）</param>
		public string GetNewGoodsComment(int shopId, int sinceSeconds)
		{
			return CallGetNewGoodsComment(_token.ClientID, shopId, sinceSeconds, Sign(shopId, sinceSeconds));
		}
		#endregion

		#region SOAP 调用
		/// <summary>
		/// SOAP 方法 GetNewOrderMessage
		/// </summary>
		[SoapDocumentMethod(ApiNamespace + "GetNewOrderMessage",
			 RequestElementName="GetNewOrderMessage", RequestNamespace=ApiNamespace,
			 ResponseElementName="GetNewOrderMessageResponse", ResponseNamespace=ApiNamespace,
			 Use=System.Web.Services.Description.SoapBindingUse.Literal,
			 ParameterStyle=SoapParameterStyle.Wrapped)]
		[return: XmlElement("GetNewOrderMessageResult")]
		public string CallGetNewOrderMessage(string clientid, int shopid, int sincetime, string sign)
		{
			// The Invoke name must equal this C# method's name, because it is used to find the
			// attribute above. The element name sent in the request comes from RequestElementName.
			// The array must follow the parameter order.
			object[] results = this.Invoke("CallGetNewOrderMessage", new object[] {clientid, shopid, sincetime, sign});
			// Element 0 holds the return value, mapped from GetNewOrderMessageResult.
			return (string)results[0];
		}

		/// <summary>
		/// SOAP 方法 GetNewShopBBS
		/// </summary>
		[SoapDocumentMethod(ApiNamespace + "GetNewShopBBS",
			 RequestElementName="GetNewShopBBS", RequestNamespace=ApiNamespace,
			 ResponseElementName="GetNewShopBBSResponse", ResponseNamespace=ApiNamespace,
			 Use=System.Web.Services.Description.SoapBindingUse.Literal,
			 ParameterStyle=SoapParameterStyle.Wrapped)]
		[return: XmlElement("GetNewShopBBSResult")]
		public string CallGetNewShopBBS(string clientid, int shopid, int sincetime, string sign)
		{
			object[] results = this.Invoke("CallGetNewShopBBS", new object[] {clientid, shopid, sincetime, sign});
			return (string)results[0];
		}

		/// <summary>
		/// SOAP 方法 GetNewGoodsComment
		/// </summary>
		[SoapDocumentMethod(ApiNamespace + "GetNewGoodsComment",
			 RequestElementName="GetNewGoodsComment", RequestNamespace=ApiNamespace,
			 ResponseElementName="GetNewGoodsCommentResponse", ResponseNamespace=ApiNamespace,
			 Use=System.Web.Services.Description.SoapBindingUse.Literal,
			 ParameterStyle=SoapParameterStyle.Wrapped)]
		[return: XmlElement("GetNewGoodsCommentResult")]
		public string CallGetNewGoodsComment(string clientid, int shopid, int sincetime, string sign)
		{
			object[] results = this.Invoke("CallGetNewGoodsComment", new object[] {clientid, shopid, sincetime, sign});
			return (string)results[0];
		}
		#endregion
	}
}
