/*
 * Starts the desktop application and runs a fixed chain of startup checks, each of which can end
 * the program before the main window opens. It allows one instance only, shows an information
 * form, and then connects to a local Access file if one sits beside the executable, or else to SQL
 * Server using settings from the system INI file. After that come the database upgrade and update,
 * the date and registration checks, login, and a check that at least one account kind exists. User
 * messages are read from the resource INI file by section and key.
 */
namespace App.CommonCard 
{
	internal static class CommonCard 
  {
    /// <summary>
    /// WinForms needs a single-threaded apartment on the UI thread for its dialogs and clipboard.
    /// </summary>
    [System.STAThread]
		private static void Main() 
    {
      try
      {
        System.Windows.Forms.Application.EnableVisualStyles();
        // This must run before any window is created, so it comes before the first MessageBox or
        // form.
        System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

        Fra.Files.IniFile iniFile = new Fra.Files.IniFile(Fra.Files.FileOperate.GetApplicationDir() + Bus.Public.FileOper.SysFileName);
        Fra.Files.IniFile commInifile = new Fra.Files.IniFile(Fra.Files.FileOperate.GetApplicationDir() + Bus.Public.FileOper.ResFileName);

        // The list includes this process, so a length above one means another process with the
        // same name is already running.
        System.Diagnostics.Process[] MyProcesses=System.Diagnostics.Process.GetProcessesByName(System.Diagnostics.Process.GetCurrentProcess().ProcessName);

        if(MyProcesses.Length>1) 
        {
          System.Windows.Forms.MessageBox.Show(commInifile.ReadFile("frmMain", "Message4"), "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
          return;
        }

        // If the system INI file is missing, default settings are written so the ReadFile calls
        // below have values to read.
        if (!Fra.Files.FileOperate.FileExists(Fra.Files.FileOperate.GetApplicationDir()+Bus.Public.FileOper.SysFileName.Trim()))
        {
          Bus.Public.FileOper.SetDefaultInfo();
        }

        App.Controller.ShowInfoCtr showInfoCtr = new App.Controller.ShowInfoCtr();
        showInfoCtr.ShowInfoForm.Show();
        // Pumps pending messages so the information form paints before the blocking database work
        // starts.
        System.Windows.Forms.Application.DoEvents();

        // A TMWE_DB.mdb file in the application directory selects Access and skips every SQL
        // Server setting in the INI file.
        if (Fra.Files.FileOperate.FileExists(Fra.Files.FileOperate.GetApplicationDir() + "TMWE_DB.mdb"))
        {
          Bus.Public.DBOper.Server = Fra.DBServer.ServerFactory.CreateServer(Fra.DBServer.DbServerType.Access);
          Bus.Public.DBOper.DatabaseName = Fra.Files.FileOperate.GetApplicationDir() + "TMWE_DB.mdb";
          Bus.Public.DBOper.UserPsw = "<DB_PASSWORD>";
          Bus.Public.DBOper.FullBackupName = Fra.Files.FileOperate.GetApplicationDir() + "TMWE_DB_Full.mdb";
          Bus.Public.DBOper.DiffBackupName = Fra.Files.FileOperate.GetApplicationDir() + "TMWE_DB_Diff.mdb";

          Bus.Public.DBOper.Server.ConnectDataBase("", Bus.Public.DBOper.DatabaseName, "", Bus.Public.DBOper.UserPsw, true);
          Bus.Public.DBOper.IsServer = true;

          // Access databases always go through the upgrade, unlike the SQL branch, which first
          // compares version strings.
          if (!Bus.Public.DBOper.UpgradeDatabase(Fra.DBServer.DbServerType.Access))
          {
            System.Windows.Forms.MessageBox.Show(commInifile.ReadFile("frmDatabaseSet", "Message14"), "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            return;
          }
        }
        else
        {
          Bus.Public.DBOper.Server = Fra.DBServer.ServerFactory.CreateServer(Fra.DBServer.DbServerType.Sql);
          Bus.Public.DBOper.ServerName = iniFile.ReadFile("DatabaseInfo", "Server").Trim();
          // When the key is absent the port falls back to "1433".
          Bus.Public.DBOper.ServerPort = iniFile.ReadFile("DatabaseInfo", "Port", "1433").Trim();
          Bus.Public.DBOper.DatabaseName = iniFile.ReadFile("DatabaseInfo", "Database").Trim();
          Bus.Public.DBOper.UserName = iniFile.ReadFile("DatabaseInfo", "User").Trim();
          Bus.Public.DBOper.UserPsw = iniFile.ReadFile("DatabaseInfo", "Password").Trim();

          try
          {
            // A missing or unparsable value, such as an empty string, makes Parse throw, and
            // integrated login then defaults to true.
            Bus.Public.DBOper.Integrated = System.Boolean.Parse(iniFile.ReadFile("DatabaseInfo", "Integrated").Trim());
          }
          catch
          {
            Bus.Public.DBOper.Integrated = true;
          }

          try
          {
            // As with Integrated, a bad value falls back to true.
            Bus.Public.DBOper.IsServer = System.Boolean.Parse(iniFile.ReadFile("DatabaseInfo", "IsServer").Trim());
          }
          catch
          {
            Bus.Public.DBOper.IsServer = true;
          }

          // Backup files are built as path plus database name plus a suffix, so path "D:\Bak\" and
          // name "Card" give "D:\Bak\Card_Full.bak"; the path needs its trailing separator.
          Bus.Public.DBOper.FullBackupName = iniFile.ReadFile("DatabaseInfo", "DatabasePath").Trim()+Bus.Public.DBOper.DatabaseName + "_Full.bak";
          Bus.Public.DBOper.DiffBackupName = iniFile.ReadFile("DatabaseInfo", "DatabasePath").Trim() + Bus.Public.DBOper.DatabaseName + "_Diff.bak";
          try
          {
            Bus.Public.DBOper.Server.ConnectDataBase(Bus.Public.DBOper.ServerName, Bus.Public.DBOper.ServerPort, Bus.Public.DBOper.DatabaseName, Bus.Public.DBOper.UserName, Bus.Public.DBOper.UserPsw, Bus.Public.DBOper.Integrated, Bus.Public.DBOper.IsServer);
          }
          catch (System.Exception)
          { 
            // When IsServer is true, the user may set up the database; when it is false, the
            // program shows a message and exits.
            if (Bus.Public.DBOper.IsServer)
            {
              if (System.Windows.Forms.MessageBox.Show(commInifile.ReadFile("frmDatabaseSet", "Message1"), "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
                return;

              App.Controller.DatabaseCtr databaseCtr = new App.Controller.DatabaseCreateCtr();
              databaseCtr.DatabaseSetForm.ShowDialog();

              // Cancel exits; any other result goes on to the version check below.
              if (databaseCtr.Result==System.Windows.Forms.DialogResult.Cancel) return;
            }
            else
            {
              System.Windows.Forms.MessageBox.Show(commInifile.ReadFile("frmDatabaseSet", "Message15"), "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
              return;
            }
          }

          string destVer = iniFile.ReadFile("SystemInfo", "DestVer", "V1.4").Trim();
          // Because of the short-circuit &&, UpgradeDatabase runs only when VerInfo differs from
          // DestVer (default "V1.4"); a failed upgrade ends startup.
          if ((iniFile.ReadFile("SystemInfo", "VerInfo", "").Trim() != destVer)&&!Bus.Public.DBOper.UpgradeDatabase(Fra.DBServer.DbServerType.Sql))
          {
            System.Windows.Forms.MessageBox.Show(commInifile.ReadFile("frmDatabaseSet", "Message14"), "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            return;
          }
        }

        // The information form stays up through connection and upgrade and is closed only once
        // both branches have succeeded.
        showInfoCtr.ShowInfoForm.Close();


        // The update runs for both database types after the connection is in place.
        if (!Bus.Public.DBOper.UpdateDatabase())
        {
          System.Windows.Forms.MessageBox.Show(commInifile.ReadFile("frmDatabaseSet", "Message5"), "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
          return;
        }


        if (!Bus.Public.RegistOper.CheckDateTime())
        {
          System.Windows.Forms.MessageBox.Show(commInifile.ReadFile("frmRegister", "Message7"), "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
          return;
        }



        if (!Bus.Public.RegistOper.CheckRegisterStatus())
        {
          System.Windows.Forms.MessageBox.Show(commInifile.ReadFile("frmRegister", "Message5"), "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
          App.Controller.RegisterWizardCtr registerWizardCtr = new App.Controller.RegisterWizardCtr();
          registerWizardCtr.RegisterForm.ShowDialog();

          if (registerWizardCtr.Result == System.Windows.Forms.DialogResult.Cancel)
            return;
        }

        // Unlike the checks above, a true result here is what opens the registration wizard.
        if (Bus.Public.RegistOper.CheckRegisterDate())
        {
          System.Windows.Forms.MessageBox.Show(commInifile.ReadFile("frmRegister", "Message6"), "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
          App.Controller.RegisterWizardCtr registerWizardCtr = new App.Controller.RegisterWizardCtr();
          registerWizardCtr.RegisterForm.ShowDialog();

          if (registerWizardCtr.Result == System.Windows.Forms.DialogResult.Cancel)
            return;
        }
        // Cancel at login ends the program; the later account-rank check reads CurOperator.
        App.Controller.LoginCtr loginCtr = new App.Controller.LoginCtr();
        loginCtr.LoginForm.ShowDialog();

        if (loginCtr.Result == System.Windows.Forms.DialogResult.Cancel)
          return;

        Fra.DBServer.DbOperate dbOper = Fra.DBServer.ServerFactory.CreateDbOperate(Bus.Public.DBOper.Server);

        bool hasAccountKind;
        // The HasRows result is copied into a bool so the reader is disposed before any dialog
        // opens.
        using(System.Data.Common.DbDataReader rdAccountKind = dbOper.GetRecord("AccountKind", "order by AK_Id"))
        {
          hasAccountKind = rdAccountKind.HasRows;
        }
        if (!hasAccountKind)
        {
          System.Windows.Forms.MessageBox.Show(commInifile.ReadFile("frmDatabaseSet", "Message6"), "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
          // Only an operator with AccountRank 1 may go on to define account kinds; anyone else
          // gets a message and the program exits.
          if (Bus.Entity.OperatorEntityCtr.CurOperator.AccountRank != 1)
          {
            System.Windows.Forms.MessageBox.Show(commInifile.ReadFile("frmMain", "Message2"), "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            return;
          }

          App.Controller.AccountDefCtr accountDefAdd = new App.Controller.AccountDefCreateCtr();
          accountDefAdd.AccountKindDef.ShowDialog();
        }
        // The query is run again after the dialog; if account kinds are still missing, the program
        // exits without opening the main form.
        using(System.Data.Common.DbDataReader rdAccountKind = dbOper.GetRecord("AccountKind", "order by AK_Id"))
        {
          if (!rdAccountKind.HasRows)
            return;
        }

        App.Controller.MainCtr mainCtr = new App.Controller.MainCtr();
        // Run blocks until the main form closes, and only then is the database disconnected.
        System.Windows.Forms.Application.Run(mainCtr.MainForm);

        Bus.Public.DBOper.Server.DisconnectDataBase();
      }
      catch (System.Exception ex)
      {
        // Any exception from the steps above ends up here; its message is shown with a Stop icon
        // and Main returns.
        System.Windows.Forms.MessageBox.Show(ex.Message, "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
      }
		}
	}
}
