using System;

namespace Bus.Customer
{
	/// <summary>
	/// 客户类型工厂: the kind comes from CustomerInfo/CustomerKind in the resource ini.
	/// </summary>
	public sealed class CustomerFactoty
	{
		/// <summary>
		/// A new handler of the customer kind.
		/// </summary>
		public static Customer_Base Create(int iCustomerKind)
		{
			switch (iCustomerKind)
			{
				case 0:
					return new Customer_General();
				default:
					throw new Exception("Error Kinds of Customer!");
			}
		}
	}
}
