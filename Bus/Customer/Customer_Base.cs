using System;
using System.Data.Common;
using System.Windows.Forms;
using Fra.DBServer;
using Fra.Files;
using App.View;
using Bus.Entity;
using Bus.Public;
using App.Controller;
using Bus.Meter;
using grproLib;

namespace Bus.Customer
{
	/// <summary>
	/// What a kind of customer decides: the order of the sale history, how the sale and
	/// customer screens show a customer, and the receipt.
	/// </summary>
	public abstract class Customer_Base
	{
		protected DbOperate m_clsDbOperate;
		protected IniFile m_clsIniFile;

		public Customer_Base()
		{
			m_clsIniFile = new IniFile(FileOperate.GetApplicationDir() + FileOper.ResFileName);
			m_clsDbOperate = ServerFactory.CreateDbOperate(DBOper.Server);
		}

		/// <summary>
		/// The tail that orders detail rows newest first, so the first row read is the latest.
		/// </summary>
		public virtual string GetOrderFieldForDetail()
		{
			return "order by D_HappenDate desc, D_Id desc";
		}

		/// <summary>
		/// Fills the sale history (lstvDetail) with every detail row of the customer's account of
		/// the chosen account kind, in the order kept in lstvDetail.Tag.
		/// </summary>
		public virtual void SetFormView(frmSellDef frmSellDef)
		{
			frmSellDef.lstvDetail.Items.Clear();
			using (DbDataReader dr = m_clsDbOperate.Query("select * from Detail, Account, Price, DetailKind where D_KindId = DK_Id"
				+ " and D_AccountId = AC_Id and AC_PriceId = P_Id and AC_UserId = @p0 and P_AccKindId = @p1 " + frmSellDef.lstvDetail.Tag,
				int.Parse(frmSellDef.txtUserId.Text.Trim()), AccountKindEntityCtr.NameToId(frmSellDef.cboAccountKind.Text.Trim())))
			{
				while (dr.Read())
				{
					ListViewItem item = frmSellDef.lstvDetail.Items.Add(dr["D_HappenDate"].ToString().Trim());
					item.Tag = long.Parse(dr["D_Id"].ToString());
					item.SubItems.Add(dr["DK_Name"].ToString().Trim());
					item.SubItems.Add(double.Parse(dr["D_ChargeAmount"].ToString()).ToString());
					item.SubItems.Add(double.Parse(dr["D_ChargeMoney"].ToString()).ToString("F2"));
					item.SubItems.Add(double.Parse(dr["P_Price1"].ToString()).ToString());
					item.SubItems.Add(double.Parse(dr["D_LastBalance"].ToString()).ToString("F2"));
					item.SubItems.Add(double.Parse(dr["D_Balance"].ToString()).ToString("F2"));
					item.SubItems.Add(dr["D_SavingNo"].ToString());
					item.SubItems.Add(dr["D_Remark"].ToString().Trim());
				}
			}
		}

		/// <summary>
		/// The customer's status is set by the program (new, account opened, ...), not typed in.
		/// </summary>
		public virtual void SetFormView(frmUserDef frmUserDef)
		{
			frmUserDef.txtStatus.ReadOnly = true;
		}

		/// <summary>
		/// Fills a receipt for the detail row and opens its preview.
		/// </summary>
		public virtual void PrintInvoice(int iUserId, int iPriceId, int iAccountKindId, long lDetailId, bool bPrintAgain)
		{
			GridppReport clsReport = new GridppReport();
			int iAccountId = -1;
			Meter_Base clsMeter = null;
			clsReport.SetValue(m_clsIniFile.ReadFile("Invoice", "Title").Trim(),
				m_clsIniFile.ReadFile("Invoice", bPrintAgain ? "Reprint" : "Original").Trim());
			using (DbDataReader dr = m_clsDbOperate.Query("select * from UserInfo, AccountKind, Price where U_Id = @p0 and AK_Id = @p1 and P_Id = @p2",
				iUserId, iAccountKindId, iPriceId))
			{
				if (dr.Read())
				{
					AddValue(clsReport, "UserInfo", "U_Id", ((int)dr["U_Id"]).ToString("D8"));
					AddValue(clsReport, "UserInfo", "U_Name", dr["U_Name"].ToString().Trim());
					AddValue(clsReport, "UserInfo", "U_Address", dr["U_Address"].ToString().Trim());
					AddValue(clsReport, "Price", "P_AccKindId", dr["AK_Name"].ToString().Trim());
					clsMeter = MeterFactoty.Create((int)dr["AK_MeterId"]);
					AddValue(clsReport, "Account", "AC_PriceId", dr["P_Name"].ToString().Trim());
					AddValue(clsReport, "Price", "P_Price1", double.Parse(dr["P_Price1"].ToString()).ToString());
				}
			}
			using (DbDataReader dr = m_clsDbOperate.Query("select * from Detail, DetailKind, Account, Operator where D_Id = @p0"
				+ " and D_KindId = DK_Id and D_AccountId = AC_Id and D_OperatorId = O_Id", lDetailId))
			{
				if (dr.Read())
				{
					iAccountId = (int)dr["AC_Id"];
					AddValue(clsReport, "Account", "AC_MeterNo", dr["AC_MeterNo"].ToString());
					AddValue(clsReport, "Detail", "D_HappenDate", dr["D_HappenDate"].ToString());
					AddValue(clsReport, "Detail", "D_KindId", dr["DK_Name"].ToString().Trim());
					// The meter of the account kind writes its amounts and names their unit.
					AddValue(clsReport, "Detail", "D_ChargeAmount", clsMeter.FormatAmount(double.Parse(dr["D_ChargeAmount"].ToString())) + clsMeter.GetUnits());
					AddValue(clsReport, "Detail", "D_ChargeMoney", double.Parse(dr["D_ChargeMoney"].ToString()).ToString("F2")
						+ m_clsIniFile.ReadFile("Units", "Units1").Trim());
					AddValue(clsReport, "Detail", "D_Balance", double.Parse(dr["D_Balance"].ToString()).ToString("F2"));
					AddValue(clsReport, "Detail", "D_SavingNo", dr["D_SavingNo"].ToString());
					AddValue(clsReport, "Invoice", "Operator", dr["O_Name"].ToString().Trim());
				}
			}
			PrintViewCtr clsPrintViewCtr = new PrintViewCtr(clsReport);
			clsPrintViewCtr.AccountId = iAccountId;
			clsPrintViewCtr.PrintViewForm.ShowDialog();
		}

		/// <summary>
		/// Sets a receipt value under its caption from the resource ini.
		/// </summary>
		private void AddValue(GridppReport clsReport, string sSection, string sKey, string sValue)
		{
			clsReport.SetValue(m_clsIniFile.ReadFile(sSection, sKey).Trim(), sValue);
		}
	}
}
