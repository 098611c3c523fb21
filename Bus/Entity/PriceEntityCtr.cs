/*
 * Maps price entities to the Price table of the server database. One column list serves both
 * writes: Insert puts P_Id in front of it, Update uses it as-is keyed on P_Id, and Values gives
 * the matching values in the same order.
 */
using Fra.DBServer;
using Bus.Public;

namespace Bus.Entity
{
	/// <summary>
	/// 价格实体控制
	/// </summary>
	public sealed class PriceEntityCtr
	{
		/// <summary>
		/// This order must match Values. P_Id is left out so that Update never rewrites the key.
		/// </summary>
		private static readonly string[] m_saFields = { "P_Name", "P_AccKindId", "P_Price1", "P_Price2", "P_Price3", "P_Ton1", "P_Ton2",
			"P_Base1", "P_Other1", "P_Other2", "P_PriceRate", "P_LimitMoney", "P_Enabled", "P_OpenDate", "P_BeginDate", "P_EndDate", "P_UpdateDate" };

		/// <summary>
		/// The id of the price of that name, or -1.
		/// </summary>
		public static int NameToId(string sName)
		{
			// The name is bound as @p0, and "-1" is passed as the default text, which int.Parse
			// turns into the not-found result.
			return int.Parse(ServerFactory.CreateDbOperate(DBOper.Server).QueryValue("select P_Id from Price where P_Name = @p0", "-1", sName));
		}

		/// <summary>
		/// Saves a new price.
		/// </summary>
		public static void Insert(PriceEntity p)
		{
			// Builds 18 slots: P_Id at index 0, then the 17 shared columns at indexes 1 to 17,
			// with the values laid out the same way.
			string[] saFields = new string[m_saFields.Length + 1];
			saFields[0] = "P_Id";
			m_saFields.CopyTo(saFields, 1);
			object[] objValues = new object[saFields.Length];
			objValues[0] = p.Id;
			Values(p).CopyTo(objValues, 1);
			ServerFactory.CreateDbOperate(DBOper.Server).InsertRecord("Price", saFields, objValues);
		}

		/// <summary>
		/// Saves every field of the price.
		/// </summary>
		public static void Update(PriceEntity p)
		{
			ServerFactory.CreateDbOperate(DBOper.Server).UpdateRecord("Price", m_saFields, Values(p), "P_Id", p.Id);
		}

		private static object[] Values(PriceEntity p)
		{
			return new object[] { p.Name, p.AccKindId, p.Price1, p.Price2, p.Price3, p.Ton1, p.Ton2, p.Base1, p.Other1, p.Other2,
				p.PriceRate, p.LimitMoney, p.Enabled, p.OpenDate, p.BeginDate, p.EndDate, p.UpdateDate };
		}
	}
}
