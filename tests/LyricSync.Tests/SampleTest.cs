/*
 * Base class for tests. Each instance copies stubs/iTunes into a fresh temp folder, points
 * ITUNES_STANDIN_DIR at it, and resets LyricSync's static settings and event handlers so that
 * tests start alike. The helpers drive forms through one WinForms timer that ticks every 100 ms on
 * the test thread's message loop. OnOpen, AnswerMessageBoxes and RunUntil all add handlers to that
 * timer, which Dispose stops. Tests run one at a time because they share this static state and the
 * environment variable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using iTunesUtils;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LyricSync.Tests
{
	/// <summary>
	/// stubs/iTunes のコピーの上で、プログラムと同じ静的状態から始めるテストの土台。
	/// </summary>
	public abstract class SampleTest : IDisposable
	{
		protected const string Library = "iTunes Music Library.xml";
		protected const string Classic = "iPods/iPod classic.xml";
		/// <summary>
		/// A new GUID for each test instance keeps the folders from colliding.
		/// </summary>
		protected readonly string Folder = Path.Combine(Path.GetTempPath(), "LyricSync.Tests-" + Guid.NewGuid());
		protected readonly List<string> Messages = new List<string>();
		readonly Timer timer = new Timer { Interval = 100 };

		protected SampleTest()
		{
			string top = AppDomain.CurrentDomain.BaseDirectory;
			// Walks up from the output directory until it finds a folder that holds stubs/iTunes.
			while (!Directory.Exists(Path.Combine(top, "stubs", "iTunes")))
			{
				top = Path.GetDirectoryName(top);
			}
			Copy(Path.Combine(top, "stubs", "iTunes"), Folder);
			Environment.SetEnvironmentVariable("ITUNES_STANDIN_DIR", Folder);
			LyricSync.Release();
			LyricSync.Settings = new LyricSync.SettingsParameter();
			// 前のテストのフォームが登録したイベントを外す
			foreach (var field in typeof(LyricSync).GetFields(BindingFlags.NonPublic | BindingFlags.Static).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
			{
				// Clearing every static delegate field drops all subscribers at once, including
				// handlers that tests add to events such as OnLyricsTransferred.
				field.SetValue(null, null);
			}
		}

		static void Copy(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from))
			{
				File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
			}
			foreach (string dir in Directory.GetDirectories(from))
			{
				Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
			}
		}

		public void Dispose()
		{
			timer.Dispose();
			LyricSync.Release();
			Directory.Delete(Folder, true);
		}

		protected AudioItem Track(string file, string pid)
		{
			return AudioItem.LoadLibrary(Path.Combine(Folder, file))[pid];
		}

		protected static T Find<T>(Form form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true).Single();
		}

		/// <summary>このスレッドのメッセージループで、開いたフォームごとに一度 act を呼ぶ。</summary>
		protected void OnOpen<T>(Action<T> act) where T : Form
		{
			var seen = new HashSet<Form>();
			timer.Tick += (s, e) =>
			{
				// seen.Add returns false for forms already handled, so act runs once per form.
				// ToList takes a copy because act may close forms during the loop.
				foreach (T form in Application.OpenForms.OfType<T>().Where(seen.Add).ToList())
				{
					act(form);
				}
			};
			timer.Start();
		}

		/// <summary>これから出るメッセージボックスの本文を Messages に記録し、answer で閉じる。</summary>
		protected void AnswerMessageBoxes(DialogResult answer)
		{
			OnOpen<Form>(box =>
			{
				// Only forms with a private msgbox_text field are treated as message boxes; other
				// forms are left alone.
				var text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
				if (text != null)
				{
					Messages.Add((string)text.GetValue(box));
					// Setting DialogResult on a modal form closes it with that answer.
					box.DialogResult = answer;
				}
			});
		}

		/// <summary>form を出し、done になったら閉じる。</summary>
		protected void RunUntil(Form form, Func<bool> done)
		{
			timer.Tick += (s, e) =>
			{
				// Checking Visible keeps done from being tested before the form shows; closing the
				// form ends Application.Run.
				if (form.Visible && done())
				{
					form.Close();
				}
			};
			timer.Start();
			Application.Run(form);
		}

		protected static void RunProgram()
		{
			// Calls the assembly's entry point directly on this thread.
			typeof(LyricSync).Assembly.EntryPoint.Invoke(null, null);
		}
	}
}
