using System;
using System.Threading;
using System.Windows.Forms;

namespace LyricSync
{
	public partial class ProgressForLaunchingITunes : Form
	{
		public bool Succeeded = false;

		public ProgressForLaunchingITunes()
		{
			InitializeComponent();
			Icon = LyricSync.GetApplicationIcon();
		}

		private void ProgressForLaunchingITunes_Shown(object sender, EventArgs e)
		{
			new Thread(() =>
			{
				string reason = null;
				try
				{
					// LyricSync.Invoke はCOMエラーを待ち続けるので、直接呼ぶ
					LyricSync.GetITunes();
					Succeeded = true;
				}
				catch (Exception ex)
				{
					reason = ex.Message;
				}
				BeginInvoke(new MethodInvoker(() =>
				{
					if (!Succeeded)
					{
						MessageBox.Show(this, string.Format("iTunesを起動できませんでした。\r\n\r\n{0}", reason), LyricSync.GetApplicationName(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
					Close();
				}));
			}).Start();
		}
	}
}
