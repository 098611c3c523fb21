using System;
using System.Data.Common;
using System.Windows.Forms;
using Fra.DBServer;
using Fra.Files;
using App.View;
using Bus.Entity;
using Bus.Public;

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
			m_clsDbOperate = ServerFactory.CreateB(DBOper.Server);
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
			throw new NotImplementedException();
		}
	}
}
