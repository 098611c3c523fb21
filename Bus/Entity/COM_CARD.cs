namespace Bus.Entity
{
	/// <summary>
	/// Card kinds written to m_iCardKind; the codes follow Meter_Base.GetCardKindString.
	/// </summary>
	public enum COM_CARD
	{
		/// <summary>建档卡: a new card.</summary>
		BUILDCARD = 0,
		/// <summary>用户卡: the customer's purse card.</summary>
		PURSECARD = 1,
		/// <summary>售水卡: the setting card.</summary>
		OPENCARD = 2,
		/// <summary>清零卡</summary>
		CLEARCARD = 3,
		/// <summary>补卡卡, written as a value card.</summary>
		ADDCARD = 6,
		/// <summary>补卡卡 as read back.</summary>
		VALUECARD = 6,
		/// <summary>时间卡</summary>
		TIMECARD = 7,
		/// <summary>试用卡</summary>
		DEMOCARD = 9
	}
}
