/*
 * Runs the account-kind definition dialog. The constructor builds the form, attaches its events
 * and opens the resource file and the database helper. On Load, InitFormView writes the captions
 * and the subclass's SetFormView fills in the values. Choosing a meter kind asks the meter built
 * from that kind's MK_Id to lay out the form, and every key typed into the seven amount boxes
 * passes through one shared filter. On OK, AccountDefCreateCtr runs CheckText and builds the
 * entity with GetEntityFromForm. It then inserts the entity and logs the operator's action in one
 * transaction, followed by a differential backup when running on a server.
 */
using System;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;
using Fra.Files;
using Fra.DBServer;
using Bus.Public;
using Bus.Entity;
using Bus.Meter;
using App.View;

namespace App.Controller
{
	/// <summary>
	/// Account-kind definition screen. The chosen meter kind shapes the form, filters what is
	/// typed into its amount boxes, checks the entry and formats the saved values.
	/// </summary>
	public abstract class AccountDefCtr
	{
		/// <summary>
		/// The dialog this controller owns; subclasses fill and save it through this field.
		/// </summary>
		protected frmAccountDef m_frmAccountDef;
		/// <summary>
		/// Resource file in the application directory that supplies every caption and message shown
		/// here.
		/// </summary>
		protected IniFile m_clsIniFile;
		/// <summary>
		/// Helper bound to DBOper.Server that runs every query here; transactions are opened on
		/// DBOper.Server itself, not through this helper.
		/// </summary>
		protected DbOperate m_clsDbOperate;

		/// <summary>
		/// Called on Load after InitFormView, so a subclass sets its values once the shared
		/// captions are in place.
		/// </summary>
		protected abstract void SetFormView();
		/// <summary>
		/// Attached to the OK button in the constructor; each subclass decides what saving does.
		/// </summary>
		protected abstract void btnOk_Click(object sender, EventArgs e);

		/// <summary>
		/// The form is created before any handler is attached to it, and each box from AmountBoxes
		/// gets the same key filter.
		/// </summary>
		public AccountDefCtr()
		{
			m_frmAccountDef = new frmAccountDef();
			FormCtr.LoadSpecialEfficacy(m_frmAccountDef);
			m_clsIniFile = new IniFile(FileOperate.GetApplicationDir() + FileOper.ResFileName);
			m_clsDbOperate = ServerFactory.CreateDbOperate(DBOper.Server);

			m_frmAccountDef.Load += new EventHandler(m_frmAccountDef_Load);
			m_frmAccountDef.btnOk.Click += new EventHandler(btnOk_Click);
			m_frmAccountDef.btnCancel.Click += new EventHandler(btnCancel_Click);
			m_frmAccountDef.cboMeterKind.SelectedIndexChanged += new EventHandler(cboMeterKind_SelectedIndexChanged);
			// One handler serves all seven boxes and tells them apart through the sender.
			foreach (TextBox txtBox in AmountBoxes())
			{
				txtBox.KeyPress += new KeyPressEventHandler(txtAmount_KeyPress);
			}
		}

		/// <summary>
		/// 获取账户类型窗体
		/// </summary>
		public frmAccountDef AccountKindDef
		{
			get { return m_frmAccountDef; }
		}

		/// <summary>
		/// The boxes treated as amounts; txtSysCode and txtSysPsw are not listed, so they get no
		/// key filter.
		/// </summary>
		private TextBox[] AmountBoxes()
		{
			return new TextBox[] { m_frmAccountDef.txtLimitAmount, m_frmAccountDef.txtStoredAmount, m_frmAccountDef.txtWeakPrompt,
				m_frmAccountDef.txtStrongPrompt, m_frmAccountDef.txtOverFlat, m_frmAccountDef.txtEleLevel, m_frmAccountDef.txtMaxAmount };
		}

		/// <summary>
		/// The meter of the chosen meter kind.
		/// </summary>
		protected Meter_Base GetMeter()
		{
			// Looks up the MK_Id whose MK_Name equals the trimmed combo text and hands it to
			// MeterFactoty. The lookup runs on every call, so every filtered key press queries the
			// database.
			return MeterFactoty.Create(int.Parse(m_clsDbOperate.QueryValue("select MK_Id from MeterKind where MK_Name = @p0", "-1",
				m_frmAccountDef.cboMeterKind.Text.Trim())));
		}

		/// <summary>
		/// Field labels are read from the AccountKind section under their column names, and the
		/// other captions from the frmAccountDef section. Image.FromFile throws if Main.bmp is
		/// missing, and the Load handler then shows that message.
		/// </summary>
		protected virtual void InitFormView()
		{
			m_frmAccountDef.BackgroundImage = Image.FromFile(FileOperate.GetApplicationDir() + "Main.bmp");
			m_frmAccountDef.lblId.Text = m_clsIniFile.ReadFile("AccountKind", "AK_Id").Trim();
			m_frmAccountDef.lblName.Text = m_clsIniFile.ReadFile("AccountKind", "AK_Name").Trim();
			m_frmAccountDef.lblMeterKind.Text = m_clsIniFile.ReadFile("AccountKind", "AK_MeterId").Trim();
			m_frmAccountDef.lblBlock.Text = m_clsIniFile.ReadFile("AccountKind", "AK_Block").Trim();
			m_frmAccountDef.lblMeterNum.Text = m_clsIniFile.ReadFile("frmAccountDef", "lblMeterNum").Trim();
			m_frmAccountDef.lblSerialPort.Text = m_clsIniFile.ReadFile("frmAccountDef", "lblSerialPort").Trim();
			m_frmAccountDef.lblLimitAmount.Text = m_clsIniFile.ReadFile("AccountKind", "AK_LimitAmount").Trim();
			m_frmAccountDef.lblStoredAmount.Text = m_clsIniFile.ReadFile("AccountKind", "AK_StoredAmount").Trim();
			m_frmAccountDef.lblWeakPrompt.Text = m_clsIniFile.ReadFile("AccountKind", "AK_WeakPrompt").Trim();
			m_frmAccountDef.lblStrongPrompt.Text = m_clsIniFile.ReadFile("AccountKind", "AK_StrongPrompt").Trim();
			m_frmAccountDef.lblOverFlat.Text = m_clsIniFile.ReadFile("AccountKind", "AK_OverFlat").Trim();
			m_frmAccountDef.lblEleLevel.Text = m_clsIniFile.ReadFile("AccountKind", "AK_EleLevel").Trim();
			m_frmAccountDef.lblMaxAmount.Text = m_clsIniFile.ReadFile("AccountKind", "AK_MaxAmount").Trim();
			m_frmAccountDef.lblSysCode.Text = m_clsIniFile.ReadFile("AccountKind", "AK_SysCode").Trim();
			m_frmAccountDef.lblSysPsw.Text = m_clsIniFile.ReadFile("AccountKind", "AK_SysPsw").Trim();
			m_frmAccountDef.btnOk.Text = m_clsIniFile.ReadFile("frmAccountDef", "btnOk").Trim();
			m_frmAccountDef.btnCancel.Text = m_clsIniFile.ReadFile("frmAccountDef", "btnCancel").Trim();
		}

		/// <summary>
		/// A name, a meter kind and a block are required, the name must be free, and the meter's
		/// own rules must pass.
		/// </summary>
		protected virtual bool CheckText()
		{
			// Checks run in order and the first failure shows its own message and stops, so only
			// one problem is reported at a time.
			if (m_frmAccountDef.txtName.Text.Trim().Length == 0)
			{
				MessageBox.Show(m_clsIniFile.ReadFile("frmAccountDef", "Message1"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return false;
			}
			if (m_frmAccountDef.cboMeterKind.SelectedIndex < 0)
			{
				MessageBox.Show(m_clsIniFile.ReadFile("frmAccountDef", "Message2"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return false;
			}
			if (m_frmAccountDef.cboBlock.SelectedIndex < 0)
			{
				MessageBox.Show(m_clsIniFile.ReadFile("frmAccountDef", "Message3"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return false;
			}
			// Looks for another account kind with the same name; excluding the form's own id lets
			// a record keep its name. int.Parse throws on a non-numeric id, and the caller's catch
			// reports it.
			if (m_clsDbOperate.QueryValue("select AK_Id from AccountKind where AK_Name = @p0 and AK_Id <> @p1", "", m_frmAccountDef.txtName.Text.Trim(),
				int.Parse(m_frmAccountDef.txtId.Text.Trim())).Length > 0)
			{
				MessageBox.Show(m_clsIniFile.ReadFile("frmAccountDef", "Message4"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return false;
			}
			// The meter's rules run last, so they only see an entry that passed the general
			// checks.
			return GetMeter().CheckText(m_frmAccountDef);
		}

		/// <summary>
		/// The account kind on the form, formatted by its meter; an empty amount counts as 0.
		/// </summary>
		protected AccountKindEntity GetEntityFromForm()
		{
			AccountKindEntity clsAccountKind = new AccountKindEntity();
			clsAccountKind.Id = int.Parse(m_frmAccountDef.txtId.Text.Trim());
			clsAccountKind.Name = m_frmAccountDef.txtName.Text.Trim();
			// The meter kind is looked up again by name because the combo holds names only.
			clsAccountKind.MeterId = int.Parse(m_clsDbOperate.QueryValue("select MK_Id from MeterKind where MK_Name = @p0", "-1", m_frmAccountDef.cboMeterKind.Text.Trim()));
			// Block is saved one-based: the first cboBlock item, index 0, is stored as 1.
			clsAccountKind.Block = m_frmAccountDef.cboBlock.SelectedIndex + 1;
			// The code and password are parsed as doubles and cast to int, so any fraction is cut
			// off: 12.7 becomes 12.
			clsAccountKind.SysCode = (int)ToNumber(m_frmAccountDef.txtSysCode);
			clsAccountKind.SysPsw = (int)ToNumber(m_frmAccountDef.txtSysPsw);
			clsAccountKind.LimitAmount = ToNumber(m_frmAccountDef.txtLimitAmount);
			clsAccountKind.StoredAmount = ToNumber(m_frmAccountDef.txtStoredAmount);
			clsAccountKind.WeakPrompt = ToNumber(m_frmAccountDef.txtWeakPrompt);
			clsAccountKind.StrongPrompt = ToNumber(m_frmAccountDef.txtStrongPrompt);
			clsAccountKind.OverFlat = ToNumber(m_frmAccountDef.txtOverFlat);
			clsAccountKind.EleLevel = ToNumber(m_frmAccountDef.txtEleLevel);
			clsAccountKind.MaxAmount = ToNumber(m_frmAccountDef.txtMaxAmount);
			// The entity is passed by ref, so the meter can rewrite its fields before it is
			// returned.
			GetMeter().FormatEntity(ref clsAccountKind);
			return clsAccountKind;
		}

		/// <summary>
		/// Blank or whitespace-only text gives 0. Anything else goes through double.Parse in the
		/// current culture and throws if it is not a number.
		/// </summary>
		private static double ToNumber(TextBox txtBox)
		{
			return txtBox.Text.Trim().Length == 0 ? 0 : double.Parse(txtBox.Text.Trim());
		}

		/// <summary>
		/// Any exception from either step is shown and the form stays open with whatever was set so
		/// far.
		/// </summary>
		protected virtual void m_frmAccountDef_Load(object sender, EventArgs e)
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

		/// <summary>
		/// The chosen meter lays out the form; the first block is offered when none is chosen.
		/// </summary>
		protected virtual void cboMeterKind_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// The meter lays out the form first. A block is then preselected only when none is
				// chosen and the list is not empty, so an existing choice survives a meter-kind
				// change and an empty list causes no error.
				GetMeter().SetViewForm(m_frmAccountDef);
				if (m_frmAccountDef.cboBlock.SelectedIndex < 0 && m_frmAccountDef.cboBlock.Items.Count > 0)
				{
					m_frmAccountDef.cboBlock.SelectedIndex = 0;
				}
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Amounts take digits and one separator, entered as the decimal one; a key the meter
		/// refuses for that box (one decimal too many) is dropped.
		/// </summary>
		private void txtAmount_KeyPress(object sender, KeyPressEventArgs e)
		{
			TextBox txtBox = (TextBox)sender;
			// Backspace always passes so text can be erased.
			if (e.KeyChar == '\b')
			{
				return;
			}
			// Both '.' and ',' become the first character of the culture's decimal separator
			// before the checks below.
			if (e.KeyChar == '.' || e.KeyChar == ',')
			{
				e.KeyChar = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
			}
			// The key is dropped when it is neither a digit nor a separator, when the box already
			// holds a separator, or when a meter kind is chosen and its meter refuses the key.
			// With '12.5' in the box, a second '.' is dropped, while '7' goes on to the meter
			// check. With no meter kind chosen, the meter is not asked.
			if ((!char.IsDigit(e.KeyChar) && e.KeyChar != '.' && e.KeyChar != ',')
				|| (!char.IsDigit(e.KeyChar) && txtBox.Text.IndexOfAny(new char[] { '.', ',' }) >= 0)
				|| (m_frmAccountDef.cboMeterKind.SelectedIndex >= 0 && !GetMeter().CheckInputKey(m_frmAccountDef, txtBox)))
			{
				// Marking the key handled keeps the character out of the box.
				e.Handled = true;
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			m_frmAccountDef.Close();
		}
	}

	/// <summary>
	/// Defines a new account kind.
	/// </summary>
	public sealed class AccountDefCreateCtr : AccountDefCtr
	{
		/// <summary>
		/// The shared captions are written first, then the title for creating.
		/// </summary>
		protected override void InitFormView()
		{
			base.InitFormView();
			m_frmAccountDef.Text = m_clsIniFile.ReadFile("frmAccountDef", "frmAccountDefCreate", "Load error!").Trim();
		}

		/// <summary>
		/// A new id, the enabled meter kinds, and zero amounts; the first meter kind is chosen.
		/// </summary>
		protected override void SetFormView()
		{
			// The next id is the largest AK_Id plus one; for example, 7 when the largest is 6.
			m_frmAccountDef.txtId.Text = (m_clsDbOperate.GetMaxValue("AccountKind", "AK_Id", 0) + 1).ToString();
			m_frmAccountDef.txtLimitAmount.Text = "0";
			m_frmAccountDef.txtStoredAmount.Text = "0";
			m_frmAccountDef.txtWeakPrompt.Text = "0";
			m_frmAccountDef.txtStrongPrompt.Text = "0";
			m_frmAccountDef.txtOverFlat.Text = "0";
			m_frmAccountDef.txtEleLevel.Text = "0";
			m_frmAccountDef.txtMaxAmount.Text = "0";
			// The list is rebuilt from scratch with only meter kinds whose MK_Enabled is 1, in
			// MK_Id order.
			m_frmAccountDef.cboMeterKind.Items.Clear();
			using (DbDataReader dr = m_clsDbOperate.Query("select MK_Name from MeterKind where MK_Enabled = @p0 order by MK_Id", 1))
			{
				while (dr.Read())
				{
					m_frmAccountDef.cboMeterKind.Items.Add(dr["MK_Name"].ToString().Trim());
				}
			}
			if (m_frmAccountDef.cboMeterKind.Items.Count > 0)
			{
				// Setting the index raises SelectedIndexChanged, so the first meter's layout is
				// applied during load.
				m_frmAccountDef.cboMeterKind.SelectedIndex = 0;
			}
		}

		protected override void btnOk_Click(object sender, EventArgs e)
		{
			try
			{
				if (!CheckText())
				{
					return;
				}
				// The entity is built before the transaction opens, so a parse error from the form
				// is caught by the outer handler with no transaction left open.
				AccountKindEntity clsAccountKind = GetEntityFromForm();
				// The insert and the operator log entry share this transaction. Both are committed
				// together, or on any exception both are rolled back and the dialog stays open.
				DBOper.Server.Transaction = DBOper.Server.Conection.BeginTransaction();
				try
				{
					AccountKindEntityCtr.Insert(clsAccountKind);
					OperatorEntityCtr.Insert(OperatorEntityCtr.CurOperator.Id, (int)EnumProc.DetailKind.新建账户类型);
					DBOper.Server.Transaction.Commit();
				}
				catch (Exception exc)
				{
					MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
					DBOper.Server.Transaction.Rollback();
					return;
				}
				// The backup runs only after a successful commit, and only when DBOper.IsServer is
				// true.
				if (DBOper.IsServer)
				{
					m_clsDbOperate.BackupByDiff(DBOper.DatabaseName, DBOper.DiffBackupName);
				}
				MessageBox.Show(m_clsIniFile.ReadFile("frmAccountDef", "Message10"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
				m_frmAccountDef.Close();
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
