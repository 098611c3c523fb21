namespace Bus.Public
{
	/// <summary>
	/// Operator-log kinds of the rights screens.
	/// </summary>
	public enum FunctionPower
	{
		/// <summary>
		/// An operator's rights were written.
		/// </summary>
		WriteLog = 11
	}
}
