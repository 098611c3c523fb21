using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Bus.Entity;
using Bus.Public;
using Fra.DBServer;
using Microsoft.Win32;
using Xunit;

namespace CommonCard.Tests
{
	/// <summary>
	/// Answers the message boxes and drives the dialogs that the code under test opens modally:
	/// a WinForms timer on the test thread finds them among the open forms.
	/// </summary>
	public sealed class Ui : IDisposable
	{
		public readonly List<string> Messages = new List<string>();
		private readonly Queue<DialogResult> m_Answers = new Queue<DialogResult>();
		private readonly List<KeyValuePair<string, Action<Form>>> m_Handlers = new List<KeyValuePair<string, Action<Form>>>();
		private readonly HashSet<Form> m_Seen = new HashSet<Form>();
		private readonly Timer m_Timer = new Timer();
		private Exception m_Failure;

		public Ui()
		{
			m_Timer.Interval = 30;
			m_Timer.Tick += Tick;
			m_Timer.Start();
		}

		/// <summary>Answers for the next message boxes, in order; Yes after them.</summary>
		public Ui Answer(params DialogResult[] answers)
		{
			foreach (DialogResult answer in answers) m_Answers.Enqueue(answer);
			return this;
		}

		/// <summary>Runs the action once on the next form of that type that opens.</summary>
		public Ui On<T>(Action<T> action) where T : Form
		{
			return On(typeof(T).Name, f => action((T)f));
		}

		/// <summary>Runs the action once on the next form whose type has that name.</summary>
		public Ui On(string sTypeName, Action<Form> action)
		{
			m_Handlers.Add(new KeyValuePair<string, Action<Form>>(sTypeName, action));
			return this;
		}

		/// <summary>Types the text key by key: the box's KeyPress handlers may drop keys.</summary>
		public static void Type(TextBox txtBox, string sText)
		{
			txtBox.Text = "";
			MethodInfo miKeyPress = typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic);
			foreach (char c in sText)
			{
				KeyPressEventArgs e = new KeyPressEventArgs(c);
				miKeyPress.Invoke(txtBox, new object[] { e });
				if (!e.Handled && e.KeyChar != '\0') txtBox.Text += e.KeyChar;
			}
		}

		/// <summary>Raises KeyUp on the box, as a key released in it does.</summary>
		public static void KeyUp(Control ctlControl)
		{
			typeof(Control).GetMethod("OnKeyUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ctlControl, new object[] { new KeyEventArgs(Keys.None) });
		}

		public bool Saw(string sText)
		{
			return Messages.Any(m => m.Contains(sText));
		}

		private void Tick(object sender, EventArgs e)
		{
			// A dialog that has closed may be shown again (a file dialog is), and is then new.
			m_Seen.RemoveWhere(f => !f.Visible);
			foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
			{
				if (!form.Visible || m_Seen.Contains(form)) continue;
				if (form.GetType().Name == "MessageBoxForm")
				{
					m_Seen.Add(form);
					Messages.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form));
					form.DialogResult = m_Answers.Count > 0 ? m_Answers.Dequeue() : DialogResult.Yes;
					return;
				}
				int i = m_Handlers.FindIndex(h => h.Key == form.GetType().Name);
				if (i >= 0)
				{
					m_Seen.Add(form);
					Action<Form> action = m_Handlers[i].Value;
					m_Handlers.RemoveAt(i);
					// Run after the tick: a timer does not tick again while its handler runs, and
					// the action may open message boxes that need answering.
					form.BeginInvoke((MethodInvoker)(() =>
					{
						try
						{
							action(form);
						}
						catch (Exception exc)
						{
							// Reported when the test ends; the dialog is closed so the test goes on.
							m_Failure = m_Failure ?? exc;
							form.Close();
						}
					}));
					return;
				}
			}
		}

		public void Dispose()
		{
			m_Timer.Stop();
			m_Timer.Dispose();
			if (m_Failure != null) throw new Exception("A dialog's script failed: " + m_Failure.Message, m_Failure);
		}
	}

	/// <summary>
	/// A database of its own for one test (MariaDB, or a SQLite file), with its own system ini,
	/// registry key and card folder, the administrator logged in; all removed afterwards.
	/// </summary>
	public sealed class TestDb : IDisposable
	{
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "cc-" + Guid.NewGuid().ToString("N").Substring(0, 10));
		public readonly DbServerType Type;
		public readonly string Name;

		public TestDb(DbServerType eType = DbServerType.Sql)
		{
			Type = eType;
			Directory.CreateDirectory(Dir);
			Name = "cc_test_" + Path.GetFileName(Dir).Substring(3);
			FileOper.SysFileName = Name + ".ini";
			FileOper.RegKeyName = @"SOFTWARE\CommonCardTest\" + Name;
			Environment.SetEnvironmentVariable("COMMONCARD_CARD_DIR", Path.Combine(Dir, "cards"));
			Environment.SetEnvironmentVariable("COMMONCARD_PRINTER_DIR", Path.Combine(Dir, "printer"));
			Directory.CreateDirectory(Path.Combine(Dir, "cards"));
			if (eType == DbServerType.Sql)
			{
				Assert.True(DBOper.CreateDatabase("localhost", "3306", Name, "root", "", true, true, Dir + "/"));
			}
			else
			{
				DBOper.Server = ServerFactory.CreateServer(DbServerType.Access);
				DBOper.DatabaseName = Path.Combine(Dir, "TMWE_DB.mdb");
				DBOper.FullBackupName = Path.Combine(Dir, "TMWE_DB_Full.mdb");
				DBOper.DiffBackupName = Path.Combine(Dir, "TMWE_DB_Diff.mdb");
				File.WriteAllBytes(DBOper.DatabaseName, new byte[0]);
				DBOper.Server.ConnectDataBase("", DBOper.DatabaseName, "", "", true);
				Assert.True(DBOper.UpgradeDatabase(DbServerType.Access));
			}
			DBOper.IsServer = false;
			OperatorEntityCtr.CurOperator = OperatorEntityCtr.NameToEntity("admin");
		}

		public DbOperate Db
		{
			get { return ServerFactory.CreateDbOperate(DBOper.Server); }
		}

		/// <summary>The first column of the first row, or null.</summary>
		public string Value(string sSql, params object[] values)
		{
			return Db.QueryValue(sSql, null, values);
		}

		/// <summary>The first column of every row, joined by commas.</summary>
		public string Values(string sSql, params object[] values)
		{
			List<string> lstValues = new List<string>();
			using (System.Data.Common.DbDataReader dr = Db.Query(sSql, values))
			{
				while (dr.Read()) lstValues.Add(dr[0].ToString());
			}
			return string.Join(",", lstValues);
		}

		public string CardFile(int iPort = 0)
		{
			return Dev.Reader.CardReader.CardFile(iPort);
		}

		/// <summary>The card in the reader, read through the card system of the meters.</summary>
		public Bus.Entity.CardEntity ReadCard()
		{
			Bus.Entity.CardEntity clsCard = new Bus.Entity.CardEntity();
			Assert.True(Bus.Card.CardFactory.Create(1).ReadCardData(ref clsCard));
			return clsCard;
		}

		public void Dispose()
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) form.Dispose();
			if (Type == DbServerType.Sql) Db.Execute("drop database if exists " + Name);
			DBOper.Server.DisconnectDataBase();
			Registry.LocalMachine.DeleteSubKeyTree(FileOper.RegKeyName, false);
			File.Delete(Fra.Files.FileOperate.GetApplicationDir() + FileOper.SysFileName);
			Directory.Delete(Dir, true);
		}
	}
}
