/*
 * Controllers for one price-table dialog in three modes (create, modify and adjust) that share
 * this base. The base builds the form, attaches one key filter to twelve number boxes and writes
 * the captions on Load, then lets the subclass's SetFormView fill in the values. The meter of the
 * price's account kind, looked up by AK_Id, lays out the form, refuses keys, adds its checks and
 * formats the entity. On OK each subclass runs CheckText, builds the entity and hands it to Save
 * with its writer and log kind. Save writes and logs in one transaction, backs up on a server and
 * closes the form. AccKindId must be set before a create dialog is shown, and PriceId before a
 * modify or adjust dialog.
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
	/// Base of the price-table screens. The meter of the price's account kind shapes the form,
	/// filters what is typed into its boxes, checks the entry and formats the saved values.
	/// </summary>
	public abstract class PriceDefCtr
	{
		protected frmPriceDef m_frmPriceDef;
		protected IniFile m_clsIniFile;
		protected DbOperate m_clsDbOperate;
		/// <summary>
		/// Set by the caller for a new price; LoadPrice replaces it with the row's P_AccKindId.
		/// </summary>
		protected int m_iAccKindId;
		/// <summary>
		/// Set by the caller for modify and adjust; create overwrites it with the next free id.
		/// </summary>
		protected int m_iPriceId;

		protected abstract void SetFormView();
		protected abstract void btnOk_Click(object sender, EventArgs e);

		public PriceDefCtr()
		{
			m_frmPriceDef = new frmPriceDef();
			FormCtr.LoadSpecialEfficacy(m_frmPriceDef);
			m_clsIniFile = new IniFile(FileOperate.GetApplicationDir() + FileOper.ResFileName);
			m_clsDbOperate = ServerFactory.CreateDbOperate(DBOper.Server);

			m_frmPriceDef.Load += new EventHandler(m_frmPriceDef_Load);
			m_frmPriceDef.btnOk.Click += new EventHandler(btnOk_Click);
			m_frmPriceDef.btnCancel.Click += new EventHandler(btnCancel_Click);
			// One handler serves all twelve boxes and tells them apart through the sender.
			foreach (TextBox txtBox in NumberBoxes())
			{
				txtBox.KeyPress += new KeyPressEventHandler(txtNumber_KeyPress);
			}
		}

		/// <summary>
		/// The account kind the price belongs to.
		/// </summary>
		public int AccKindId
		{
			get { return m_iAccKindId; }
			set { m_iAccKindId = value; }
		}

		/// <summary>
		/// The price on the form.
		/// </summary>
		public int PriceId
		{
			get { return m_iPriceId; }
			set { m_iPriceId = value; }
		}

		/// <summary>
		/// 获取价格窗体
		/// </summary>
		public frmPriceDef PriceDefForm
		{
			get { return m_frmPriceDef; }
		}

		/// <summary>
		/// The boxes that get the key filter here and must hold a number in CheckText.
		/// </summary>
		private TextBox[] NumberBoxes()
		{
			return new TextBox[] { m_frmPriceDef.txtPrice1, m_frmPriceDef.txtPrice2, m_frmPriceDef.txtPrice3, m_frmPriceDef.txtTon1,
				m_frmPriceDef.txtTon2, m_frmPriceDef.txtBase1, m_frmPriceDef.txtOther1, m_frmPriceDef.txtOther2,
				m_frmPriceDef.txtPriceRate, m_frmPriceDef.txtLimitMoney, m_frmPriceDef.txt1J, m_frmPriceDef.txt2J };
		}

		/// <summary>
		/// The meter of the account kind.
		/// </summary>
		protected Meter_Base GetMeter()
		{
			// Looks up AK_MeterId for m_iAccKindId on every call, so each filtered key press
			// queries the database.
			return MeterFactoty.Create(int.Parse(m_clsDbOperate.QueryValue("select AK_MeterId from AccountKind where AK_Id = @p0", "-1", m_iAccKindId)));
		}

		protected virtual void InitFormView()
		{
			m_frmPriceDef.BackgroundImage = Image.FromFile(FileOperate.GetApplicationDir() + "Main.bmp");
			// Substring(3) drops the three-letter prefix whatever it is, so chkEnabled reads
			// P_Enabled and lblBeginDate reads P_BeginDate.
			foreach (Control ctlControl in new Control[] { m_frmPriceDef.lblName, m_frmPriceDef.chkEnabled, m_frmPriceDef.lblPrice1,
				m_frmPriceDef.lblPrice2, m_frmPriceDef.lblPrice3, m_frmPriceDef.lblTon1, m_frmPriceDef.lblTon2, m_frmPriceDef.lblBase1,
				m_frmPriceDef.lblOther1, m_frmPriceDef.lblOther2, m_frmPriceDef.lblPriceRate, m_frmPriceDef.lblLimitMoney,
				m_frmPriceDef.lblBeginDate, m_frmPriceDef.lblEndDate })
			{
				// The captions are the Price columns: lblPrice1 shows P_Price1.
				ctlControl.Text = m_clsIniFile.ReadFile("Price", "P_" + ctlControl.Name.Substring(3)).Trim();
			}
			foreach (Control ctlControl in new Control[] { m_frmPriceDef.lblBase2, m_frmPriceDef.lblBase3, m_frmPriceDef.lbl1J,
				m_frmPriceDef.lbl2J, m_frmPriceDef.lblEleLevel, m_frmPriceDef.lblPriceLen, m_frmPriceDef.grpPrice1,
				m_frmPriceDef.grpPrice2, m_frmPriceDef.grpDate, m_frmPriceDef.grpEleLevel, m_frmPriceDef.btnOk, m_frmPriceDef.btnCancel })
			{
				// These captions are keyed by control name in the frmPriceDef section.
				ctlControl.Text = m_clsIniFile.ReadFile("frmPriceDef", ctlControl.Name).Trim();
			}
		}

		/// <summary>
		/// Fills the form from the price; the meter of its account kind then shapes the form.
		/// </summary>
		protected void LoadPrice()
		{
			using (DbDataReader dr = m_clsDbOperate.Query("select * from Price where P_Id = @p0", m_iPriceId))
			{
				// If no price has this id, the form keeps only its captions and the meter layout
				// below is skipped.
				if (!dr.Read())
				{
					return;
				}
				// The account kind comes from the row, so GetMeter below uses the loaded price's
				// kind rather than any value the caller set.
				m_iAccKindId = (int)dr["P_AccKindId"];
				m_frmPriceDef.txtName.Text = dr["P_Name"].ToString().Trim();
				// Only a P_Enabled of 1 checks the box, matching the 1 or 0 that GetEntityFromForm
				// stores.
				m_frmPriceDef.chkEnabled.Checked = (int)dr["P_Enabled"] == 1;
				// Each value goes through double.Parse and back to a string, so a stored 5.50
				// shows as 5.5.
				foreach (TextBox txtBox in new TextBox[] { m_frmPriceDef.txtPrice1, m_frmPriceDef.txtPrice2, m_frmPriceDef.txtPrice3,
					m_frmPriceDef.txtTon1, m_frmPriceDef.txtTon2, m_frmPriceDef.txtBase1, m_frmPriceDef.txtOther1, m_frmPriceDef.txtOther2,
					m_frmPriceDef.txtPriceRate, m_frmPriceDef.txtLimitMoney })
				{
					// txtPrice1 holds P_Price1.
					txtBox.Text = double.Parse(dr["P_" + txtBox.Name.Substring(3)].ToString()).ToString();
				}
				m_frmPriceDef.dtpBeginDate.Value = DateTime.Parse(dr["P_BeginDate"].ToString());
				m_frmPriceDef.dtpEndDate.Value = DateTime.Parse(dr["P_EndDate"].ToString());
			}
			// The meter lays out the form after the values are filled in.
			GetMeter().SetViewForm(m_frmPriceDef);
		}

		/// <summary>
		/// A name of its own and numbers in every box are required, then the meter's rules.
		/// </summary>
		protected virtual bool CheckText()
		{
			if (m_frmPriceDef.txtName.Text.Trim().Length == 0)
			{
				MessageBox.Show(m_clsIniFile.ReadFile("frmPriceDef", "Message1"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return false;
			}
			// Another price with the same name blocks the save; excluding m_iPriceId lets a price
			// keep its own name.
			if (m_clsDbOperate.QueryValue("select P_Id from Price where P_Name = @p0 and P_Id <> @p1", "", m_frmPriceDef.txtName.Text.Trim(), m_iPriceId).Length > 0)
			{
				MessageBox.Show(m_clsIniFile.ReadFile("frmPriceDef", "Message2"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return false;
			}
			double dValue;
			foreach (TextBox txtBox in NumberBoxes())
			{
				// Every box must parse as a double in the current culture, so an empty box fails
				// here; focus moves to the first bad box.
				if (!double.TryParse(txtBox.Text.Trim(), out dValue))
				{
					MessageBox.Show(m_clsIniFile.ReadFile("frmPriceDef", "Message3"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					txtBox.Focus();
					return false;
				}
			}
			return GetMeter().CheckText(m_frmPriceDef);
		}

		/// <summary>
		/// The price on the form, formatted by the meter.
		/// </summary>
		protected PriceEntity GetEntityFromForm()
		{
			PriceEntity clsPrice = new PriceEntity();
			// Id and AccKindId come from the fields, not the form.
			clsPrice.Id = m_iPriceId;
			clsPrice.AccKindId = m_iAccKindId;
			clsPrice.Name = m_frmPriceDef.txtName.Text.Trim();
			clsPrice.Enabled = m_frmPriceDef.chkEnabled.Checked ? 1 : 0;
			// These texts already passed TryParse in CheckText, which every OK handler runs first.
			clsPrice.Price1 = double.Parse(m_frmPriceDef.txtPrice1.Text.Trim());
			clsPrice.Price2 = double.Parse(m_frmPriceDef.txtPrice2.Text.Trim());
			clsPrice.Price3 = double.Parse(m_frmPriceDef.txtPrice3.Text.Trim());
			clsPrice.Ton1 = double.Parse(m_frmPriceDef.txtTon1.Text.Trim());
			clsPrice.Ton2 = double.Parse(m_frmPriceDef.txtTon2.Text.Trim());
			clsPrice.Base1 = double.Parse(m_frmPriceDef.txtBase1.Text.Trim());
			clsPrice.Other1 = double.Parse(m_frmPriceDef.txtOther1.Text.Trim());
			clsPrice.Other2 = double.Parse(m_frmPriceDef.txtOther2.Text.Trim());
			clsPrice.PriceRate = double.Parse(m_frmPriceDef.txtPriceRate.Text.Trim());
			clsPrice.LimitMoney = double.Parse(m_frmPriceDef.txtLimitMoney.Text.Trim());
			clsPrice.BeginDate = m_frmPriceDef.dtpBeginDate.Value;
			clsPrice.EndDate = m_frmPriceDef.dtpEndDate.Value;
			// The entity is passed by ref, so the meter can rewrite its fields before it is
			// returned.
			GetMeter().FormatEntity(ref clsPrice);
			return clsPrice;
		}

		/// <summary>
		/// Saves the price with the writer given, logs the kind and backs up, in one transaction.
		/// </summary>
		protected void Save(Action<PriceEntity> actWrite, PriceEntity clsPrice, EnumProc.DetailKind eKind)
		{
			DBOper.Server.Transaction = DBOper.Server.Conection.BeginTransaction();
			try
			{
				// actWrite is PriceEntityCtr.Insert or PriceEntityCtr.Update. Its write and the
				// log entry are committed together or rolled back together.
				actWrite(clsPrice);
				OperatorEntityCtr.Insert(OperatorEntityCtr.CurOperator.Id, (int)eKind);
				DBOper.Server.Transaction.Commit();
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
				DBOper.Server.Transaction.Rollback();
				// On failure the dialog stays open with the entry intact.
				return;
			}
			// The backup runs only after a commit, and only when DBOper.IsServer is true; the form
			// closes only on this path.
			if (DBOper.IsServer)
			{
				m_clsDbOperate.BackupByDiff(DBOper.DatabaseName, DBOper.DiffBackupName);
			}
			MessageBox.Show(m_clsIniFile.ReadFile("frmPriceDef", "Message4"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
			m_frmPriceDef.Close();
		}

		/// <summary>
		/// Any exception from either step is shown and the form stays open.
		/// </summary>
		protected virtual void m_frmPriceDef_Load(object sender, EventArgs e)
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
		/// Numbers take digits and one separator, entered as the decimal one; a key the meter
		/// refuses for that box (one decimal too many) is dropped.
		/// </summary>
		private void txtNumber_KeyPress(object sender, KeyPressEventArgs e)
		{
			TextBox txtBox = (TextBox)sender;
			// Backspace always passes so text can be erased.
			if (e.KeyChar == '\b')
			{
				return;
			}
			// Both '.' and ',' become the first character of the culture's decimal separator
			// before the checks.
			if (e.KeyChar == '.' || e.KeyChar == ',')
			{
				e.KeyChar = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
			}
			// Same rule as the amount boxes, except that the meter is always asked. With '3,2' in
			// the box, another separator is dropped, while '5' goes on to the meter.
			if ((!char.IsDigit(e.KeyChar) && e.KeyChar != '.' && e.KeyChar != ',')
				|| (!char.IsDigit(e.KeyChar) && txtBox.Text.IndexOfAny(new char[] { '.', ',' }) >= 0)
				|| !GetMeter().CheckInputKey(m_frmPriceDef, txtBox))
			{
				e.Handled = true;
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			m_frmPriceDef.Close();
		}
	}

	/// <summary>
	/// Creates a price for the account kind.
	/// </summary>
	public sealed class PriceDefCreateCtr : PriceDefCtr
	{
		protected override void InitFormView()
		{
			base.InitFormView();
			m_frmPriceDef.Text = m_clsIniFile.ReadFile("frmPriceDef", "frmPriceDefCreate", "Load error!").Trim();
		}

		/// <summary>
		/// A new price: no tiers, a rate of 100 percent, enabled.
		/// </summary>
		protected override void SetFormView()
		{
			// The next id is the largest P_Id plus one, cast to int; for example, 12 when the
			// largest is 11.
			m_iPriceId = (int)m_clsDbOperate.GetMaxValue("Price", "P_Id", 0) + 1;
			foreach (TextBox txtBox in new TextBox[] { m_frmPriceDef.txtPrice1, m_frmPriceDef.txtPrice2, m_frmPriceDef.txtPrice3,
				m_frmPriceDef.txtTon1, m_frmPriceDef.txtTon2, m_frmPriceDef.txtBase1, m_frmPriceDef.txtOther1, m_frmPriceDef.txtOther2 })
			{
				txtBox.Text = "0";
			}
			m_frmPriceDef.txtPriceRate.Text = "100";
			m_frmPriceDef.txtLimitMoney.Text = "10000";
			m_frmPriceDef.chkEnabled.Checked = true;
			// The begin date keeps the picker's value, and the end date starts one year after now.
			m_frmPriceDef.dtpEndDate.Value = DateTime.Now.AddYears(1);
			// GetMeter reads m_iAccKindId here, so the caller must set AccKindId before the form
			// loads.
			GetMeter().SetViewForm(m_frmPriceDef);
		}

		protected override void btnOk_Click(object sender, EventArgs e)
		{
			try
			{
				if (!CheckText())
				{
					return;
				}
				// GetEntityFromForm runs as an argument before Save opens its transaction, so its
				// exceptions reach the catch below.
				Save(PriceEntityCtr.Insert, GetEntityFromForm(), EnumProc.DetailKind.新建遥控调价表);
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}

	/// <summary>
	/// Edits a price: every field, keeping its update date.
	/// </summary>
	public sealed class PriceDefModifyCtr : PriceDefCtr
	{
		protected override void InitFormView()
		{
			base.InitFormView();
			m_frmPriceDef.Text = m_clsIniFile.ReadFile("frmPriceDef", "frmPriceDefModify", "Load error!").Trim();
		}

		protected override void SetFormView()
		{
			// Every field stays editable; only the values are loaded.
			LoadPrice();
		}

		protected override void btnOk_Click(object sender, EventArgs e)
		{
			try
			{
				if (!CheckText())
				{
					return;
				}
				PriceEntity clsPrice = GetEntityFromForm();
				// OpenDate and UpdateDate are read back from the row so that Update writes them
				// unchanged; DateTime.Parse throws on a value that is not a date, and the catch
				// below reports it.
				clsPrice.OpenDate = DateTime.Parse(m_clsDbOperate.QueryValue("select P_OpenDate from Price where P_Id = @p0", "", m_iPriceId));
				clsPrice.UpdateDate = DateTime.Parse(m_clsDbOperate.QueryValue("select P_UpdateDate from Price where P_Id = @p0", "", m_iPriceId));
				Save(PriceEntityCtr.Update, clsPrice, EnumProc.DetailKind.修改遥控调价表);
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}

	/// <summary>
	/// Adjusts a price: only its price values change, and its update date becomes today.
	/// </summary>
	public sealed class PriceDefChangeCtr : PriceDefCtr
	{
		protected override void InitFormView()
		{
			base.InitFormView();
			m_frmPriceDef.Text = m_clsIniFile.ReadFile("frmPriceDef", "frmPriceDefChange", "Load error!").Trim();
		}

		protected override void SetFormView()
		{
			LoadPrice();
			// Name, enabled flag, limit and dates are locked, so only the price values can change.
			m_frmPriceDef.txtName.Enabled = false;
			m_frmPriceDef.chkEnabled.Enabled = false;
			m_frmPriceDef.txtLimitMoney.Enabled = false;
			m_frmPriceDef.grpDate.Enabled = false;
		}

		protected override void btnOk_Click(object sender, EventArgs e)
		{
			try
			{
				if (!CheckText())
				{
					return;
				}
				PriceEntity clsPrice = GetEntityFromForm();
				clsPrice.OpenDate = DateTime.Parse(m_clsDbOperate.QueryValue("select P_OpenDate from Price where P_Id = @p0", "", m_iPriceId));
				// UpdateDate becomes now, while OpenDate is kept from the row.
				clsPrice.UpdateDate = DateTime.Now;
				Save(PriceEntityCtr.Update, clsPrice, EnumProc.DetailKind.调整遥控调价表);
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
