using System;
using System.Data.Common;
using Fra.DBServer;
using Bus.Public;

namespace Bus.Entity
{
	/// <summary>
	/// 操作员实体控制: the logged-in operator, the operator log and Operator rows.
	/// </summary>
	public sealed class OperatorEntityCtr
	{
		private static readonly string[] m_saFields = { "O_Name", "O_Password", "O_LoginKind", "O_MeterRank", "O_AccountRank", "O_SetCard", "O_ClearCard", "O_PriceRank",
			"O_AreaRank", "O_UserRank", "O_ModifyCharge", "O_ChangeCard", "O_ChangeMeter", "O_Destroyed", "O_PriceType",
			"O_FreeCharge", "O_OperatorRank", "O_UserCtr", "O_ChangeUser" };

		/// <summary>
		/// The operator who logged in.
		/// </summary>
		public static OperatorEntity CurOperator;

		/// <summary>
		/// Records in the operator log that the operator did an operation of the kind, now.
		/// </summary>
		public static void Insert(int iOperatorId, int iKindId)
		{
			DbOperate clsDbOperate = ServerFactory.CreateDbOperate(DBOper.Server);
			clsDbOperate.InsertRecord("OperatorLog", new string[] { "OL_Id", "OL_Operator", "OL_DetailKind", "OL_HappenDate" },
				new object[] { clsDbOperate.GetMaxValue("OperatorLog", "OL_Id", 0) + 1, iOperatorId, iKindId, DateTime.Now });
		}

		/// <summary>
		/// Saves the operator's name, password, login kind and rights.
		/// </summary>
		public static void Update(OperatorEntity clsOperator)
		{
			ServerFactory.CreateDbOperate(DBOper.Server).UpdateRecord("Operator",
				m_saFields,
				new object[] { clsOperator.Name, clsOperator.Password, clsOperator.LoginKind, clsOperator.MeterRank, clsOperator.AccountRank,
					clsOperator.SetCard, clsOperator.ClearCard, clsOperator.PriceRank, clsOperator.AreaRank, clsOperator.UserRank,
					clsOperator.ModifyCharge, clsOperator.ChangeCard, clsOperator.ChangeMeter, clsOperator.Destroyed, clsOperator.PriceType,
					clsOperator.FreeCharge, clsOperator.OperatorRank, clsOperator.UserCtr, clsOperator.ChangeUser },
				"O_Id", clsOperator.Id);
		}

		/// <summary>
		/// The operator of that name, or null when there is none.
		/// </summary>
		public static OperatorEntity NameToEntity(string sName)
		{
			using (DbDataReader dr = ServerFactory.CreateDbOperate(DBOper.Server).Query("select * from Operator where O_Name = @p0 order by O_Id", sName))
			{
				if (!dr.Read())
				{
					return null;
				}
				OperatorEntity clsOperator = new OperatorEntity();
				clsOperator.Id = (int)dr["O_Id"];
				clsOperator.Name = dr["O_Name"].ToString().Trim();
				clsOperator.Password = dr["O_Password"].ToString().Trim();
				clsOperator.LoginKind = (int)dr["O_LoginKind"];
				// The rights follow name, password and login kind in m_saFields.
				int[] iaRights = new int[m_saFields.Length - 3];
				for (int i = 0; i < iaRights.Length; i++)
				{
					iaRights[i] = (int)dr[m_saFields[i + 3]];
				}
				clsOperator.MeterRank = iaRights[0];
				clsOperator.AccountRank = iaRights[1];
				clsOperator.SetCard = iaRights[2];
				clsOperator.ClearCard = iaRights[3];
				clsOperator.PriceRank = iaRights[4];
				clsOperator.AreaRank = iaRights[5];
				clsOperator.UserRank = iaRights[6];
				clsOperator.ModifyCharge = iaRights[7];
				clsOperator.ChangeCard = iaRights[8];
				clsOperator.ChangeMeter = iaRights[9];
				clsOperator.Destroyed = iaRights[10];
				clsOperator.PriceType = iaRights[11];
				clsOperator.FreeCharge = iaRights[12];
				clsOperator.OperatorRank = iaRights[13];
				clsOperator.UserCtr = iaRights[14];
				clsOperator.ChangeUser = iaRights[15];
				return clsOperator;
			}
		}
	}
}
