/*
 * Translates account kind names to their ids and saves new account kinds, each call opening its
 * own database operator from the server setting. The name lookup feeds the sale history query that
 * filters by account kind.
 */
using Fra.DBServer;
using Bus.Public;

namespace Bus.Entity
{
	/// <summary>
	/// 账户类型实体控制
	/// </summary>
	public sealed class AccountKindEntityCtr
	{
		/// <summary>
		/// The id of the account kind of that name, or -1.
		/// </summary>
		public static int NameToId(string sName)
		{
			// The "-1" string is handed to QueryValue as its fallback, so a name with no row, such
			// as an empty combo text, parses to -1.
			return int.Parse(ServerFactory.CreateDbOperate(DBOper.Server).QueryValue("select AK_Id from AccountKind where AK_Name = @p0", "-1", sName));
		}

		/// <summary>
		/// Saves a new account kind.
		/// </summary>
		public static void Insert(AccountKindEntity clsAccountKind)
		{
			// Columns and values pair by position: both arrays hold 13 entries, so adding or
			// moving a field means editing both in the same place.
			ServerFactory.CreateDbOperate(DBOper.Server).InsertRecord("AccountKind",
				new string[] { "AK_Id", "AK_Name", "AK_MeterId", "AK_Block", "AK_SysCode", "AK_SysPsw", "AK_LimitAmount", "AK_StoredAmount",
					"AK_WeakPrompt", "AK_StrongPrompt", "AK_OverFlat", "AK_MaxAmount", "AK_EleLevel" },
				new object[] { clsAccountKind.Id, clsAccountKind.Name, clsAccountKind.MeterId, clsAccountKind.Block, clsAccountKind.SysCode,
					clsAccountKind.SysPsw, clsAccountKind.LimitAmount, clsAccountKind.StoredAmount, clsAccountKind.WeakPrompt,
					clsAccountKind.StrongPrompt, clsAccountKind.OverFlat, clsAccountKind.MaxAmount, clsAccountKind.EleLevel });
		}
	}
}
