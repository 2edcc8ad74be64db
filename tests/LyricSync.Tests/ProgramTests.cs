/*
 * Tests startup: the iTunes launch window, the choice of target iPod, and the options dialog that
 * fills Settings and loads the tracks. The iPod choice is driven by calling the private static
 * Program.GetSelectedIPodIfHasMore through reflection. Dialogs are operated by OnOpen callbacks
 * that run on the test thread's message loop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using iTunesLib;
using iTunesUtils;
using Xunit;
using Mode = LyricSync.LyricSync.SettingsParameter;

namespace LyricSync.Tests
{
	/// <summary>起動、転送先のiPod、設定と読み込み。</summary>
	public class ProgramTests : SampleTest
	{
		/// <summary>
		/// Because the method is called through reflection, any exception it throws reaches the
		/// caller wrapped in TargetInvocationException, as the cancel tests expect.
		/// </summary>
		static void SelectIPod(int numberOfIPodsAttached)
		{
			typeof(LyricSync).Assembly.GetType("LyricSync.Program")
				.GetMethod("GetSelectedIPodIfHasMore", BindingFlags.NonPublic | BindingFlags.Static)
				.Invoke(null, new object[] { numberOfIPodsAttached });
		}

		[Fact]
		public void LaunchWindowReachesITunes()
		{
			var w = new ProgressForLaunchingITunes();
			Application.Run(w);
			Assert.True(w.Succeeded);
		}

		[Fact]
		public void ClosingTheLaunchWindowBeforeITunesStartsEndsQuietly()
		{
			// iTunes はライブラリが読めるまで起動を終えない
			string library = Path.Combine(Folder, Library);
			File.Move(library, library + ".saved");
			// Opening a FIFO for reading blocks until a writer appears, so launching stays stuck
			// until the later cp writes the saved library into it.
			Process.Start("mkfifo", "\"" + library + "\"").WaitForExit();
			var crashes = new List<object>();
			UnhandledExceptionEventHandler crashed = (s, e) => crashes.Add(e.ExceptionObject);
			AppDomain.CurrentDomain.UnhandledException += crashed;
			var w = new ProgressForLaunchingITunes();
			// Closes the window as soon as it is shown, before the worker can have succeeded.
			w.Shown += (s, e) => w.BeginInvoke(new MethodInvoker(w.Close));
			Application.Run(w);
			Assert.False(w.Succeeded);
			Process.Start("cp", "\"" + library + ".saved\" \"" + library + "\"");
			// The worker keeps running after the form closes and sets Succeeded once the library
			// arrives. Its later BeginInvoke to the closed form must be swallowed rather than
			// raised as an unhandled exception.
			Assert.True(SpinWait.SpinUntil(() => w.Succeeded, 5000));
			// 閉じたフォームへの通知で落ちないこと
			Thread.Sleep(300);
			AppDomain.CurrentDomain.UnhandledException -= crashed;
			Assert.Empty(crashes);
		}

		[Fact]
		public void ProgramEndsWhenITunesCannotBeReached()
		{
			File.Delete(Path.Combine(Folder, Library));
			// The failure box is answered OK and its text is recorded in Messages; Assert.Single
			// checks that exactly one box appeared.
			AnswerMessageBoxes(DialogResult.OK);
			RunProgram();
			Assert.StartsWith("iTunesを起動できませんでした。", Assert.Single(Messages));
		}

		[Fact]
		public void ProgramEndsWhenNoIPodIsAttached()
		{
			Directory.Delete(Path.Combine(Folder, "iPods"), true);
			AnswerMessageBoxes(DialogResult.OK);
			RunProgram();
			Assert.StartsWith("転送先となるiPodが接続されていません。", Assert.Single(Messages));
		}

		[Fact]
		public void OneIPodIsTakenAsItIs()
		{
			File.Delete(Path.Combine(Folder, "iPods", "iPod nano.xml"));
			// With one iPod left, no dialog handler is registered, so the method must take that
			// iPod directly or the test would hang.
			SelectIPod(LyricSync.GetIPodCount());
			Assert.Equal("iPod classic", LyricSync.TargetSource.Name);
		}

		[Fact]
		public void SeveralIPodsAreListedAndTheChosenOneIsTaken()
		{
			var names = new List<string>();
			// Records the listed names in order, then picks the second entry and presses OK.
			OnOpen<iPodSelecter>(w =>
			{
				var list = Find<ListBox>(w, "listBox1");
				names.AddRange(list.Items.Cast<IITSource>().Select(s => s.Name));
				list.SelectedIndex = 1;
				Find<Button>(w, "button1").PerformClick();
			});
			SelectIPod(LyricSync.GetIPodCount());
			Assert.Equal(new[] { "iPod classic", "iPod nano" }, names);
			Assert.Equal("iPod nano", LyricSync.TargetSource.Name);
		}

		[Fact]
		public void CancellingTheIPodListCancels()
		{
			OnOpen<iPodSelecter>(w => Find<Button>(w, "button2").PerformClick());
			// Cancel makes the method throw, and reflection wraps the exception, so its message is
			// read from InnerException.
			var e = Assert.Throws<TargetInvocationException>(() => SelectIPod(2));
			Assert.Equal("キャンセルしました", e.InnerException.Message);
		}

		[Fact]
		public void AnEmptyIPodListCanOnlyBeCancelled()
		{
			Directory.Delete(Path.Combine(Folder, "iPods"), true);
			// Passing 2 forces the list dialog even though no iPods remain; OK with nothing
			// selected ends the same way as Cancel.
			OnOpen<iPodSelecter>(w => Find<Button>(w, "button1").PerformClick());
			var e = Assert.Throws<TargetInvocationException>(() => SelectIPod(2));
			Assert.Equal("キャンセルしました", e.InnerException.Message);
		}

		[Fact]
		public void ChosenOptionsLandInSettingsAndTheSongsLoad()
		{
			LyricSync.TargetSource = LyricSync.GetITunes().GetIPods().First();
			var w = new LoadProgress();
			// Indexes 2, 3, 1 and 3 in the four combo boxes map to PutAll, PutAll, UptakeAndClean
			// and PutIfLarger, as the assertions below check.
			OnOpen<LoadProgress>(f =>
			{
				Find<ComboBox>(f, "comboBox1").SelectedIndex = 2;
				Find<ComboBox>(f, "comboBox2").SelectedIndex = 3;
				Find<CheckBox>(f, "checkBox1").Checked = true;
				Find<ComboBox>(f, "comboBox3").SelectedIndex = 1;
				Find<ComboBox>(f, "comboBox4").SelectedIndex = 3;
				Find<Button>(f, "button1").PerformClick();
			});
			Application.Run(w);

			Assert.False(w.isCancelled);
			Assert.Equal(Mode.LyricsSyncMode.PutAll, w.Settings.LyricMode);
			Assert.Equal(Mode.RatingSyncMode.PutAll, w.Settings.RatingMode);
			Assert.True(w.Settings.RatingUpdateITunes);
			Assert.Equal(Mode.PlayCountSyncMode.UptakeAndClean, w.Settings.PlayCountMode);
			Assert.Equal(Mode.ArtworkSyncMode.PutIfLarger, w.Settings.ArtworkMode);
			// Both library copies of the same song are grouped under one key.
			Assert.Equal(2, LyricSync.m_TracksByHash["二つある曲 サンプル サンプル アルバム"].Count());
			// ポッドキャストとビデオは除く
			Assert.Equal(new[] { "二つある曲", "iPodの評価が高い曲", "iTunesの評価が高い曲", "iPodだけの曲" },
				LyricSync.m_iPod.Select(g => g.First().Name));
		}

		[Fact]
		public void CancelInTheOptionsCancels()
		{
			var w = new LoadProgress();
			// Pressing the Cancel button must leave isCancelled true.
			OnOpen<LoadProgress>(f => Find<Button>(f, "button2").PerformClick());
			Application.Run(w);
			Assert.True(w.isCancelled);
		}
	}
}
