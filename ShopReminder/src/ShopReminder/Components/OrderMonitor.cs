using ShopLib;
using ShopLib.Util;
using ZenvaDor;

namespace ShopReminder.Components
{
	#region Delegates

	/// <summary>
	/// 接收到新订单(消息)的事件
	/// </summary>
	public delegate void NewOrderReceivedEventHandler(ZenvaDor.Schema.orders neworders);

	/// <summary>
	/// 接收到新订单商品评论的事件
	/// </summary>
	public delegate void NewGoodsCommentReceivedEventHandler(ZenvaDor.Schema.goodsComments comments);

	/// <summary>
	/// 接收到新订单留言（买家留言和客服备注）的事件
	/// </summary>
	public delegate void NewOrderMessageReceivedEventHandler(ZenvaDor.Schema.orderMessages messages);

	/// <summary>
	/// 接收到新店铺留言（买家）的事件
	/// </summary>
	public delegate void NewShopBbsReceivedEventHandler(ZenvaDor.Schema.shopBbsList bbs);
	
	/// <summary>
	/// 接收到新消息（包括商品评论、订单留言、店铺留言）的消息统计
	/// </summary>
	public delegate void NewOrderStatReceivedEventHandler(int newOrderCount);
	
	/// <summary>
	/// 监控状态的切换（上线和离线）的事件
	/// </summary>
	public delegate void MonitorStatusChangedHandler(MonitorStatusType status);

	#endregion

	#region Emuns

	/// <summary>
	/// 监控器切换状态枚举
	/// </summary>
	public enum MonitorStatusType
	{
		/// <summary>
		/// 无变化
		/// </summary>
		None = 0,
		/// <summary>
		/// 离线转上线
		/// </summary>
		Offline = 1,
		/// <summary>
		/// Value handed to MonitorStatusChangedHandler. The enum values are set explicitly, and
		/// zero is None (no change), so a status left at its default reports no switch rather than
		/// Online.
		/// </summary>
		Online = 2,
	}
	
	/// <summary>
	/// 登录类型
	/// </summary>
	public enum LogType
	{
		/// <summary>
		/// 未知
		/// </summary>
		Unknow = 0,
		/// <summary>
		/// 登录
		/// </summary>
		LogIn = 1,
		/// <summary>
		/// 退出
		/// </summary>
		LogOut = 2,
	}

	#endregion
}
