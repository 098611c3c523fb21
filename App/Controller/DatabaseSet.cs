/*
 * Drives the database connection dialog. The abstract DatabaseCtr builds a frmDatabaseSet and
 * wires its buttons and Load event in the constructor, and two sealed subclasses supply the OK
 * action. On Load, InitFormView fills captions from the resource ini file, then SetFormView fills
 * the fields from the DatabaseInfo section of the system ini file, and overrides that call base
 * keep that order. DatabaseCreateCtr passes the entered values to DBOper.CreateDatabase and saves
 * them only if it returns true, while DatabaseSetCtr saves them directly. Both validate with
 * CheckText first.
 */
using System;
using System.Windows.Forms;
using Fra.Files;
using App.View;
using Bus.Public;

namespace App.Controller
{
    /// <summary>
    /// Holds the form, the resource ini reader and the dialog result shared by the subclasses. Each
    /// subclass must supply btnOk_Click because the constructor subscribes it.
    /// </summary>
    public abstract class DatabaseCtr
    {
        protected frmDatabaseSet m_frmDatabaseSet;
        /// <summary>
        /// Reads UI text from the resource file named by FileOper.ResFileName. Database settings
        /// are kept in a separate system file, which is opened on each call under
        /// FileOper.SysFileName.
        /// </summary>
        protected IniFile m_clsIniFile;
        /// <summary>
        /// Set to Cancel by btnExit_Click and to OK only by DatabaseCreateCtr after a successful
        /// create. Otherwise it keeps its default, DialogResult.None.
        /// </summary>
        protected DialogResult m_Result;

        protected abstract void btnOk_Click(object sender, EventArgs e);


        public frmDatabaseSet DatabaseSetForm
        {
            get
            {
                return m_frmDatabaseSet;
            }
            set
            {
                m_frmDatabaseSet = value;
            }
        }

        public DialogResult Result
        {
            get
            {
                return m_Result;
            }
            set
            {
                m_Result = value;
            }
        }


        /// <summary>
        /// Creates the form and hooks every handler before the caller can show it, so Load is
        /// handled from the first display. The handlers are virtual or abstract, so the subclass
        /// overrides are the ones the events run.
        /// </summary>
        public DatabaseCtr()
        {
            m_frmDatabaseSet = new frmDatabaseSet();
            FormCtr.LoadSpecialEfficacy(m_frmDatabaseSet);
            m_clsIniFile = new IniFile(FileOperate.GetApplicationDir() + FileOper.ResFileName);

            m_frmDatabaseSet.btnOk.Click +=new EventHandler(btnOk_Click);
            m_frmDatabaseSet.btnExit.Click +=new EventHandler(btnExit_Click);
            m_frmDatabaseSet.Load += new EventHandler(m_frmDatabaseSet_Load);
            m_frmDatabaseSet.btnBrowse.Click += new EventHandler(btnBrowse_Click);
            m_frmDatabaseSet.chkIsServer.CheckedChanged += new EventHandler(chkIsServer_CheckedChanged);
        }

        /// <summary>
        /// Reads each DatabaseInfo key from the system ini file and trims it. Port is read with
        /// "1433" and the two flags with "true" as ReadFile's third argument.
        /// </summary>
        protected virtual void SetFormView()
        {
            IniFile clsIni = new IniFile(FileOperate.GetApplicationDir() + FileOper.SysFileName);
            m_frmDatabaseSet.txtServer.Text = clsIni.ReadFile("DatabaseInfo", "Server").Trim();
            m_frmDatabaseSet.txtPort.Text = clsIni.ReadFile("DatabaseInfo", "Port", "1433").Trim();
            m_frmDatabaseSet.txtDatabase.Text = clsIni.ReadFile("DatabaseInfo", "Database").Trim();
            m_frmDatabaseSet.txtUser.Text = clsIni.ReadFile("DatabaseInfo", "User").Trim();
            m_frmDatabaseSet.txtPassword.Text = clsIni.ReadFile("DatabaseInfo", "Password").Trim();
            m_frmDatabaseSet.txtDatabasePath.Text = clsIni.ReadFile("DatabaseInfo", "DatabasePath").Trim();

            // bool.Parse accepts true or false in any letter case, so both the "True" written by
            // DatabaseCreateCtr and the "true" written by DatabaseSetCtr read back correctly. Any
            // other text throws, and the Load handler shows the message. The server text is
            // already set above, so checking the box here fires chkIsServer_CheckedChanged, which
            // replaces that text with 127.0.0.1. CheckedChanged fires only when the value actually
            // changes, so if the box already matched, the enabled states stay as the designer left
            // them.
            if(bool.Parse(clsIni.ReadFile("DatabaseInfo", "IsServer", "true").Trim()))
            {
                m_frmDatabaseSet.chkIsServer.Checked = true;
            }
            else
            {
                m_frmDatabaseSet.chkIsServer.Checked = false;
            }
    
            
              
            // A true value selects rdoWindows and a false value selects rdoSql. The btnOk_Click
            // handlers read rdoWindows back to save the same flag.
            if(bool.Parse(clsIni.ReadFile("DatabaseInfo", "Integrated", "true").Trim()))
            {
                m_frmDatabaseSet.rdoWindows.Checked = true;
            }
            else
            {
                m_frmDatabaseSet.rdoSql.Checked = true;
            }
        }
        /// <summary>
        /// Image.FromFile throws if Main.bmp is missing from the application folder. That aborts
        /// the rest of Load, SetFormView included, and the Load handler shows the message.
        /// </summary>
        protected virtual void InitFormView()
        {
            m_frmDatabaseSet.BackgroundImage = System.Drawing.Image.FromFile(FileOperate.GetApplicationDir() + "Main.bmp");

            m_frmDatabaseSet.lblServer.Text = m_clsIniFile.ReadFile("frmDatabaseSet", "lblServer").Trim();
            m_frmDatabaseSet.lblDatabase.Text = m_clsIniFile.ReadFile("frmDatabaseSet", "lblDatabase").Trim();
            m_frmDatabaseSet.lblUser.Text = m_clsIniFile.ReadFile("frmDatabaseSet", "lblUser").Trim();
            m_frmDatabaseSet.lblPassword.Text = m_clsIniFile.ReadFile("frmDatabaseSet", "lblPassword").Trim();
            m_frmDatabaseSet.rdoWindows.Text = m_clsIniFile.ReadFile("frmDatabaseSet", "rdoWindows").Trim();
            m_frmDatabaseSet.rdoSql.Text = m_clsIniFile.ReadFile("frmDatabaseSet", "rdoSql").Trim();
            m_frmDatabaseSet.grpLogin.Text = m_clsIniFile.ReadFile("frmDatabaseSet", "grpLogin").Trim();
            m_frmDatabaseSet.btnOk.Text = m_clsIniFile.ReadFile("frmDatabaseSet", "btnOk").Trim();
            m_frmDatabaseSet.btnExit.Text = m_clsIniFile.ReadFile("frmDatabaseSet", "btnExit").Trim();
            m_frmDatabaseSet.btnBrowse.Text = m_clsIniFile.ReadFile("frmDatabaseSet", "btnBrowse").Trim();
            m_frmDatabaseSet.chkIsServer.Text = m_clsIniFile.ReadFile("frmDatabaseSet", "chkIsServer").Trim();
        }
        /// <summary>
        /// Rejects an empty server, database, user or, on the server, database path, in that
        /// order, with one message each. An empty password and an empty port are allowed.
        /// </summary>
        protected virtual bool CheckText()
        {
            // Every check trims first, so a field holding only spaces counts as empty.
            if (m_frmDatabaseSet.txtServer.Text.Trim().Length <= 0)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmDatabaseSet", "Message10"),
                                "",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                return false;
            }

            if (m_frmDatabaseSet.txtDatabase.Text.Trim().Length <= 0)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmDatabaseSet", "Message11"),
                                "",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                return false;
            }

            if (m_frmDatabaseSet.txtUser.Text.Trim().Length <= 0)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmDatabaseSet", "Message12"),
                                "",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                return false;
            }

            if (m_frmDatabaseSet.chkIsServer.Checked && m_frmDatabaseSet.txtDatabasePath.Text.Trim().Length <= 0)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmDatabaseSet", "Message8"),
                                "",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Sets captions before values, and an exception from either step is shown in one error
        /// box. Because the exception is caught, the form still opens, possibly partly filled.
        /// </summary>
        protected virtual void m_frmDatabaseSet_Load(object sender, EventArgs e)
        {
            try
            {
                InitFormView();
                SetFormView();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
            }
        }

        protected virtual void chkIsServer_CheckedChanged(object sender, EventArgs e)
        {
            if (m_frmDatabaseSet.chkIsServer.Checked)
            {
                m_frmDatabaseSet.txtServer.Enabled = false;
                m_frmDatabaseSet.txtPort.Enabled = false;
                m_frmDatabaseSet.txtDatabasePath.Enabled = true;
                m_frmDatabaseSet.btnBrowse.Enabled = true;
                m_frmDatabaseSet.txtServer.Text = "127.0.0.1";
            }
            else
            {
                m_frmDatabaseSet.txtServer.Enabled = true;
                m_frmDatabaseSet.txtPort.Enabled = true;
                m_frmDatabaseSet.txtDatabasePath.Enabled = false;
                m_frmDatabaseSet.btnBrowse.Enabled = false;
            }
        }

        /// <summary>
        /// Marks the dialog as cancelled before closing, so a caller reading Result after the form
        /// closes sees Cancel.
        /// </summary>
        protected virtual void btnExit_Click(object sender, EventArgs e)
        {
            m_Result = DialogResult.Cancel;
            m_frmDatabaseSet.Close();
        }

        /// <summary>
        /// Makes the chosen folder end with a backslash: a path ending in Data becomes Data\, while
        /// a drive root already ending in \ is kept as it is. Cancelling the dialog leaves the path
        /// field unchanged.
        /// </summary>
        protected virtual void btnBrowse_Click(object sender, EventArgs e)
        {
            if (m_frmDatabaseSet.fldDatabasePath.ShowDialog() == DialogResult.OK)
            {
                if (m_frmDatabaseSet.fldDatabasePath.SelectedPath.Trim().Substring(m_frmDatabaseSet.fldDatabasePath.SelectedPath.Length - 1) == "\\")
                {
                    m_frmDatabaseSet.txtDatabasePath.Text = m_frmDatabaseSet.fldDatabasePath.SelectedPath.Trim();
                }
                else
                {
                    m_frmDatabaseSet.txtDatabasePath.Text = m_frmDatabaseSet.fldDatabasePath.SelectedPath.Trim() + "\\";
                }
            }
        }
    }



    /// <summary>
    /// Creates the database from the entered settings and saves them only after creation succeeds.
    /// It titles the form with the frmDatabaseCreate entry.
    /// </summary>
    public sealed class DatabaseCreateCtr : DatabaseCtr
    {
        protected override void SetFormView()
        {
            base.SetFormView();
        }
        protected override void InitFormView()
        {
            base.InitFormView();

            m_frmDatabaseSet.Text = m_clsIniFile.ReadFile("frmDatabaseSet", "frmDatabaseCreate", "Load error!").Trim();
            m_frmDatabaseSet.lblDatabasePath.Text = m_clsIniFile.ReadFile("frmDatabaseSet", "lblDatabasePath").Trim();
        }

        /// <summary>
        /// Validates first, then collects the trimmed fields and the two flags and calls
        /// DBOper.CreateDatabase. On true, the eight settings are written to the system ini,
        /// Message2 is shown, Result becomes OK and the form closes. On false, Message3 is shown
        /// and the form stays open with nothing saved. An exception during creation or writing is
        /// shown and also leaves the form open, but any keys written before the failure remain
        /// written.
        /// </summary>
        protected override void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                if (!CheckText())
                {
                    return;
                }

                string strServer = m_frmDatabaseSet.txtServer.Text.Trim();
                string strPort = m_frmDatabaseSet.txtPort.Text.Trim();
                string strDatabase = m_frmDatabaseSet.txtDatabase.Text.Trim();
                string strUser = m_frmDatabaseSet.txtUser.Text.Trim();
                string strPassword = m_frmDatabaseSet.txtPassword.Text.Trim();
                string strDatabasePath = m_frmDatabaseSet.txtDatabasePath.Text.Trim();
                bool bIntegrated;
                if (m_frmDatabaseSet.rdoWindows.Checked)
                {
                    bIntegrated = true;
                }
                else
                {
                    bIntegrated = false;
                }

                bool bIsServer;
                if (m_frmDatabaseSet.chkIsServer.Checked)
                {
                    bIsServer = true;
                }
                else
                {
                    bIsServer = false;
                }

                if (DBOper.CreateDatabase(strServer, strPort, strDatabase, strUser, strPassword, bIntegrated,
                                        bIsServer, strDatabasePath))
                {
                    IniFile clsIni = new IniFile(FileOperate.GetApplicationDir() + FileOper.SysFileName);
                    clsIni.WriteFile("DatabaseInfo", "Server", strServer);
                    clsIni.WriteFile("DatabaseInfo", "Port", strPort);
                    clsIni.WriteFile("DatabaseInfo", "Database", strDatabase);
                    clsIni.WriteFile("DatabaseInfo", "User", strUser);
                    clsIni.WriteFile("DatabaseInfo", "Password", strPassword);
                    clsIni.WriteFile("DatabaseInfo", "Integrated", bIntegrated.ToString());
                    clsIni.WriteFile("DatabaseInfo", "DatabasePath", strDatabasePath);
                    clsIni.WriteFile("DatabaseInfo", "IsServer", bIsServer.ToString());

                    MessageBox.Show(m_clsIniFile.ReadFile("frmDatabaseSet", "Message2"), "",
                                MessageBoxButtons.OK, MessageBoxIcon.Information);

                    m_Result = DialogResult.OK;
                    m_frmDatabaseSet.Close();
                }
                else
                {
                    MessageBox.Show(m_clsIniFile.ReadFile("frmDatabaseSet", "Message3"), "",
                                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                } 
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }

    /// <summary>
    /// Saves the entered settings without calling DBOper. It titles the form with the
    /// frmDatabaseSet entry and labels the path field with the lblDatabaseBackup text.
    /// </summary>
    public sealed class DatabaseSetCtr : DatabaseCtr
    {

        protected override void SetFormView()
        {
            base.SetFormView();
        }
        protected override void InitFormView()
        {
            base.InitFormView();

            m_frmDatabaseSet.Text = m_clsIniFile.ReadFile("frmDatabaseSet", "frmDatabaseSet", "Load error!").Trim();
            m_frmDatabaseSet.lblDatabasePath.Text = m_clsIniFile.ReadFile("frmDatabaseSet", "lblDatabaseBackup").Trim();
        }


        /// <summary>
        /// After validation, writes the same eight DatabaseInfo keys as DatabaseCreateCtr, with the
        /// flags as lowercase "true" or "false", then shows Message13 and closes. Result keeps
        /// whatever value it already had. A write failure is shown and the form stays open, with
        /// any earlier keys already saved.
        /// </summary>
        protected override void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                if (!CheckText())
                {
                    return;
                }

                IniFile clsIni = new IniFile(FileOperate.GetApplicationDir() + FileOper.SysFileName);
                clsIni.WriteFile("DatabaseInfo", "Server", m_frmDatabaseSet.txtServer.Text.Trim());
                clsIni.WriteFile("DatabaseInfo", "Port", m_frmDatabaseSet.txtPort.Text.Trim());
                clsIni.WriteFile("DatabaseInfo", "Database", m_frmDatabaseSet.txtDatabase.Text.Trim());
                clsIni.WriteFile("DatabaseInfo", "User", m_frmDatabaseSet.txtUser.Text.Trim());
                clsIni.WriteFile("DatabaseInfo", "Password", m_frmDatabaseSet.txtPassword.Text.Trim());
                if(m_frmDatabaseSet.rdoWindows.Checked)
                {
                    clsIni.WriteFile("DatabaseInfo", "Integrated", "true");
                }
                else
                {
                    clsIni.WriteFile("DatabaseInfo", "Integrated", "false");
                }
                if (m_frmDatabaseSet.chkIsServer.Checked)
                {
                    clsIni.WriteFile("DatabaseInfo", "IsServer", "true");
                }
                else
                {
                    clsIni.WriteFile("DatabaseInfo", "IsServer", "false");
                }
                clsIni.WriteFile("DatabaseInfo", "DatabasePath", m_frmDatabaseSet.txtDatabasePath.Text.Trim());

                MessageBox.Show(m_clsIniFile.ReadFile("frmDatabaseSet", "Message13"),"",
                             MessageBoxButtons.OK, MessageBoxIcon.Information);
                m_frmDatabaseSet.Close();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "", 
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
