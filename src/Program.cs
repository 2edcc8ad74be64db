/*
 * Runs startup as a chain of windows, each shown with its own Application.Run: a launch-progress
 * form, an optional device picker, a load-progress form, then Form1. Results pass between stages
 * through static LyricSync members (TargetSource, Settings). A MessageBoxException is shown with
 * its own icon, and any other exception gets a generic error box.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using iTunesUtils;

namespace LyricSync
{
    static class Program
    {
        /// <summary>
        /// Carries the text and icon that Main's catch shows to the user; the one-argument
        /// constructor uses Asterisk.
        /// </summary>
        class MessageBoxException : Exception
        {
            public MessageBoxIcon Icon { get; private set; }

            public MessageBoxException(string msg, MessageBoxIcon icon)
                : base(msg)
            {
                this.Icon = icon;
            }

            public MessageBoxException(string msg)
                : base(msg)
            {
                this.Icon = MessageBoxIcon.Asterisk;
            }
        }

        /// <summary>
        /// Lets a cancelled picker end startup through the same message-box path as an error.
        /// </summary>
        class CancelledException : MessageBoxException
        {
            public CancelledException()
                : base("キャンセルしました", MessageBoxIcon.Asterisk)
            {
            }
        }

        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            var w = new ProgressForLaunchingITunes();

            Application.Run(w);
            // An unsuccessful launch returns at once, before the try block and before
            // LyricSync.Release.
            if (!w.Succeeded)
            {
                return;
            }

            try
            {
                var numberOfIPodsAttached = LyricSync.GetIPodCount();
                if (numberOfIPodsAttached == 0)
                {
                    throw new MessageBoxException("転送先となるiPodが接続されていません。\r\niPodを接続してください。", MessageBoxIcon.Hand);
                }
                // A count of zero never gets here, because the line above throws first.
                GetSelectedIPodIfHasMore(numberOfIPodsAttached);

                ShowMainWindowOrBreakIfUserHasCancelled();
            }
            catch (MessageBoxException e)
            {
                MessageBox.Show(e.Message, LyricSync.GetApplicationName(), MessageBoxButtons.OK, e.Icon);
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format("不明なエラーが発生しました。\r\n\r\n{0}", e.Message), LyricSync.GetApplicationName(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            LyricSync.Release();
        }

        private static void GetSelectedIPodIfHasMore(int numberOfIPodsAttached)
        {
            // With more than one device the user picks one; with exactly one, the first item from
            // GetIPods is taken.
            if (numberOfIPodsAttached > 1)
            {
                var w1 = new iPodSelecter();
                Application.Run(w1);
                if (w1.Cancelled)
                {
                    throw new CancelledException();
                }
                LyricSync.TargetSource = w1.SelectedIPodSource;
            }
            else
            {
                LyricSync.TargetSource = LyricSync.GetITunes().GetIPods().ElementAt(0);
            }
        }

        private static void ShowMainWindowOrBreakIfUserHasCancelled()
        {
            var w2 = new LoadProgress();
            Application.Run(w2);
            // Cancelling the load returns quietly, with no message box, unlike cancelling the
            // picker.
            if (w2.isCancelled) return;
            // Settings is assigned before Form1 is created and run.
            LyricSync.Settings = w2.Settings;
            Application.Run(new Form1());
        }
    }
}
