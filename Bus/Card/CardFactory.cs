using System;

namespace Bus.Card
{
	/// <summary>
	/// 卡工厂: which card system a reader serves, and the card object of a system.
	/// </summary>
	public sealed class CardFactory
	{
		/// <summary>
		/// The user-card system served by the reader kind (0 T5557, 3 Decard, 5 Minghua), or -1
		/// for a reader with no card system.
		/// </summary>
		public static int GetUserSysKind(int iReaderKind)
		{
			switch (iReaderKind)
			{
				case 0:
				case 3:
				case 5:
					return 1;
				default:
					return -1;
			}
		}

		/// <summary>
		/// A new card object of the card system (MeterKind.MK_SysId).
		/// </summary>
		public static Card_Base Create(int iSysKind)
		{
			switch (iSysKind)
			{
				case 1:
					return new Card_IC();
				default:
					throw new Exception("Error Kinds of Card!");
			}
		}
	}
}
