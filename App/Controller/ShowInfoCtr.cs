using Fra.Files;
using Bus.Public;
using App.View;

namespace App.Controller
{
	/// <summary>
	/// The splash window shown while the program connects to its database.
	/// </summary>
	public sealed class ShowInfoCtr
	{
		private frmShowInfo m_frmShowInfo;

		public ShowInfoCtr()
		{
			m_frmShowInfo = new frmShowInfo();
			FormCtr.LoadSpecialEfficacy(m_frmShowInfo);
			IniFile clsIniFile = new IniFile(FileOperate.GetApplicationDir() + FileOper.ResFileName);
			m_frmShowInfo.lblInfo.Text = clsIniFile.ReadFile("frmShowInfo", "lblInfo").Trim();
		}

		/// <summary>
		/// 获取提示窗体
		/// </summary>
		public frmShowInfo ShowInfoForm
		{
			get { return m_frmShowInfo; }
		}
	}
}
