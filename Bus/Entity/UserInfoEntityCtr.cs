using Fra.DBServer;
using Fra.Files;
using Bus.Public;

namespace Bus.Entity
{
	/// <summary>
	/// 客户实体控制: UserInfo rows and the names of customer statuses (resource ini UserKind,
	/// Status1..Status5).
	/// </summary>
	public sealed class UserInfoEntityCtr
	{
		private static readonly string[] m_saFields = { "U_Name", "U_Address", "U_AreaId", "U_Phone", "U_Paperwork", "U_Square", "U_Remark", "U_Status" };

		/// <summary>
		/// Saves a new customer.
		/// </summary>
		public static void Insert(UserInfoEntity u)
		{
			ServerFactory.CreateDbOperate(DBOper.Server).InsertRecord("UserInfo",
				new string[] { "U_Id", "U_Name", "U_Address", "U_AreaId", "U_Phone", "U_Paperwork", "U_Square", "U_Remark", "U_Status" },
				new object[] { u.Id, u.Name, u.Address, u.AreaId, u.Phone, u.Paperwork, u.Square, u.Remark, u.Status });
		}

		/// <summary>
		/// Saves the customer's details and status.
		/// </summary>
		public static void Update(UserInfoEntity u)
		{
			ServerFactory.CreateDbOperate(DBOper.Server).UpdateRecord("UserInfo", m_saFields,
				new object[] { u.Name, u.Address, u.AreaId, u.Phone, u.Paperwork, u.Square, u.Remark, u.Status }, "U_Id", u.Id);
		}

		/// <summary>
		/// The status whose name is given; 1 (new) when none matches.
		/// </summary>
		public static int NameToStatus(string sName)
		{
			for (int i = 1; i <= 5; i++)
			{
				if (StatusToName(i) == sName.Trim())
				{
					return i;
				}
			}
			return 1;
		}

		/// <summary>
		/// The name of a status.
		/// </summary>
		public static string StatusToName(int iStatus)
		{
			return new IniFile(FileOperate.GetApplicationDir() + FileOper.ResFileName).ReadFile("UserKind", "Status" + iStatus, iStatus.ToString()).Trim();
		}
	}
}
