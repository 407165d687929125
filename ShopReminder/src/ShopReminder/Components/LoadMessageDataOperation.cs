/*
 * Loads one month's locally stored order messages, shop board posts and goods comments into three
 * typed DataSets, so the work can run under a progress window. ExecOperation reads the three files
 * in a fixed order and reports 33, 66 and 100 percent to every registered subscriber. Subscribers
 * must be registered before it runs to receive progress. The loaded data is read through the three
 * properties afterwards.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using ShopLib;
using ShopLib.Operation;
using ZenvaDor.Schema;

namespace ShopReminder.Components
{
	/// <summary>
	/// 从本地文件读取一个月(yyyyMM)的订单留言、店铺留言和商品评论
	/// </summary>
	public class LoadMessageDataOperation : IOperation
	{
		private string _month;
		private orderMessages _orderMessageData = new orderMessages();
		private shopBbsList _shopBbsData = new shopBbsList();
		private goodsComments _goodsCommentData = new goodsComments();
		private ArrayList subscriberList = new ArrayList();

		public LoadMessageDataOperation(string month)
		{
			_month = month;
		}

		public orderMessages OrderMessageData
		{
			get
			{
				return _orderMessageData;
			}
		}

		public shopBbsList ShopBbsData
		{
			get
			{
				return _shopBbsData;
			}
		}

		public goodsComments GoodsCommentData
		{
			get
			{
				return _goodsCommentData;
			}
		}

		private void ReceiveOperationProgress(int percent)
		{
			foreach (IOperationSubscriber subscriber in subscriberList)
			{
				subscriber.ReceiveOperationProgress(percent);
			}
		}

		private void ReadData(DataSet data, string fileName, int percent)
		{
			// The path is OrderDataPath/<month>/<fileName>. A missing file leaves its set empty
			// and a read error is only logged, but progress is reported either way so the bar
			// still advances.
			string file = Path.Combine(Path.Combine(SysConfig.OrderDataPath, _month), fileName);
			if (File.Exists(file))
			{
				try
				{
					data.ReadXml(file);
				}
				catch (Exception ex)
				{
					Context.Current.AppLog.WriteException(ex);
				}
			}
			ReceiveOperationProgress(percent);
		}

		#region IOperation 成员

		public void ExecOperation()
		{
			ReadData(_orderMessageData, "orderMessage.dat", 33);
			ReadData(_shopBbsData, "shopBbs.dat", 66);
			ReadData(_goodsCommentData, "goodsComment.dat", 100);
		}

		public void RegisterOperationSubscriber(IOperationSubscriber subscriber)
		{
			subscriberList.Add(subscriber);
		}

		public string GetName()
		{
			return "LoadMessageDataOperation";
		}

		#endregion
	}
}
