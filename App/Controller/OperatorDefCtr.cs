using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;
using Fra.Files;
using Fra.DBServer;
using Bus.Public;
using Bus.Entity;
using App.View;

namespace App.Controller
{
	/// <summary>
	/// Base of the operator screens: the form and its texts, the area tree (ticked = the
	/// operator may sell to customers of that area), the entry checks and the operator entity.
	/// </summary>
	public abstract class OperatorDefCtr
	{
		protected frmOperDef m_frmOperDef;
		protected int m_iOperId;
		/// <summary>
		/// The operator's name as loaded.
		/// </summary>
		protected string m_sOperName = "";
		protected IniFile m_clsIniFile;
		protected DbOperate m_clsDbOperate;

		protected abstract void btnOk_Click(object sender, EventArgs e);

		public OperatorDefCtr()
		{
			m_frmOperDef = new frmOperDef();
			FormCtr.LoadSpecialEfficacy(m_frmOperDef);
			m_clsIniFile = new IniFile(FileOperate.GetApplicationDir() + FileOper.ResFileName);
			m_clsDbOperate = ServerFactory.CreateDbOperate(DBOper.Server);

			m_frmOperDef.Load += new EventHandler(m_frmOperDef_Load);
			m_frmOperDef.btnOk.Click += new EventHandler(btnOk_Click);
			m_frmOperDef.btnCancel.Click += new EventHandler(btnCancel_Click);
		}

		/// <summary>
		/// Id of the operator on the form.
		/// </summary>
		public int OperId
		{
			get { return m_iOperId; }
			set { m_iOperId = value; }
		}

		/// <summary>
		/// 获取操作员窗体
		/// </summary>
		public frmOperDef OperDefForm
		{
			get { return m_frmOperDef; }
		}

		protected virtual void InitFormView()
		{
			m_frmOperDef.BackgroundImage = Image.FromFile(FileOperate.GetApplicationDir() + "Main.bmp");
			foreach (Control ctlControl in new Control[] { m_frmOperDef.lblId, m_frmOperDef.lblName, m_frmOperDef.lblPassword,
				m_frmOperDef.lblLoginKind, m_frmOperDef.lblArea, m_frmOperDef.grpPower, m_frmOperDef.btnOk, m_frmOperDef.btnCancel })
			{
				ctlControl.Text = m_clsIniFile.ReadFile("frmOperDef", ctlControl.Name).Trim();
			}
			foreach (Control ctlControl in m_frmOperDef.grpPower.Controls)
			{
				ctlControl.Text = m_clsIniFile.ReadFile("frmOperDef", ctlControl.Name).Trim();
			}
		}

		/// <summary>
		/// Fills the area tree: every area under its parent, ticked unless an Area_Operator row
		/// bars the operator from it.
		/// </summary>
		protected virtual void SetFormView()
		{
			List<object[]> lstAreas = new List<object[]>();
			using (DbDataReader dr = m_clsDbOperate.Query("select A_Id, A_Name, A_Parent, (select count(*) from Area_Operator"
				+ " where AO_AreaId = A_Id and AO_OperatorId = @p0) as Barred from Area order by A_Id", m_iOperId))
			{
				while (dr.Read())
				{
					lstAreas.Add(new object[] { (int)dr["A_Id"], dr["A_Name"].ToString().Trim(), (int)dr["A_Parent"], Convert.ToInt32(dr["Barred"]) });
				}
			}
			m_frmOperDef.trevArea.Nodes.Clear();
			AddAreas(m_frmOperDef.trevArea.Nodes, lstAreas, 0);
			m_frmOperDef.trevArea.ExpandAll();
			if (m_frmOperDef.trevArea.Nodes.Count > 0)
			{
				m_frmOperDef.trevArea.SelectedNode = m_frmOperDef.trevArea.Nodes[0];
			}
		}

		private static void AddAreas(TreeNodeCollection trnNodes, List<object[]> lstAreas, int iParentId)
		{
			foreach (object[] objArea in lstAreas)
			{
				if ((int)objArea[2] == iParentId)
				{
					TreeNode trnArea = trnNodes.Add(objArea[1].ToString());
					trnArea.Tag = objArea[0];
					trnArea.Checked = (int)objArea[3] == 0;
					AddAreas(trnArea.Nodes, lstAreas, (int)objArea[0]);
				}
			}
		}

		/// <summary>
		/// A name and a password are required.
		/// </summary>
		protected virtual bool CheckText()
		{
			if (m_frmOperDef.txtName.Text.Trim().Length == 0)
			{
				MessageBox.Show(m_clsIniFile.ReadFile("frmOperDef", "Message1"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}
			if (m_frmOperDef.txtPassword.Text.Trim().Length == 0)
			{
				MessageBox.Show(m_clsIniFile.ReadFile("frmOperDef", "Message2"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}
			return true;
		}

		/// <summary>
		/// The operator on the form; a ticked right is 1.
		/// </summary>
		protected OperatorEntity GetEntityFromForm()
		{
			OperatorEntity clsOperator = new OperatorEntity();
			clsOperator.Id = int.Parse(m_frmOperDef.txtId.Text.Trim());
			clsOperator.Name = m_frmOperDef.txtName.Text.Trim();
			clsOperator.Password = m_frmOperDef.txtPassword.Text.Trim();
			clsOperator.LoginKind = Math.Max(m_frmOperDef.cboLoginKind.SelectedIndex, 0);
			clsOperator.MeterRank = m_frmOperDef.chkMeterMgt.Checked ? 1 : 0;
			clsOperator.AccountRank = m_frmOperDef.chkAccount.Checked ? 1 : 0;
			clsOperator.SetCard = m_frmOperDef.chkSetCard.Checked ? 1 : 0;
			clsOperator.ClearCard = m_frmOperDef.chkClearCard.Checked ? 1 : 0;
			clsOperator.PriceRank = m_frmOperDef.chkPrice.Checked ? 1 : 0;
			clsOperator.AreaRank = m_frmOperDef.chkArea.Checked ? 1 : 0;
			clsOperator.UserRank = m_frmOperDef.chkUser.Checked ? 1 : 0;
			clsOperator.ModifyCharge = m_frmOperDef.chkModifyCharge.Checked ? 1 : 0;
			clsOperator.ChangeCard = m_frmOperDef.chkChangeCard.Checked ? 1 : 0;
			clsOperator.ChangeMeter = m_frmOperDef.chkChangeMeter.Checked ? 1 : 0;
			clsOperator.Destroyed = m_frmOperDef.chkDestroyed.Checked ? 1 : 0;
			clsOperator.PriceType = m_frmOperDef.chkPriceType.Checked ? 1 : 0;
			clsOperator.FreeCharge = m_frmOperDef.chkFreeCharge.Checked ? 1 : 0;
			clsOperator.OperatorRank = m_frmOperDef.chkOperatorRank.Checked ? 1 : 0;
			clsOperator.UserCtr = m_frmOperDef.chkUserCtr.Checked ? 1 : 0;
			clsOperator.ChangeUser = m_frmOperDef.chkChangeUser.Checked ? 1 : 0;
			return clsOperator;
		}

		/// <summary>
		/// Saves the areas the operator may not sell to: an Area_Operator row for every unticked
		/// area of the tree that holds trnArea (the whole tree, whichever node is selected).
		/// </summary>
		protected void SetAreaRank(TreeNode trnArea)
		{
			m_clsDbOperate.Execute("delete from Area_Operator where AO_OperatorId = @p0", m_iOperId);
			InsertAreaRank(trnArea == null || trnArea.TreeView == null ? m_frmOperDef.trevArea.Nodes : trnArea.TreeView.Nodes);
		}

		private void InsertAreaRank(TreeNodeCollection trnNodes)
		{
			foreach (TreeNode trnNode in trnNodes)
			{
				if (!trnNode.Checked)
				{
					m_clsDbOperate.InsertRecord("Area_Operator", new string[] { "AO_AreaId", "AO_OperatorId" }, new object[] { trnNode.Tag, m_iOperId });
				}
				InsertAreaRank(trnNode.Nodes);
			}
		}

		protected virtual void m_frmOperDef_Load(object sender, EventArgs e)
		{
			try
			{
				InitFormView();
				SetFormView();
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			m_frmOperDef.Close();
		}
	}
}
