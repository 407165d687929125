/*
 * Numeric codes for an order's shipping state and its payment state, each starting at zero.
 */
namespace ZenvaDor.Schema
{
	/// <summary>
	/// 订单状态(ordstate)
	/// </summary>
	public enum OrderStateType
	{
		NotShipped = 0,
		Shipped = 1,
		PartShipped = 2,
		PartReturned = 3,
		Returned = 4
	}

	/// <summary>
	/// 支付状态(ifsk)
	/// </summary>
	public enum PaymentStateType
	{
		NotPaid = 0,
		Paid = 1,
		Processing = 2,
		PartPaid = 3,
		PartRefunded = 4,
		Refunded = 5
	}
}
