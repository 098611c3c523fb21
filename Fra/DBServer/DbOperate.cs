using System;
using System.Data.Common;
using System.Text;

namespace Fra.DBServer
{
	/// <summary>
	/// Runs the callers' SQL on one server's connection. Values reach the text as SQL already
	/// (column names, numbers, lists, ToDbString and ToDbDateTime literals) and are placed as
	/// given. Every command joins the server's transaction while it is open.
	/// </summary>
	public sealed class DbOperate
	{
		private Server_Base m_clsServer;

		/// <summary>
		/// 构造函数
		/// </summary>
		public DbOperate(Server_Base clsServer)
		{
			m_clsServer = clsServer;
		}

		/// <summary>
		/// select * from table tail
		/// </summary>
		public DbDataReader GetRecord(string sTable, string sOther)
		{
			return CreateCommand("select * from " + sTable + " " + sOther).ExecuteReader();
		}

		/// <summary>
		/// select fields from table where keyField relation value tail
		/// </summary>
		public DbDataReader GetRecord(string sTable, string sFields, string sKeyField, string sRelation, string sValue, string sOther)
		{
			return CreateCommand("select " + sFields + " from " + sTable + " where " + sKeyField + " " + sRelation + " " + sValue + " " + sOther).ExecuteReader();
		}

		/// <summary>
		/// select fields from the tables joined by commas, where each keyField[i] relation[i]
		/// value[i] is chained by logic[i], followed by the tail.
		/// </summary>
		public DbDataReader GetRecord(string[] saTables, string[] saFields, string[] saKeyFields, string[] saRelations, string[] saValues, string[] saLogics, string sOther)
		{
			return CreateCommand("select " + string.Join(",", saFields) + " from " + string.Join(",", saTables)
				+ Where(saKeyFields, saRelations, saValues, saLogics) + " " + sOther).ExecuteReader();
		}

		/// <summary>
		/// The first column of the first row of GetRecord as a trimmed string, or sDefault when
		/// there is no row or the value is NULL.
		/// </summary>
		public string GetFieldValue(string sTable, string sField, string sKeyField, string sRelation, string sValue, string sDefault)
		{
			return FirstValue(GetRecord(sTable, sField, sKeyField, sRelation, sValue, ""), sDefault);
		}

		/// <summary>
		/// The first column of the first row of the joined GetRecord as a trimmed string, or
		/// sDefault when there is no row or the value is NULL.
		/// </summary>
		public string GetFieldValue(string[] saTables, string sField, string[] saKeyFields, string[] saRelations, string[] saValues, string[] saLogics, string sDefault)
		{
			return FirstValue(GetRecord(saTables, new string[] { sField }, saKeyFields, saRelations, saValues, saLogics, ""), sDefault);
		}

		/// <summary>
		/// True when a row of the table meets keyField relation value.
		/// </summary>
		public bool CheckRecord(string sTable, string sKeyField, string sRelation, string sValue)
		{
			using (DbDataReader dr = GetRecord(sTable, "*", sKeyField, sRelation, sValue, ""))
			{
				return dr.Read();
			}
		}

		/// <summary>
		/// True when a row of the joined tables meets the chained conditions.
		/// </summary>
		public bool CheckRecord(string[] saTables, string[] saKeyFields, string[] saRelations, string[] saValues, string[] saLogics)
		{
			using (DbDataReader dr = GetRecord(saTables, new string[] { "*" }, saKeyFields, saRelations, saValues, saLogics, ""))
			{
				return dr.Read();
			}
		}

		/// <summary>
		/// update table set field = value where keyField relation keyValue; the number of rows.
		/// </summary>
		public int UpdateRecord(string sTable, string sField, string sValue, string sKeyField, string sRelation, string sKeyValue)
		{
			return CreateCommand("update " + sTable + " set " + sField + " = " + sValue + " where " + sKeyField + " " + sRelation + " " + sKeyValue).ExecuteNonQuery();
		}

		/// <summary>
		/// delete from table where keyField relation value; the number of rows.
		/// </summary>
		public int DeleteRecord(string sTable, string sKeyField, string sRelation, string sValue)
		{
			return CreateCommand("delete from " + sTable + " where " + sKeyField + " " + sRelation + " " + sValue).ExecuteNonQuery();
		}

		/// <summary>
		/// The largest value of field at or above lStart, or lStart when there is none.
		/// </summary>
		public long GetMaxValue(string sTable, string sField, long lStart)
		{
			object objValue = CreateCommand("select max(" + sField + ") from " + sTable + " where " + sField + " >= @p0", new object[] { lStart }).ExecuteScalar();
			return (objValue == null || objValue is DBNull) ? lStart : Convert.ToInt64(objValue);
		}

		/// <summary>
		/// A quoted SQL string literal of the text.
		/// </summary>
		public string ToDbString(string sValue)
		{
			string s = sValue.Replace("'", "''");
			if (m_clsServer.ServerType == DbServerType.Sql)
			{
				s = s.Replace("\\", "\\\\");
			}
			return "'" + s + "'";
		}

		/// <summary>
		/// A SQL literal of the time: 'yyyy-MM-dd HH:mm:ss'.
		/// </summary>
		public string ToDbDateTime(DateTime dtValue)
		{
			return "'" + dtValue.ToString("yyyy-MM-dd HH:mm:ss") + "'";
		}

		/// <summary>
		/// A SQL literal of the time written in the text.
		/// </summary>
		public string ToDbDateTime(string sValue)
		{
			return ToDbDateTime(DateTime.Parse(sValue));
		}

		/// <summary>
		/// Runs a statement whose values are the parameters @p0, @p1, ... in order; the number of
		/// rows it changed.
		/// </summary>
		public int Execute(string sSql, params object[] objValues)
		{
			return CreateCommand(sSql, objValues).ExecuteNonQuery();
		}

		/// <summary>
		/// Runs a query whose values are the parameters @p0, @p1, ... in order.
		/// </summary>
		public DbDataReader Query(string sSql, params object[] objValues)
		{
			return CreateCommand(sSql, objValues).ExecuteReader();
		}

		/// <summary>
		/// The first column of the first row of the query as a trimmed string, or sDefault when
		/// there is no row or the value is NULL.
		/// </summary>
		public string QueryValue(string sSql, string sDefault, params object[] objValues)
		{
			return FirstValue(Query(sSql, objValues), sDefault);
		}

		private DbCommand CreateCommand(string sSql, object[] objValues)
		{
			DbCommand cmd = CreateCommand(sSql);
			for (int i = 0; i < objValues.Length; i++)
			{
				DbParameter param = cmd.CreateParameter();
				param.ParameterName = "@p" + i;
				object objValue = objValues[i] ?? DBNull.Value;
				// The file engine keeps times as text in the form ToDbDateTime compares with.
				if (objValue is DateTime && m_clsServer.ServerType == DbServerType.Access)
				{
					objValue = ((DateTime)objValue).ToString("yyyy-MM-dd HH:mm:ss");
				}
				param.Value = objValue;
				cmd.Parameters.Add(param);
			}
			return cmd;
		}

		/// <summary>
		/// Inserts one row: the values are passed as parameters in the order of the fields.
		/// </summary>
		public int InsertRecord(string sTable, string[] saFields, object[] objValues)
		{
			string[] saParams = new string[saFields.Length];
			for (int i = 0; i < saParams.Length; i++)
			{
				saParams[i] = "@p" + i;
			}
			return Execute("insert into " + sTable + " (" + string.Join(", ", saFields) + ") values (" + string.Join(", ", saParams) + ")", objValues);
		}

		/// <summary>
		/// Sets the fields of the rows whose keyField equals objKey; the values and the key are
		/// passed as parameters.
		/// </summary>
		public int UpdateRecord(string sTable, string[] saFields, object[] objValues, string sKeyField, object objKey)
		{
			string[] saSets = new string[saFields.Length];
			object[] objParams = new object[saFields.Length + 1];
			for (int i = 0; i < saFields.Length; i++)
			{
				saSets[i] = saFields[i] + " = @p" + i;
				objParams[i] = objValues[i];
			}
			objParams[saFields.Length] = objKey;
			return Execute("update " + sTable + " set " + string.Join(", ", saSets) + " where " + sKeyField + " = @p" + saFields.Length, objParams);
		}

		/// <summary>
		/// Writes a restorable copy of the whole database to the file.
		/// </summary>
		public void BackupByFull(string sDatabase, string sFileName)
		{
			m_clsServer.BackupByFull(sDatabase, sFileName);
		}

		/// <summary>
		/// Writes a restorable copy of the database as it is now to the file.
		/// </summary>
		public void BackupByDiff(string sDatabase, string sFileName)
		{
			m_clsServer.BackupByDiff(sDatabase, sFileName);
		}

		private DbCommand CreateCommand(string sSql)
		{
			DbCommand cmd = m_clsServer.Conection.CreateCommand();
			cmd.CommandText = sSql;
			// A committed or rolled-back transaction has no connection any more.
			if (m_clsServer.Transaction != null && m_clsServer.Transaction.Connection != null)
			{
				cmd.Transaction = m_clsServer.Transaction;
			}
			return cmd;
		}

		private static string Where(string[] saKeyFields, string[] saRelations, string[] saValues, string[] saLogics)
		{
			if (saKeyFields.Length == 0)
			{
				return "";
			}
			StringBuilder sb = new StringBuilder(" where");
			for (int i = 0; i < saKeyFields.Length; i++)
			{
				sb.Append(' ').Append(saKeyFields[i]).Append(' ').Append(saRelations[i]).Append(' ').Append(saValues[i]).Append(' ').Append(saLogics[i]);
			}
			return sb.ToString();
		}

		private static string FirstValue(DbDataReader dr, string sDefault)
		{
			using (dr)
			{
				if (!dr.Read() || dr.IsDBNull(0))
				{
					return sDefault;
				}
				return dr.GetValue(0).ToString().Trim();
			}
		}
	}
}
