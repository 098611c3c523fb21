namespace Bus.Customer
{
	/// <summary>
	/// 一般客户 (customer kind 0): the rules of Customer_Base as they stand.
	/// </summary>
	public sealed class Customer_General : Customer_Base
	{
	}
}
