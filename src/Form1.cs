/*
 * Runs the sync in a background thread and shows its progress here. LyricSync.DoSync gets Progress
 * as its callback, which updates the progress bar, one list row and a time-remaining label. The
 * transfer events append log lines to textBox1. Track properties are always read inside
 * LyricSync.Invoke, and controls are only touched through Invoke or BeginInvoke. The m_WaitUI
 * semaphore guards each Progress update so that closing the form can wait until no update is in
 * flight.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using iTunesLib;
using System.Threading;
using System.Runtime.InteropServices;

namespace LyricSync
{
	public partial class Form1 : Form
	{
		Thread m_thread = null;
		bool m_bQuit = false;
		bool m_bFinished = false;
		bool m_bWaiting = false;

		DateTime m_StartTime = DateTime.Now;
		/// <summary>
		/// One slot. Progress holds it across its UI Invoke calls, and Form1_FormClosing takes it
		/// to be sure no update is half done.
		/// </summary>
		Semaphore m_WaitUI = new Semaphore(1, 1);
		
		public Form1()
		{
			InitializeComponent();
			Icon = LyricSync.GetApplicationIcon();
		}
		void ThreadBody()
		{
			m_StartTime = System.DateTime.Now;
			// Blocks this worker thread until the whole sync returns. m_bFinished is set only
			// after that.
			LyricSync.DoSync(Progress);
			m_bFinished=true;
			BeginInvoke(new MethodInvoker(
				 ()=>
				 {
					progressBar1.Value = progressBar1.Maximum;
					textBox1.Text+="--- 完了しました ---";
					label1.Text="完了しました。";
				 }
			));
		}

		private void Form1_Load(object sender, EventArgs e)
		{
			LyricSync.OnLyricsTransferred += new LyricSync.OnLyricsTransferredEvent(OnLyricSync);
			LyricSync.OnRatingUpdated += new LyricSync.OnRatingUpdatedEvent(OnRatingSync);
			LyricSync.OnArtworkTransferred += new LyricSync.OnArtworkTransferredEvent(OnArtworkSync);
			LyricSync.OnWaitingITunes += new LyricSync.OnWaitingITunesEvent(OnWaiting);
			LyricSync.OnReleaseWaitingITunes += new LyricSync.OnReleaseWaitingITunesEvent(OnRelease);
			// One empty row per entry in LyricSync.m_iPod. Progress writes into
			// listView1.Items[index], so the rows must exist before the thread starts.
			for (int i = 0; i < LyricSync.m_iPod.Count; i++)
			{
				listView1.Items.Add(new ListViewItem(new string[] { "", "", "", "" }));
			}
			m_thread = new Thread(new ThreadStart(this.ThreadBody));
			m_thread.Start();
		}
		private static string NormalizeLyrics(string lyrics)
		{
			// Drops CR, LF, tab and backspace characters, then keeps at most 100 characters, so
			// "a\r\nb" becomes "ab" and one log line stays short.
			return new string(lyrics.ToCharArray().Where(x => !("\r\b\t\n").Contains(x)).Take(100).ToArray()) ;
		}
		string TimeSpanToString(TimeSpan sp)
		{
			StringBuilder builder = new StringBuilder();
			if (sp.Days != 0) builder.AppendFormat("{0}日",sp.Days);
			if (sp.Hours != 0) builder.AppendFormat("{0}時間", sp.Hours);
			if (sp.Minutes != 0) builder.AppendFormat("{0}分",sp.Minutes);
			// Seconds are also written when nothing else was, so a zero span gives "0秒". One hour,
			// zero minutes and five seconds gives "1時間5秒".
			if (sp.Seconds != 0||builder.Length==0) builder.AppendFormat("{0}秒",sp.Seconds);
			return builder.ToString();
		}
		bool Progress(int index, int total, IITFileOrCDTrack track, LyricSync.SyncResult result)
		{
			// Returns false as soon as closing has been confirmed, before the semaphore is taken.
			if (m_bQuit) return false;
			m_WaitUI.WaitOne();
			string[] trackinfo = null;
			// The track's strings are copied out first, so the UI lambda touches only plain
			// strings and not the COM track.
			LyricSync.Invoke(new LyricSync.Method(()=>trackinfo = new string[]{track.Name , track.Artist , track.Album}));
			listView1.Invoke(new MethodInvoker(()=>
				{
					progressBar1.Maximum=total;
					progressBar1.Value=index;
					listView1.Items[index].SubItems[0].Text = trackinfo[0];
					listView1.Items[index].SubItems[1].Text = trackinfo[1];
					listView1.Items[index].SubItems[2].Text = trackinfo[2];
					listView1.Items[index].StateImageIndex = (int)result;
				}
			));	
			var partial = System.DateTime.Now - m_StartTime;
			// Average time per finished track multiplied by the tracks left. For example, 30 s
			// elapsed at index 10 of 100 gives 3 s × 90 = 270 s, shown as "4分30秒".
			partial = new TimeSpan(0, 0, (int)(partial.TotalSeconds / index * (total - index)));
			string msg=string.Format("( {0} / {1} 曲 ) -  残り {2}", index, total, TimeSpanToString(partial));
			Invoke(new MethodInvoker(()=>label1.Text=msg));
			m_WaitUI.Release();
			
			return !m_bQuit;
		}
		void OnWaiting(COMException e)
		{
			// Only one "waiting" line is logged for each wait, until OnRelease clears the flag.
			if (m_bWaiting) return;
			m_bWaiting = true;
			textBox1.Invoke(new MethodInvoker(
				 delegate
				 {
					 textBox1.AppendText(string.Format("iTunesを待っています (0x{0:X8})\r\n", e.ErrorCode));
				 }
			 ));
		}
		void OnRelease()
		{
			m_bWaiting = false;
		}
		void OnLyricSync(IITFileOrCDTrack track, string lyric, bool fromiTunes, bool toiTunes)
		{
			string msg="";
			// The whole message, including track.Name, is built inside LyricSync.Invoke. Only the
			// finished string goes to the UI thread.
			LyricSync.Invoke(new LyricSync.Method(()=>msg=string.Format("[歌詞] [{0}→{1}] {2} : {3}\r\n"
				,fromiTunes ? "iTunes" : "iPod"
				,toiTunes ? "iTunes" : "iPod"
				,track.Name
				, NormalizeLyrics(lyric))));
			this.Invoke(new MethodInvoker(
				delegate
				{
					textBox1.AppendText(msg);
				}
			));
		}

		void OnRatingSync(IITTrack track, int rating, bool fromiTunes, bool toiTunes)
		{
			string msg = "";
			// Each 20 rating points is one star. A rating of 60 gives Substring(5 - 3), which is
			// three stars. A rating of 100 gives five stars, and 0 gives an empty string.
			LyricSync.Invoke(new LyricSync.Method(()=>
				msg=string.Format("[評価] [{0}→{1}] {2} : {3}\r\n"
				, fromiTunes ? "iTunes" : "iPod"
				, toiTunes ? "iTunes" : "iPod"
				, track.Name
				, "★★★★★".Substring(5 - rating / 20))
			));
			textBox1.Invoke(new MethodInvoker(
				delegate
				{
					textBox1.AppendText(msg);
				}
			));
		}
		void OnArtworkSync(IITFileOrCDTrack track)
		{
			string msg=null;
			LyricSync.Invoke(new LyricSync.Method(()=>msg=string.Format("[画像][iTunes→iPod] {0} : アートワークを転送しました\r\n"
				,track.Name)));
			textBox1.Invoke(new MethodInvoker(
				delegate
				{
					textBox1.AppendText(msg);
				}
			));
		}
		private void Form1_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (!m_bFinished)
			{
				var result = MessageBox.Show("処理を中断して終了しても良いですか?","LyricSync",MessageBoxButtons.OKCancel,MessageBoxIcon.Question,MessageBoxDefaultButton.Button2);
				// Anything but OK cancels the close and leaves the sync running.
				e.Cancel = result != DialogResult.OK;
				if (result == DialogResult.OK)
				{
					m_bQuit = true;
					// スレッドの Invoke を処理しながら待つ
					while (!m_WaitUI.WaitOne(100)) Application.DoEvents();
					m_WaitUI.Release();
					while (!m_thread.Join(100)) Application.DoEvents();
				}
			}
		}
	}
}
