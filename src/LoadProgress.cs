/*
 * Shows the sync modes from LyricSync.Settings, copies the user's picks into this form's own
 * Settings, then loads the library and iPod sources on a worker thread while showing progress.
 * Closing early only sets isCancelled; the close is refused until the worker sets m_bFinished and
 * closes the form itself.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace LyricSync
{
	public partial class LoadProgress : Form
	{
		public bool isCancelled = false;
		public LyricSync.SettingsParameter Settings = new LyricSync.SettingsParameter();

		Thread m_thread = null;
		bool m_bFinished = false;

		public LoadProgress()
		{
			InitializeComponent();
			Icon = LyricSync.GetApplicationIcon();
			// The combo box indexes are used as enum values, so these casts and the ones in
			// button1_Click convert between the two in both directions.
			comboBox1.SelectedIndex = (int)LyricSync.Settings.LyricMode;
			comboBox2.SelectedIndex = (int)LyricSync.Settings.RatingMode;
			checkBox1.Checked = LyricSync.Settings.RatingUpdateITunes;
			comboBox3.SelectedIndex = (int)LyricSync.Settings.PlayCountMode;
			comboBox4.SelectedIndex = (int)LyricSync.Settings.ArtworkMode;
		}

		void ThreadBody()
		{
			LyricSync.LoadLibrarySource(Progress);
			// If the user cancelled during the library load, the iPod load is skipped.
			if (!isCancelled)
			{
				LyricSync.LoadIpodSource(Progress);
			}
			m_bFinished = true;
			// Close has to run on the UI thread. m_bFinished is already true by then, so
			// FormClosing lets this close go through.
			BeginInvoke(new MethodInvoker(Close));
		}

		bool Progress(int pos, int max, string text)
		{
			if (!isCancelled)
			{
				BeginInvoke(new MethodInvoker(() =>
				{
					progressBar1.Maximum = max;
					progressBar1.Value = pos;
					label5.Text = text;
				}));
			}
			// The loader gets false once the user has cancelled.
			return !isCancelled;
		}

		private void button1_Click(object sender, EventArgs e)
		{
			Settings.LyricMode = (LyricSync.SettingsParameter.LyricsSyncMode)comboBox1.SelectedIndex;
			Settings.RatingMode = (LyricSync.SettingsParameter.RatingSyncMode)comboBox2.SelectedIndex;
			Settings.RatingUpdateITunes = checkBox1.Checked;
			Settings.PlayCountMode = (LyricSync.SettingsParameter.PlayCountSyncMode)comboBox3.SelectedIndex;
			Settings.ArtworkMode = (LyricSync.SettingsParameter.ArtworkSyncMode)comboBox4.SelectedIndex;
			button1.Enabled = groupBox1.Enabled = false;
			m_thread = new Thread(new ThreadStart(ThreadBody));
			m_thread.Start();
		}

		private void button2_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void LoadProgress_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (!m_bFinished)
			{
				isCancelled = true;
				// 読み込み中ならスレッドが止まってから閉じる
				e.Cancel = m_thread != null;
			}
		}
	}
}
