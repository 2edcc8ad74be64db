/*
 * Shows a marquee dialog while a worker thread asks LyricSync.GetITunes for iTunes, then hands
 * back to the UI thread to report any failure and close the form. Callers read Succeeded after the
 * message loop ends.
 */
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
					// 起動できなければ例外になる
					LyricSync.GetITunes();
					// Set on the worker thread, so it can turn true even after the window has
					// already closed.
					Succeeded = true;
				}
				catch (Exception ex)
				{
					reason = ex.Message;
				}
				try
				{
					BeginInvoke(new MethodInvoker(() =>
					{
						if (!Succeeded)
						{
							MessageBox.Show(this, string.Format("iTunesを起動できませんでした。\r\n\r\n{0}", reason), LyricSync.GetApplicationName(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
						}
						Close();
					}));
				}
				catch (InvalidOperationException)
				{
					// 起動を待たずに閉じられた
				}
			}).Start();
		}
	}
}
