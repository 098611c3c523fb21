using Fra.DBServer;
using Bus.Public;

namespace Bus.Entity
{
	/// <summary>
	/// 区域实体控制
	/// </summary>
	public sealed class AreaEntityCtr
	{
		/// <summary>
		/// The name of the area, or "" when there is none.
		/// </summary>
		public static string IdToName(int iAreaId)
		{
			return ServerFactory.CreateDbOperate(DBOper.Server).QueryValue("select A_Name from Area where A_Id = @p0", "", iAreaId);
		}

		/// <summary>
		/// The id of the area of that name, or -1.
		/// </summary>
		public static int NameToId(string sName)
		{
			return int.Parse(ServerFactory.CreateDbOperate(DBOper.Server).QueryValue("select A_Id from Area where A_Name = @p0", "-1", sName));
		}
	}
}
