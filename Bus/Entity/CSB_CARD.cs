namespace Bus.Entity
{
	/// <summary>
	/// Card kinds of the valve-controlled meters.
	/// </summary>
	public enum CSB_CARD
	{
		/// <summary>阀门控制卡</summary>
		COM_VALVE = 14
	}
}
