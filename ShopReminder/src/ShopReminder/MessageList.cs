using ShopLib;

namespace ShopReminder
{
	/// <summary>
	/// 消息内容基类
	/// </summary>
	public struct MessageBase
	{
		//编号
		public string id;
		//内容
		public string message;
		//发送人
		public string username;
		//发送时间
		public string time;
		//时间戳
		public int unixtime;
	}
	/// <summary>
	/// 消息类型
	/// </summary>
	public enum MessageType
	{
		/// <summary>
		/// 未知消息类别
		/// </summary>
		Unknow = 0,
		/// <summary>
		/// 订单留言信息
		/// </summary>
		OrderMessage = 1,
		/// <summary>
		/// 店铺留言板
		/// </summary>
		ShopBBS = 2,
		/// <summary>
		/// 商品评论
		/// </summary>
		GoodsComment = 3,
	}
}
