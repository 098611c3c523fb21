/*
 * Lists the operators by O_Id and opens either the modify dialog for the selected operator or the
 * database settings dialog. Each list row keeps its O_Id in Tag, and btnModify passes that value
 * to OperDefModifyCtr as OperId. After the modify dialog closes, the list is rebuilt so that
 * changes show.
 */
using System;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;
using Fra.Files;
using Fra.DBServer;
using Bus.Public;
using App.View;

namespace App.Controller
{
	/// <summary>
	/// The operators panel (administrator only, as MainCtr checks): the operators, editing one,
	/// and the database settings.
	/// </summary>
	public sealed class OperatorMgtCtr
	{
		private frmOperMgt m_frmOperMgt;
		private IniFile m_clsIniFile;
		private DbOperate m_clsDbOperate;

		public OperatorMgtCtr()
		{
			m_frmOperMgt = new frmOperMgt();
			FormCtr.LoadSpecialEfficacy(m_frmOperMgt);
			m_clsIniFile = new IniFile(FileOperate.GetApplicationDir() + FileOper.ResFileName);
			m_clsDbOperate = ServerFactory.CreateDbOperate(DBOper.Server);

			m_frmOperMgt.Load += new EventHandler(m_frmOperMgt_Load);
			m_frmOperMgt.btnModify.Click += new EventHandler(btnModify_Click);
			m_frmOperMgt.btnDatabaseSet.Click += new EventHandler(btnDatabaseSet_Click);
			m_frmOperMgt.btnReturn.Click += new EventHandler(btnReturn_Click);
		}

		/// <summary>
		/// 获取操作员管理窗体
		/// </summary>
		public frmOperMgt OperMgtForm
		{
			get { return m_frmOperMgt; }
		}

		private void m_frmOperMgt_Load(object sender, EventArgs e)
		{
			try
			{
				m_frmOperMgt.BackgroundImage = Image.FromFile(FileOperate.GetApplicationDir() + "Back.bmp");
				m_frmOperMgt.clmId.Text = m_clsIniFile.ReadFile("frmOperMgt", "clmId").Trim();
				m_frmOperMgt.clmName.Text = m_clsIniFile.ReadFile("frmOperMgt", "clmName").Trim();
				m_frmOperMgt.btnModify.Text = m_clsIniFile.ReadFile("frmOperMgt", "btnModify").Trim();
				m_frmOperMgt.btnDatabaseSet.Text = m_clsIniFile.ReadFile("frmOperMgt", "btnDatabaseSet").Trim();
				m_frmOperMgt.btnReturn.Text = m_clsIniFile.ReadFile("frmOperMgt", "btnReturn").Trim();
				FillListView();
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void FillListView()
		{
			// Cleared first so a refresh never duplicates rows.
			m_frmOperMgt.lstvOperator.Items.Clear();
			using (DbDataReader dr = m_clsDbOperate.Query("select O_Id, O_Name from Operator order by O_Id"))
			{
				while (dr.Read())
				{
					ListViewItem item = m_frmOperMgt.lstvOperator.Items.Add(dr["O_Id"].ToString());
					// The id is kept as an int in Tag, so btnModify never parses the displayed
					// text; the unboxing cast throws if the column is not read as Int32.
					item.Tag = (int)dr["O_Id"];
					item.SubItems.Add(dr["O_Name"].ToString().Trim());
				}
			}
		}

		private void btnModify_Click(object sender, EventArgs e)
		{
			try
			{
				// With nothing selected, an information message is shown and no dialog opens.
				if (m_frmOperMgt.lstvOperator.SelectedItems.Count <= 0)
				{
					MessageBox.Show(m_clsIniFile.ReadFile("frmOperMgt", "Message1"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}
				OperatorDefCtr clsOperatorDefCtr = new OperDefModifyCtr();
				// Only the first selected row is used, and OperId is set before the dialog is
				// shown.
				clsOperatorDefCtr.OperId = (int)m_frmOperMgt.lstvOperator.SelectedItems[0].Tag;
				clsOperatorDefCtr.OperDefForm.ShowDialog();
				FillListView();
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void btnDatabaseSet_Click(object sender, EventArgs e)
		{
			// The settings dialog is modal; nothing on this panel is reloaded after it closes.
			DatabaseCtr clsDatabaseCtr = new DatabaseSetCtr();
			clsDatabaseCtr.DatabaseSetForm.ShowDialog();
		}

		private void btnReturn_Click(object sender, EventArgs e)
		{
			m_frmOperMgt.Close();
		}
	}
}
