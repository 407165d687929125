namespace ShopLib.Operation
{
	/// <summary>
	/// 可在进度窗口中执行的操作
	/// </summary>
	public interface IOperation
	{
		/// <summary>
		/// 执行操作
		/// </summary>
		void ExecOperation();

		/// <summary>
		/// 注册接收进度的对象
		/// </summary>
		void RegisterOperationSubscriber(IOperationSubscriber subscriber);

		/// <summary>
		/// 操作名称
		/// </summary>
		string GetName();
	}

	/// <summary>
	/// 接收操作进度的对象
	/// </summary>
	public interface IOperationSubscriber
	{
		/// <summary>
		/// 接收进度(百分比)
		/// </summary>
		void ReceiveOperationProgress(int percent);
	}
}
