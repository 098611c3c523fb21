/*
 * Runs the tool-card dialog. The chosen account kind's name is copied to txtAccountKind, and
 * MeterKindId turns that name into AK_MeterId. That id picks the meter for the layout and the
 * checks, and GetCard turns it into the card system through MK_SysId. Write runs the general and
 * meter checks, lets the meter build and complete a card entity from the form, then writes it to
 * the card. Read fills an empty entity from the card and lets the meter show it. Every lookup
 * queries the database again, so nothing is kept between clicks.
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
using Bus.Card;
using App.View;

namespace App.Controller
{
	/// <summary>
	/// Tool cards: the meter of the chosen account kind shapes the form and offers its card
	/// kinds; Write makes the chosen card after the meter's check, Read shows whatever card is in
	/// the reader the way that meter reads it.
	/// </summary>
	public sealed class CardDefCtr
	{
		private frmCardDef m_frmCardDef;
		private IniFile m_clsIniFile;
		private DbOperate m_clsDbOperate;

		public CardDefCtr()
		{
			m_frmCardDef = new frmCardDef();
			FormCtr.LoadSpecialEfficacy(m_frmCardDef);
			m_clsIniFile = new IniFile(FileOperate.GetApplicationDir() + FileOper.ResFileName);
			m_clsDbOperate = ServerFactory.CreateDbOperate(DBOper.Server);

			m_frmCardDef.Load += new EventHandler(m_frmCardDef_Load);
			m_frmCardDef.cboAccountKind.SelectedIndexChanged += new EventHandler(cboAccountKind_SelectedIndexChanged);
			m_frmCardDef.btnWrite.Click += new EventHandler(btnWrite_Click);
			m_frmCardDef.btnRead.Click += new EventHandler(btnRead_Click);
			m_frmCardDef.btnReturn.Click += new EventHandler(btnReturn_Click);
		}

		/// <summary>
		/// 获取工具卡窗体
		/// </summary>
		public frmCardDef CardDefForm
		{
			get { return m_frmCardDef; }
		}

		/// <summary>
		/// Keyed by txtAccountKind rather than the combo; that box is set from the combo on every
		/// selection change.
		/// </summary>
		private int MeterKindId()
		{
			return int.Parse(m_clsDbOperate.QueryValue("select AK_MeterId from AccountKind where AK_Name = @p0", "-1", m_frmCardDef.txtAccountKind.Text.Trim()));
		}

		/// <summary>
		/// The card system of the account kind's meter.
		/// </summary>
		private Card_Base GetCard()
		{
			// Two lookups: the account kind gives the meter kind, and the meter kind gives
			// MK_SysId, which CardFactory uses to pick the card system.
			return CardFactory.Create(int.Parse(m_clsDbOperate.QueryValue("select MK_SysId from MeterKind where MK_Id = @p0", "-1", MeterKindId())));
		}

		private void m_frmCardDef_Load(object sender, EventArgs e)
		{
			try
			{
				m_frmCardDef.BackgroundImage = Image.FromFile(FileOperate.GetApplicationDir() + "Main.bmp");
				m_frmCardDef.Text = m_clsIniFile.ReadFile("frmCardDef", "frmCardDef", "Load error!").Trim();
				// Each caption is read under its control's own name in the frmCardDef section, so
				// renaming a control needs a matching key.
				foreach (Control ctlControl in new Control[] { m_frmCardDef.lblAccountKind, m_frmCardDef.lblCardKind, m_frmCardDef.lblPriceKind,
					m_frmCardDef.lblMeterNum, m_frmCardDef.lblDeviceNo, m_frmCardDef.lblCheckCount, m_frmCardDef.grpDateTime, m_frmCardDef.grpUpdate,
					m_frmCardDef.grpTryOut, m_frmCardDef.groupBoxValve, m_frmCardDef.btnWrite, m_frmCardDef.btnRead, m_frmCardDef.btnReturn })
				{
					ctlControl.Text = m_clsIniFile.ReadFile("frmCardDef", ctlControl.Name).Trim();
				}
				m_frmCardDef.clmItem.Text = m_clsIniFile.ReadFile("frmCardDef", "clmItem").Trim();
				m_frmCardDef.clmValue.Text = m_clsIniFile.ReadFile("frmCardDef", "clmValue").Trim();
				using (DbDataReader dr = m_clsDbOperate.Query("select AK_Name from AccountKind order by AK_Id"))
				{
					while (dr.Read())
					{
						m_frmCardDef.cboAccountKind.Items.Add(dr["AK_Name"].ToString().Trim());
					}
				}
				// Selecting the first account kind raises SelectedIndexChanged, which lays out the
				// form for its meter.
				if (m_frmCardDef.cboAccountKind.Items.Count > 0)
				{
					m_frmCardDef.cboAccountKind.SelectedIndex = 0;
				}
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void cboAccountKind_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// The name is copied before the meter is built, because MeterKindId reads
				// txtAccountKind.
				m_frmCardDef.txtAccountKind.Text = m_frmCardDef.cboAccountKind.Text.Trim();
				// Earlier card readings are cleared so they never sit under another account kind's
				// layout.
				m_frmCardDef.lstvCardInfo.Items.Clear();
				MeterFactoty.Create(MeterKindId()).SetViewForm(m_frmCardDef);
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// An account kind and a card kind are required, then the meter's check.
		/// </summary>
		private bool CheckText(Meter_Base clsMeter)
		{
			// An empty account kind is reported before the card kind, and the meter check runs
			// only when both are present.
			if (m_frmCardDef.txtAccountKind.Text.Trim().Length == 0)
			{
				MessageBox.Show(m_clsIniFile.ReadFile("frmCardDef", "Message1"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return false;
			}
			if (m_frmCardDef.cboCardKind.SelectedIndex < 0)
			{
				MessageBox.Show(m_clsIniFile.ReadFile("frmCardDef", "Message2"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return false;
			}
			return clsMeter.CheckText(m_frmCardDef);
		}

		private void btnWrite_Click(object sender, EventArgs e)
		{
			try
			{
				// One meter instance serves both the check and the building of the entity.
				Meter_Base clsMeter = MeterFactoty.Create(MeterKindId());
				if (!CheckText(clsMeter))
				{
					return;
				}
				CardEntity clsCardEntity = clsMeter.GetCardEntity(m_frmCardDef);
				// GetCardEntity builds the entity; the meter then completes it by ref from the
				// form before it is written.
				clsMeter.UpdateCardEntity(m_frmCardDef, ref clsCardEntity);
				// A false return means the card was not written: Message4 is shown and the success
				// message is skipped.
				if (!GetCard().WriteCardData(clsCardEntity))
				{
					MessageBox.Show(m_clsIniFile.ReadFile("frmCardDef", "Message4"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					return;
				}
				MessageBox.Show(m_clsIniFile.ReadFile("frmCardDef", "Message5"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void btnRead_Click(object sender, EventArgs e)
		{
			try
			{
				// The entity starts empty and ReadCardData fills it by ref. A false return shows
				// Message3 and leaves the list as it was.
				CardEntity clsCardEntity = new CardEntity();
				if (!GetCard().ReadCardData(ref clsCardEntity))
				{
					MessageBox.Show(m_clsIniFile.ReadFile("frmCardDef", "Message3"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					return;
				}
				// The card is shown through the meter of the chosen account kind, whatever card is
				// in the reader.
				MeterFactoty.Create(MeterKindId()).FillView(m_frmCardDef, clsCardEntity);
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void btnReturn_Click(object sender, EventArgs e)
		{
			m_frmCardDef.Close();
		}
	}
}
