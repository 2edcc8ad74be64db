/*
 * Tests DoSync under each lyrics, rating, play count and artwork mode, and checks Form1's rows,
 * log and close prompt. Load sets Settings, targets the first iPod and loads both sides with
 * callbacks that always continue; Sync then runs DoSync. Results are read back from the copied
 * library, the iPod files and the Artwork folder, so each test sees what was actually written.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using iTunesUtils;
using Xunit;
using Mode = LyricSync.LyricSync.SettingsParameter;

namespace LyricSync.Tests
{
	/// <summary>DoSync の各モードと Form1。結果はスタンドインのファイルから読む。</summary>
	public class SyncTests : SampleTest
	{
		// iPod classic 上の曲
		const string Twin = "B000000000000001", IPodHigher = "B000000000000003", ITunesHigher = "B000000000000004";

		static void Load(Mode settings)
		{
			LyricSync.Settings = settings;
			LyricSync.TargetSource = LyricSync.GetITunes().GetIPods().First();
			// Callbacks that return true let loading run to the end.
			LyricSync.LoadLibrarySource((pos, max, text) => true);
			LyricSync.LoadIpodSource((pos, max, text) => true);
		}

		static void Sync(Mode settings)
		{
			Load(settings);
			// DoSync needs both sources loaded first, which Load does.
			LyricSync.DoSync((index, total, track, result) => true);
		}

		[Theory]
		[InlineData(Mode.LyricsSyncMode.DoNothing, "", "iPodの歌詞")]
		[InlineData(Mode.LyricsSyncMode.PutIfEmpty, "二人の歌", "iPodの歌詞")]
		[InlineData(Mode.LyricsSyncMode.PutAll, "二人の歌", "iTunesの歌詞")]
		public void LyricsGoFromITunesToIPod(Mode.LyricsSyncMode mode, string twin, string iPodHigher)
		{
			// DoNothing leaves both tracks as they were; PutIfEmpty fills only the empty twin;
			// PutAll also overwrites IPodHigher's iPod lyrics.
			Sync(new Mode { LyricMode = mode });
			Assert.Equal(twin, Track(Classic, Twin).getValue("Lyrics", ""));
			Assert.Equal(iPodHigher, Track(Classic, IPodHigher).getValue("Lyrics", ""));
		}

		[Theory]
		// iPod: 二つある曲, iPodの評価が高い曲, iTunesの評価が高い曲; iTunes: 未評価の二つ目, iPodの評価が高い曲
		[InlineData(Mode.RatingSyncMode.DoNothing, true, 0, 80, 20, 0, 40)]
		[InlineData(Mode.RatingSyncMode.PutIfGreater, false, 60, 80, 100, 0, 40)]
		[InlineData(Mode.RatingSyncMode.PutIfGreater, true, 60, 80, 100, 0, 80)]
		[InlineData(Mode.RatingSyncMode.PutIfNotRated, true, 60, 80, 20, 60, 40)]
		[InlineData(Mode.RatingSyncMode.PutAll, true, 60, 40, 100, 0, 40)]
		public void RatingsFollowTheirMode(Mode.RatingSyncMode mode, bool updateITunes, int twin, int iPodHigher, int iTunesHigher, int iTunesTwin, int iTunesIPodHigher)
		{
			// Example: PutIfGreater raises the twin from 0 to 60 and iTunesHigher from 20 to 100
			// on the iPod. Only when RatingUpdateITunes is set does it also lift the iTunes copy
			// of IPodHigher from 40 to 80. PutAll copies iTunes values even downward, taking
			// IPodHigher from 80 to 40.
			Sync(new Mode { RatingMode = mode, RatingUpdateITunes = updateITunes });
			Assert.Equal(new[] { twin, iPodHigher, iTunesHigher }, new[] { Twin, IPodHigher, ITunesHigher }.Select(pid => Track(Classic, pid).Rating));
			Assert.Equal(iTunesTwin, Track(Library, "A000000000000002").Rating);
			Assert.Equal(iTunesIPodHigher, Track(Library, "A000000000000003").Rating);
		}

		[Fact]
		public void IPodPlaysGoToTheITunesCopyWithMostPlays()
		{
			Sync(new Mode { PlayCountMode = Mode.PlayCountSyncMode.UptakeAndClean });
			// The iPod twin's plays go to A000000000000001, the copy with more plays, leaving the
			// other copy at 2 and the iPod count at 0.
			Assert.Equal(8, Track(Library, "A000000000000001").PlayCount);
			Assert.Equal(2, Track(Library, "A000000000000002").PlayCount);
			Assert.Equal(0, Track(Classic, Twin).PlayCount);
		}

		int ArtworkWidth(string pid)
		{
			// Artwork is stored as one image file per persistent ID, and a missing file counts as
			// width 0.
			string file = Path.Combine(Folder, "Artwork", pid);
			if (!File.Exists(file)) return 0;
			using (var bitmap = new Bitmap(file)) return bitmap.Width;
		}

		[Theory]
		// iPod のアートワークの幅: 二つある曲 (なし), iPodの評価が高い曲 (16), iTunesの評価が高い曲 (48)
		[InlineData(Mode.ArtworkSyncMode.PutIfEmpty, 48, 16, 48)]
		[InlineData(Mode.ArtworkSyncMode.PutAll, 48, 48, 16)]
		[InlineData(Mode.ArtworkSyncMode.PutIfLarger, 48, 48, 48)]
		public void LargestArtworkGoesFromITunesToIPod(Mode.ArtworkSyncMode mode, int twin, int iPodHigher, int iTunesHigher)
		{
			// PutIfEmpty fills only the twin. PutAll replaces even the 48 px image with a 16 px
			// one. PutIfLarger replaces only the smaller 16 px image.
			Sync(new Mode { ArtworkMode = mode });
			Assert.Equal(new[] { twin, iPodHigher, iTunesHigher }, new[] { Twin, IPodHigher, ITunesHigher }.Select(ArtworkWidth));
		}

		[Fact]
		public void Form1ShowsARowPerSongAndTheLogUntilDone()
		{
			Load(new Mode { LyricMode = Mode.LyricsSyncMode.PutIfEmpty, RatingMode = Mode.RatingSyncMode.PutIfGreater, ArtworkMode = Mode.ArtworkSyncMode.PutIfEmpty });
			var form = new Form1();
			var label = Find<Label>(form, "label1");
			var rows = Find<ListView>(form, "listView1");
			var log = Find<TextBox>(form, "textBox1");
			// RunUntil closes the form once label1 shows the done text, so the assertions see the
			// finished state.
			RunUntil(form, () => label.Text == "完了しました。");

			Assert.Equal(new[] { "二つある曲", "iPodの評価が高い曲", "iTunesの評価が高い曲", "iPodだけの曲" },
				rows.Items.Cast<ListViewItem>().Select(i => i.Text));
			Assert.Equal("[歌詞] [iTunes→iPod] 二つある曲 : 二人の歌\r\n"
				+ "[評価] [iTunes→iPod] 二つある曲 : ★★★\r\n"
				+ "[画像][iTunes→iPod] 二つある曲 : アートワークを転送しました\r\n"
				+ "[評価] [iTunes→iPod] iTunesの評価が高い曲 : ★★★★★\r\n"
				+ "--- 完了しました ---", log.Text);
		}

		[Fact]
		public void ClosingMidRunAsksAndCancelKeepsTheRunGoing()
		{
			Load(new Mode { LyricMode = Mode.LyricsSyncMode.PutIfEmpty });
			var form = new Form1();
			var answered = new ManualResetEvent(false);
			// Cancel is the answer, so the close is refused and the run goes on to the end.
			AnswerMessageBoxes(DialogResult.Cancel);
			// ただ一つの歌詞の転送で、同期の途中に閉じようとする
			LyricSync.OnLyricsTransferred += (track, lyrics, fromITunes, toITunes) =>
			{
				// The handler runs on the sync thread and blocks until the UI thread has handled
				// the close attempt, so the prompt appears while the run is still in progress.
				form.BeginInvoke(new MethodInvoker(() =>
				{
					form.Close();
					answered.Set();
				}));
				answered.WaitOne();
			};
			var label = Find<Label>(form, "label1");
			var log = Find<TextBox>(form, "textBox1");
			RunUntil(form, () => label.Text == "完了しました。");

			Assert.Equal(new[] { "処理を中断して終了しても良いですか?" }, Messages);
			Assert.EndsWith("--- 完了しました ---", log.Text);
		}

		[Fact]
		public void ClosingMidRunWithOKStopsTheRunWithoutHanging()
		{
			Load(new Mode { LyricMode = Mode.LyricsSyncMode.PutIfEmpty, RatingMode = Mode.RatingSyncMode.PutAll });
			// m_bQuit is read through reflection to tell when the OK answer has been given.
			var quit = typeof(Form1).GetField("m_bQuit", BindingFlags.NonPublic | BindingFlags.Instance);
			Form1 form = null;
			// 最初の曲の歌詞の転送で閉じ、OK の後で Form1 のログの Invoke に進む
			LyricSync.OnLyricsTransferred += (track, lyrics, fromITunes, toITunes) =>
			{
				// Blocks the sync thread until the form sets m_bQuit, so the run continues only
				// after the OK answer.
				form.BeginInvoke(new MethodInvoker(form.Close));
				SpinWait.SpinUntil(() => (bool)quit.GetValue(form));
			};
			// Form1 runs on its own STA thread, so the test thread can join it with a timeout and
			// detect a hang.
			var ui = new Thread(() =>
			{
				form = new Form1();
				AnswerMessageBoxes(DialogResult.OK);
				Application.Run(form);
			});
			ui.SetApartmentState(ApartmentState.STA);
			// A background thread, so a hung UI thread does not keep the process alive.
			ui.IsBackground = true;
			ui.Start();

			// Join returns false after 10 s if the run deadlocks.
			Assert.True(ui.Join(10000));
			Assert.Equal(new[] { "処理を中断して終了しても良いですか?" }, Messages);
			// 二曲目からは同期しない
			Assert.Equal(80, Track(Classic, IPodHigher).Rating);
		}
	}
}
