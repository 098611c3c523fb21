using System.Windows.Forms;

namespace App.Controller
{
	/// <summary>
	/// 窗体公共控制
	/// </summary>
	public sealed class FormCtr
	{
		/// <summary>
		/// Gives a window of the program its common look: opened in the middle of the screen,
		/// not maximizable, its background picture stretched over the whole window and released
		/// when the window closes.
		/// </summary>
		public static void LoadSpecialEfficacy(Form frmForm)
		{
			frmForm.StartPosition = FormStartPosition.CenterScreen;
			frmForm.MaximizeBox = false;
			frmForm.BackgroundImageLayout = ImageLayout.Stretch;
			frmForm.FormClosed += new FormClosedEventHandler(Form_FormClosed);
		}

		/// <summary>
		/// The background picture that the screen loaded is released when its window closes.
		/// </summary>
		private static void Form_FormClosed(object sender, FormClosedEventArgs e)
		{
			Form frmForm = (Form)sender;
			if (frmForm.BackgroundImage != null)
			{
				frmForm.BackgroundImage.Dispose();
			}
		}
	}
}
