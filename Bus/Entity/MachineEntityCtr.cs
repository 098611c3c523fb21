using Fra.DBServer;
using Bus.Public;

namespace Bus.Entity
{
	/// <summary>
	/// 机器实体控制
	/// </summary>
	public sealed class MachineEntityCtr
	{
		/// <summary>
		/// The id of the machine of that name, or 0.
		/// </summary>
		public static int NameToId(string sName)
		{
			return int.Parse(ServerFactory.CreateDbOperate(DBOper.Server).QueryValue("select M_Id from Machine where M_Name = @p0", "0", sName));
		}
	}
}
