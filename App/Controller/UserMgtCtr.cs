/*
 * Drives the customer panel. On load it fills captions from the INI file's UserInfo and frmUserMgt
 * sections, then lists area names from the Area table in the combo box, and selecting the first
 * name brings up the customer list. Each area change refills the list view by querying UserInfo
 * for that area's id. Create and modify open a UserDefCtr dialog, seeded with an area id or a
 * customer id, and refill the list after the dialog closes so changes appear. Every handler except
 * return catches exceptions and shows the message in an error box.
 */
using System;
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
	/// The customers panel: an area picker and the customers of that area, with create and
	/// modify.
	/// </summary>
	public sealed class UserMgtCtr
	{
		private frmUserMgt m_frmUserMgt;
		private IniFile m_clsIniFile;
		private DbOperate m_clsDbOperate;

		public UserMgtCtr()
		{
			m_frmUserMgt = new frmUserMgt();
			FormCtr.LoadSpecialEfficacy(m_frmUserMgt);
			m_clsIniFile = new IniFile(FileOperate.GetApplicationDir() + FileOper.ResFileName);
			// One database handle serves the whole panel and is used by both the area load and
			// every list refill.
			m_clsDbOperate = ServerFactory.CreateDbOperate(DBOper.Server);

			m_frmUserMgt.Load += new EventHandler(m_frmUserMgt_Load);
			m_frmUserMgt.cboArea.SelectedIndexChanged += new EventHandler(cboArea_SelectedIndexChanged);
			m_frmUserMgt.btnCreate.Click += new EventHandler(btnCreate_Click);
			m_frmUserMgt.btnModify.Click += new EventHandler(btnModify_Click);
			m_frmUserMgt.btnReturn.Click += new EventHandler(btnReturn_Click);
		}

		/// <summary>
		/// 获取客户管理窗体
		/// </summary>
		public frmUserMgt UserMgtForm
		{
			get { return m_frmUserMgt; }
		}

		private void m_frmUserMgt_Load(object sender, EventArgs e)
		{
			try
			{
				m_frmUserMgt.BackgroundImage = Image.FromFile(FileOperate.GetApplicationDir() + "Back.bmp");
				m_frmUserMgt.lblArea.Text = m_clsIniFile.ReadFile("UserInfo", "U_AreaId").Trim();
				m_frmUserMgt.clmUserId.Text = m_clsIniFile.ReadFile("UserInfo", "U_Id").Trim();
				m_frmUserMgt.clmName.Text = m_clsIniFile.ReadFile("UserInfo", "U_Name").Trim();
				m_frmUserMgt.clmAddress.Text = m_clsIniFile.ReadFile("UserInfo", "U_Address").Trim();
				m_frmUserMgt.clmPhone.Text = m_clsIniFile.ReadFile("UserInfo", "U_Phone").Trim();
				m_frmUserMgt.clmStatus.Text = m_clsIniFile.ReadFile("UserInfo", "U_Status").Trim();
				m_frmUserMgt.btnCreate.Text = m_clsIniFile.ReadFile("frmUserMgt", "btnCreate").Trim();
				m_frmUserMgt.btnModify.Text = m_clsIniFile.ReadFile("frmUserMgt", "btnModify").Trim();
				m_frmUserMgt.btnReturn.Text = m_clsIniFile.ReadFile("frmUserMgt", "btnReturn").Trim();
				// Area names are added in A_Id order, and only names are kept; FillListView and
				// create map the chosen name back to an id through AreaEntityCtr.NameToId.
				using (DbDataReader dr = m_clsDbOperate.Query("select A_Name from Area order by A_Id"))
				{
					while (dr.Read())
					{
						m_frmUserMgt.cboArea.Items.Add(dr["A_Name"].ToString().Trim());
					}
				}
				if (m_frmUserMgt.cboArea.Items.Count > 0)
				{
					// Setting the index raises SelectedIndexChanged, which runs the first
					// FillListView; with no areas nothing is selected and the list stays empty.
					m_frmUserMgt.cboArea.SelectedIndex = 0;
				}
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Lists the customers of the chosen area; each item's Tag holds U_Id.
		/// </summary>
		private void FillListView()
		{
			// Cleared first so that a refill after an area change or a closed dialog replaces the
			// rows instead of adding to them.
			m_frmUserMgt.lstvUser.Items.Clear();
			using (DbDataReader dr = m_clsDbOperate.Query("select * from UserInfo where U_AreaId = @p0 order by U_Id",
				AreaEntityCtr.NameToId(m_frmUserMgt.cboArea.Text.Trim())))
			{
				while (dr.Read())
				{
					// The id is shown padded with zeros to eight digits, so 42 becomes 00000042,
					// while the raw int goes into Tag so modify never parses the text back.
					ListViewItem item = m_frmUserMgt.lstvUser.Items.Add(((int)dr["U_Id"]).ToString("D8"));
					item.Tag = (int)dr["U_Id"];
					item.SubItems.Add(dr["U_Name"].ToString().Trim());
					item.SubItems.Add(dr["U_Address"].ToString().Trim());
					item.SubItems.Add(dr["U_Phone"].ToString().Trim());
					item.SubItems.Add(UserInfoEntityCtr.StatusToName((int)dr["U_Status"]));
				}
			}
		}

		private void cboArea_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				FillListView();
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void btnCreate_Click(object sender, EventArgs e)
		{
			try
			{
				// An area must be chosen because the new customer's AreaId is taken from the combo
				// text.
				if (m_frmUserMgt.cboArea.SelectedIndex < 0)
				{
					MessageBox.Show(m_clsIniFile.ReadFile("frmUserMgt", "Message2"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}
				UserDefCtr clsUserDefCtr = new UserDefCreateCtr();
				clsUserDefCtr.AreaId = AreaEntityCtr.NameToId(m_frmUserMgt.cboArea.Text.Trim());
				clsUserDefCtr.UserDefForm.ShowDialog();
				FillListView();
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void btnModify_Click(object sender, EventArgs e)
		{
			try
			{
				if (m_frmUserMgt.lstvUser.SelectedItems.Count <= 0)
				{
					MessageBox.Show(m_clsIniFile.ReadFile("frmUserMgt", "Message1"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}
				UserDefCtr clsUserDefCtr = new UserDefModifyCtr();
				// Only the first selected row is edited; its Tag holds the int U_Id stored by
				// FillListView.
				clsUserDefCtr.UserId = (int)m_frmUserMgt.lstvUser.SelectedItems[0].Tag;
				clsUserDefCtr.UserDefForm.ShowDialog();
				FillListView();
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void btnReturn_Click(object sender, EventArgs e)
		{
			m_frmUserMgt.Close();
		}
	}
}
