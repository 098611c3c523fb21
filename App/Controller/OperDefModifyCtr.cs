/*
 * Edits one existing operator record, extending OperatorDefCtr with loading, a duplicate-name
 * check and a transactional save. On Load, InitFormView sets the title. SetFormView then reads the
 * Operator row whose O_Id equals m_iOperId, copies its name, password and permission flags into
 * the form, calls the base SetFormView and fills the login-kind list. btnOk_Click runs CheckText,
 * builds an entity with GetEntityFromForm and writes it inside a transaction on DBOper.Server. A
 * differential backup follows when DBOper.IsServer is set.
 */
using System;
using System.Windows.Forms;
using Fra.Files;
using App.View;
using Bus.Entity;
using System.Data.SqlClient;
using Bus.Public;
namespace App.Controller
{
    public sealed class OperDefModifyCtr : OperatorDefCtr
    {
        /// <summary>
        /// Each O_ column is unboxed with (int), so it must hold an int; a NULL column arrives as
        /// DBNull and throws, and m_frmOperDef_Load shows that error. A flag equal to 1 checks its
        /// box, and any other value clears it. If no row matches, the method returns before
        /// base.SetFormView and before the login-kind list is filled, leaving that list empty.
        /// </summary>
        protected override void SetFormView()
        {
            System.Data.Common.DbDataReader reader;
            int iLoginKind = 0;
            // The using block disposes the reader before base.SetFormView and the registry read
            // run.
            using (reader = m_clsDbOperate.GetRecord("Operator", "*",
                                                     "O_Id", "=",
                                                     m_iOperId.ToString(), "order by O_Id"))
            {
                if (!reader.Read())
                {
                    return;
                }
                m_frmOperDef.txtId.Text = reader["O_Id"].ToString().Trim();
                m_frmOperDef.txtName.Text = reader["O_Name"].ToString().Trim();
                m_frmOperDef.txtPassword.Text = reader["O_Password"].ToString().Trim();
                if ((int)reader["O_MeterRank"] == 1)
                {
                    m_frmOperDef.chkMeterMgt.Checked = true;
                }
                else
                {
                    m_frmOperDef.chkMeterMgt.Checked = false;
                }
                if ((int)reader["O_AccountRank"] == 1)
                {
                    m_frmOperDef.chkAccount.Checked = true;
                }
                else
                {
                    m_frmOperDef.chkAccount.Checked = false;
                }
                if ((int)reader["O_SetCard"] == 1)
                {
                    m_frmOperDef.chkSetCard.Checked = true;
                }
                else
                {
                    m_frmOperDef.chkSetCard.Checked = false;
                }
                if ((int)reader["O_ClearCard"] == 1)
                {
                    m_frmOperDef.chkClearCard.Checked = true;
                }
                else
                {
                    m_frmOperDef.chkClearCard.Checked = false;
                }
                if ((int)reader["O_PriceRank"] == 1)
                {
                    m_frmOperDef.chkPrice.Checked = true;
                }
                else
                {
                    m_frmOperDef.chkPrice.Checked = false;
                }
                if ((int)reader["O_AreaRank"] == 1)
                {
                    m_frmOperDef.chkArea.Checked = true;
                }
                else
                {
                    m_frmOperDef.chkArea.Checked = false;
                }
                if ((int)reader["O_UserRank"] == 1)
                {
                    m_frmOperDef.chkUser.Checked = true;
                }
                else
                {
                    m_frmOperDef.chkUser.Checked = false;
                }
                if ((int)reader["O_ModifyCharge"] == 1)
                {
                    m_frmOperDef.chkModifyCharge.Checked = true;
                }
                else
                {
                    m_frmOperDef.chkModifyCharge.Checked = false;
                }
                if ((int)reader["O_ChangeCard"] == 1)
                {
                    m_frmOperDef.chkChangeCard.Checked = true;
                }
                else
                {
                    m_frmOperDef.chkChangeCard.Checked = false;
                }
                if ((int)reader["O_ChangeMeter"] == 1)
                {
                    m_frmOperDef.chkChangeMeter.Checked = true;
                }
                else
                {
                    m_frmOperDef.chkChangeMeter.Checked = false;
                }
                if ((int)reader["O_Destroyed"] == 1)
                {
                    m_frmOperDef.chkDestroyed.Checked = true;
                }
                else
                {
                    m_frmOperDef.chkDestroyed.Checked = false;
                }
                if ((int)reader["O_PriceType"] == 1)
                {
                    m_frmOperDef.chkPriceType.Checked = true;
                }
                else
                {
                    m_frmOperDef.chkPriceType.Checked = false;
                }
                if ((int)reader["O_FreeCharge"] == 1)
                {
                    m_frmOperDef.chkFreeCharge.Checked = true;
                }
                else
                {
                    m_frmOperDef.chkFreeCharge.Checked = false;
                }
                if ((int)reader["O_OperatorRank"] == 1)
                {
                    m_frmOperDef.chkOperatorRank.Checked = true;
                }
                else
                {
                    m_frmOperDef.chkOperatorRank.Checked = false;
                }
                if ((int)reader["O_UserCtr"] == 1)
                {
                    m_frmOperDef.chkUserCtr.Checked = true;
                }
                else
                {
                    m_frmOperDef.chkUserCtr.Checked = false;
                }
                if ((int)reader["O_ChangeUser"] == 1)
                {
                    m_frmOperDef.chkChangeUser.Checked = true;
                }
                else
                {
                    m_frmOperDef.chkChangeUser.Checked = false;
                }

                // Copied to a local because the reader is disposed before the login-kind list is
                // filled below.
                iLoginKind = (int)reader["O_LoginKind"];
                m_sOperName = m_frmOperDef.txtName.Text.Trim();
            }
            base.SetFormView();
            // int.Parse throws on non-numeric text. The CustomerInfo DefaultReader entry, itself
            // read with "0" as third argument, is passed as the third argument of the registry
            // read.
            int iReaderKind = int.Parse(RegEdit.ReadLocalMachine(
                                        FileOper.RegKeyName,
                                        "ReaderKind",
                                        m_clsIniFile.ReadFile("CustomerInfo", "DefaultReader", "0").Trim()));
            // Reader kinds 0 and 3 offer all three login kinds and select the stored one by index,
            // so O_LoginKind must be 0 to 2 or SelectedIndex throws. Any other reader kind offers
            // only the first entry and selects it whatever was stored; for example, a stored 2
            // still shows LoginKind1.
            if(iReaderKind == 0 || iReaderKind == 3)
            {
                m_frmOperDef.cboLoginKind.Items.Add(m_clsIniFile.ReadFile("frmOperDef", "LoginKind1").Trim());
                m_frmOperDef.cboLoginKind.Items.Add(m_clsIniFile.ReadFile("frmOperDef", "LoginKind2").Trim());
                m_frmOperDef.cboLoginKind.Items.Add(m_clsIniFile.ReadFile("frmOperDef", "LoginKind3").Trim());
                m_frmOperDef.cboLoginKind.SelectedIndex = iLoginKind;
            }
            else
            {
                m_frmOperDef.cboLoginKind.Items.Add(m_clsIniFile.ReadFile("frmOperDef", "LoginKind1").Trim());
                m_frmOperDef.cboLoginKind.SelectedIndex = 0;
            }

            // Login kind can be chosen only while chkOperatorRank, as loaded above, is unchecked.
            m_frmOperDef.cboLoginKind.Enabled = !m_frmOperDef.chkOperatorRank.Checked;
        }

        protected override void InitFormView()
        {
            base.InitFormView();
            m_frmOperDef.Text = m_clsIniFile.ReadFile("frmOperDef", "frmOperDefModify", "Load error!").Trim();
        }

        /// <summary>
        /// Runs the base checks first. The database is searched for the name only when it differs
        /// from the stored O_Name for this id, so saving an operator under its own unchanged name
        /// is not reported as a duplicate. A changed name that another Operator row already has
        /// shows Message3. The name passes through ToDbString before CheckRecord.
        /// </summary>
        protected override bool CheckText()
        {
            if(!base.CheckText())
            {
                return false;
            }
            if(m_frmOperDef.txtName.Text.Trim() != m_clsDbOperate.GetFieldValue("Operator",
                                              "O_Name",
                                              "O_Id",
                                              "=",
                                              m_frmOperDef.txtId.Text,
                                              ""))
            {
                if(m_clsDbOperate.CheckRecord("Operator",
                                              "O_Name",
                                              "=",
                                              m_clsDbOperate.ToDbString(m_frmOperDef.txtName.Text.Trim())))
                {
                    MessageBox.Show(m_clsIniFile.ReadFile("frmOperDef", "Message3"),
                                    "",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Information);
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Captions and title are set before values are loaded. An exception in either step is
        /// shown, and the form still opens partly filled.
        /// </summary>
        protected override void m_frmOperDef_Load(object sender, EventArgs e)
        {
            try
            {
                InitFormView();
                SetFormView();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message,
                               "",
                               MessageBoxButtons.OK,
                               MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Validation runs before the transaction begins, so a rejected form never opens a
        /// transaction.
        /// </summary>
        protected override void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                OperatorEntity clsOperator = new OperatorEntity();
                if (!CheckText())
                {
                    return;
                }
                clsOperator = GetEntityFromForm();
                try
                {
                    // The update, SetAreaRank for the selected tree node and the Insert keyed by
                    // the current operator's Id and FunctionPower.WriteLog are committed together.
                    // On any exception, the message is shown, the transaction is rolled back and
                    // the method returns, skipping the backup and leaving the form open.
                    DBOper.Server.Transaction = DBOper.Server.Conection.BeginTransaction();
                    OperatorEntityCtr.Update(clsOperator);
                    SetAreaRank(m_frmOperDef.trevArea.SelectedNode);
                    OperatorEntityCtr.Insert(OperatorEntityCtr.CurOperator.Id,
                                             (int)FunctionPower.WriteLog);
                    DBOper.Server.Transaction.Commit();
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message,
                                    "",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                    DBOper.Server.Transaction.Rollback();
                    return;
                }
                // Runs only after the commit. If the backup throws, the outer handler shows the
                // error and the form stays open, but the update is already committed.
                if (DBOper.IsServer)
                {
                    m_clsDbOperate.BackupByDiff(DBOper.DatabaseName, 
                                                DBOper.DiffBackupName);
                }

                MessageBox.Show(m_clsIniFile.ReadFile("frmOperDef", "Message5"),
                                "",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                m_frmOperDef.Close();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message,
                                "",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
            }
        }
    }
}
