/*
 * Synchronizes lyrics, ratings, play counts and artwork between the iTunes library and the tracks
 * of one iPod source, using the iTunes COM interface. Callers set TargetSource and Settings, then
 * call LoadLibrarySource and LoadIpodSource. The first indexes the library by a name/artist/album
 * key; the second groups the iPod's tracks by the same key. DoSync then runs the four sync steps
 * in turn on each iPod group. Nearly every COM access goes through Invoke, which retries while
 * iTunes reports a busy error and raises the waiting and released events. Results reach the caller
 * through the static events and the progress callbacks; the shared iTunes instance lives in
 * m_iTunes until Release.
 */
#region usings

using iTunesLib;
using iTunesUtils;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

#endregion usings

namespace LyricSync
{
    /// <summary>
    /// All members are static, so every caller shares one iTunes connection, one set of lookups and
    /// one Settings object.
    /// </summary>
    public class LyricSync
    {
        #region Constant

        /// <summary>
        /// Per-group outcome handed to the DoSync progress callback; DoSync sets Synchronized when
        /// any step reports a change and otherwise leaves DoNothing.
        /// </summary>
        public enum SyncResult
        {
            DoNothing,
            Synchronized,
            Error,
        };

        #region Delegate

        /// <summary>
        /// Body handed to Invoke; because Invoke may run it more than once after busy failures, it
        /// should assign its results rather than accumulate them.
        /// </summary>
        public delegate void Method();

        /// <summary>
        /// The two flags say which side is iTunes: DoLyricSync passes true, false, meaning the
        /// lyrics went from the iTunes library to an iPod track.
        /// </summary>
        public delegate void OnLyricsTransferredEvent(IITFileOrCDTrack track, string lyrics, Boolean bMasterIsITunes, Boolean bSlaveIsITunes);

        /// <summary>
        /// Same flag pair as the lyrics event: true, false when an iPod track was rated from the
        /// library, false, true when a library track was rated from the iPod.
        /// </summary>
        public delegate void OnRatingUpdatedEvent(IITTrack track, int rating, Boolean bMasterIsITunes, Boolean bSlaveIsITunes);

        public delegate void OnArtworkTransferredEvent(IITFileOrCDTrack track);

        /// <summary>
        /// Raised by Invoke each time a call fails with its retryable COM error; without a
        /// subscriber Invoke does not retry and rethrows instead.
        /// </summary>
        public delegate void OnWaitingITunesEvent(COMException reason);

        /// <summary>
        /// Raised once after Invoke finishes if any retryable error was seen, so a waiting notice
        /// opened from OnWaitingITunes can be closed.
        /// </summary>
        public delegate void OnReleaseWaitingITunesEvent();

        /// <summary>
        /// Receives any exception thrown while DoSync processes one group; the loop then moves on
        /// to the next group.
        /// </summary>
        public delegate void OnErrorEvent(Exception e);

        #endregion Delegate

        #region Event

        /// <summary>
        /// Backing fields for the events below; the class raises them by calling these fields
        /// directly after a null check.
        /// </summary>
        private static OnLyricsTransferredEvent onLyricsTransferred = null;
        private static OnRatingUpdatedEvent onRatingUpdated = null;
        private static OnArtworkTransferredEvent onArtworkTransferred = null;
        private static OnWaitingITunesEvent onWaitingITunes = null;
        private static OnReleaseWaitingITunesEvent onReleaseWaitingITunes = null;
        private static OnErrorEvent onError = null;

        public static event OnLyricsTransferredEvent OnLyricsTransferred
        {
            // Synchronized on a static accessor locks on the type, so concurrent += and -= calls
            // cannot lose each other's handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onLyricsTransferred += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onLyricsTransferred -= value;
            }
        }

        public static event OnRatingUpdatedEvent OnRatingUpdated
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onRatingUpdated += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onRatingUpdated -= value;
            }
        }

        public static event OnArtworkTransferredEvent OnArtworkTransferred
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onArtworkTransferred += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onArtworkTransferred -= value;
            }
        }

        public static event OnWaitingITunesEvent OnWaitingITunes
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onWaitingITunes += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onWaitingITunes -= value;
            }
        }

        public static event OnReleaseWaitingITunesEvent OnReleaseWaitingITunes
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onReleaseWaitingITunes += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onReleaseWaitingITunes -= value;
            }
        }

        public static event OnErrorEvent OnError
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onError += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onError -= value;
            }
        }

        #endregion Event

        #endregion Constant

        #region Internal variables

        /// <summary>
        /// Single shared COM instance, created lazily by GetITunes and dropped by Release.
        /// </summary>
        static iTunesAppClass m_iTunes = null;

        /// <summary>
        /// ハッシュで引く。iTunesLibraryの中から、モードその①でひく。
        /// </summary>
        public static ILookup<string, AudioItem> m_TracksByHash = null;

        /// <summary>
        /// 永続IDで引く。iTunesLibraryの中から、モードその②で引く。
        /// </summary>
        public static ILookup<string, AudioItem> m_TracksByPID = null;

        /// <summary>
        /// iPod上の一覧。これは逐次iTunes.TrackCollectionから得る。
        /// </summary>
        public static ILookup<string, IITFileOrCDTrack> m_iPod = null;

        /// <summary>
        /// The iPod source that LoadIpodSource reads; it must be set before that call, which reads
        /// its primary playlist.
        /// </summary>
        public static IITSource TargetSource = null;

        #region Settings

        /// <summary>
        /// Options chosen by the caller; each step reads its mode when it runs, except RatingMode,
        /// which DoSync reads once to pick a delegate.
        /// </summary>
        public class SettingsParameter
        {
            /// <summary>
            /// Synchronize is accepted here, but NeedToSyncLyrics treats it like DoNothing, so
            /// nothing is written in that mode.
            /// </summary>
            public enum LyricsSyncMode
            {
                DoNothing = 0,
                PutIfEmpty,
                PutAll,
                Synchronize,
            };

            public enum RatingSyncMode
            {
                DoNothing = 0,
                PutIfGreater,
                PutIfNotRated,
                PutAll,
            };

            public enum PlayCountSyncMode
            {
                DoNothing = 0,
                UptakeAndClean = 1,
            };

            public enum ArtworkSyncMode
            {
                DoNothing = 0,
                PutIfEmpty = 1,
                PutAll = 2,
                PutIfLarger = 3,
            };
            public LyricsSyncMode LyricMode;
            public RatingSyncMode RatingMode;
            /// <summary>
            /// When true, the PutIfGreater and PutIfNotRated rating steps may also write ratings
            /// back to library tracks.
            /// </summary>
            public bool RatingUpdateITunes;
            public PlayCountSyncMode PlayCountMode;
            public ArtworkSyncMode ArtworkMode;
        }

        /// <summary>
        /// One shared instance; changes apply to subsequent sync calls.
        /// </summary>
        public static SettingsParameter Settings = new SettingsParameter();

        #endregion

        #endregion

        #region External commands

        /// <summary>
        /// iTunesのインスタンスを取得する。
        /// </summary>
        public static iTunesAppClass GetITunes()
        {
            // Creates the COM application on first use and reuses it until Release clears the
            // field; a call after Release starts a new instance.
            if (m_iTunes == null)
            {
                m_iTunes = new iTunesAppClass();
            }
            return m_iTunes;
        }

        /// <summary>
        /// iTunesやCOMのリソースを開放する。
        /// </summary>
        public static void Release()
        {
            // Releases the wrapper only if the object is a COM object, then clears the field so
            // GetITunes creates a fresh one next time.
            if (m_iTunes != null)
            {
                if (Marshal.IsComObject(m_iTunes))
                    Marshal.ReleaseComObject(m_iTunes);
                m_iTunes = null;
            }
        }

        /// <summary>
        /// iTunesのAPIをinvokeする際は、超重要！
        /// ユーザーが閉じたときなどに例外エラーが発生するので、
        /// このようにラップしてください
        /// なお、このメソッドはモーダルでブロッキングされます
        /// ですので、スレッドから呼び出すなら、分けてください
        /// </summary>
        public static void Invoke(Method method)
        {
            // ex holds the error to rethrow after cleanup; bShown records that a retryable error
            // occurred, which is what triggers the release event below.
            COMException ex = null;
            bool bShown = false;
            // Runs method until it completes or fails with a non-retryable error. Example: two
            // busy failures and then a success run method three times. OnWaitingITunes fires
            // twice, with a 707 ms pause after each, and OnReleaseWaitingITunes fires once.
            while (true)
            {
                try
                {
                    method();
                    break;
                }
                catch (COMException e)
                {
                    // Only this one COM error code is retried; any other COMException ends the
                    // loop and is rethrown below. Exceptions that are not COMException are not
                    // caught and leave Invoke at once, before the release event.
                    if (e.ErrorCode == unchecked((Int32)0x8001010A))
                    {
                        bShown = true;

                        if (onWaitingITunes != null)
                        {
                            onWaitingITunes(e);
                        }
                        else
                        {
                            // そのイベントが通知されないとなるとちょっと困る
                            ex = e;
                            break;
                        }
                        // 再度行く
                    }
                    else
                    {
                        ex = e;
                        break;
                    }
                }
                // 待機しておかないとすぐに再送してしまう
                Thread.Sleep(707);
            }

            #region COMメソッド呼び出しの*ロバストな*ブラッシュアップ

            // Runs before the rethrow below, so a waiting notice is closed even when the call
            // ultimately fails.
            if (bShown)
            {
                if (onReleaseWaitingITunes != null)
                {
                    onReleaseWaitingITunes();
                }
            }

            #endregion

            #region （ユーザーによるiTunesLibraryのアクセス救済が除外された時の）エラー報告をラップする

            // Callers see the original COMException: either a non-retryable one, or a retryable
            // one that had no waiting subscriber.
            if (ex != null)
            {
                throw ex;
            }

            #endregion
        }

        /// <summary>
        /// マスターとなるiPodがいくつあるのか取得する。
        /// </summary>
        public static int GetIPodCount()
        {
            int count = 0;
            Invoke(() =>
            {
                // count is reset inside the lambda because Invoke may rerun it after a busy
                // failure; without the reset, a partial first pass would be added to the retry's
                // count.
                count = 0;
                foreach (IITSource source in GetITunes().Sources)
                {
                    if (source.Kind == ITSourceKind.ITSourceKindIPod)
                    {
                        ++count;
                    }
                }
            });
            return count;
        }

        /// <summary>
        /// トラックのハッシュ値を作成する。
        /// </summary>
        protected static string CreateHash(IITTrack track)
        {
            string hash = "";
            Invoke(() =>
            {
                // Key is name, artist and album joined by single spaces; for example, name Intro,
                // artist A and album B give "Intro A B".
                hash = String.Format("{0} {1} {2}", track.Name, track.Artist, track.Album);
            });
            return hash;
        }

        /// <summary>
        /// Builds the identical format from library data, so an iPod track and a library item with
        /// the same tags meet under one key.
        /// </summary>
        protected static string CreateHash(AudioItem track)
        {
            return String.Format("{0} {1} {2}", track.Name, track.Artist, track.Album);
        }

        /// <summary>
        /// Walks the collection once and calls progress with the zero-based position, the
        /// collection count and the track's key before deciding whether to keep the track. A false
        /// return stops the walk, and the tracks gathered so far are still grouped and returned.
        /// </summary>
        protected static ILookup<string, IITFileOrCDTrack> LoadTrackCollection(IITTrackCollection collection, Func<int, int, string, bool> progress)
        {
            List<IITFileOrCDTrack> tracks = new List<IITFileOrCDTrack>();

            int pos = 0;
            int max = collection.Count;
            foreach (IITTrack t in collection)
            {
                IITFileOrCDTrack track = null;
                Invoke(() =>
                {
                    // The cast is done inside Invoke because the type test on a COM object queries
                    // it for an interface.
                    track = t as IITFileOrCDTrack;
                });

                if (!progress(pos++, max, CreateHash(track)))
                {
                    break;
                }

                bool excluded = false;
                Invoke(() =>
                {
                    // Podcasts and any track with a video kind are dropped, so only plain audio
                    // tracks are grouped for syncing.
                    excluded = track.Podcast || track.VideoKind != ITVideoKind.ITVideoKindNone;
                });
                if (!excluded)
                {
                    tracks.Add(track);
                }
            }

            // ToLookup puts tracks sharing a key into one group, so duplicate name/artist/album
            // copies on the iPod are synced together.
            return tracks.ToLookup(x => CreateHash(x));
        }

        #region アプリケーション名とアイコンの取得（メインイベントに記載すると起動しないので）

        /// <summary>
        /// Returns the Title of the first AssemblyTitleAttribute on the running assembly, falling
        /// back to the assembly's full name when none is declared.
        /// </summary>
        public static string GetApplicationName()
        {
            var assm = Assembly.GetExecutingAssembly();
            System.Collections.IEnumerator it = assm.GetCustomAttributes(typeof(AssemblyTitleAttribute), false).GetEnumerator();
            while (it.MoveNext())
            {
                if (it.Current is AssemblyTitleAttribute)
                {
                    return (it.Current as AssemblyTitleAttribute).Title;
                }
            }

            return typeof(LyricSync).Assembly.FullName;
        }

        public static System.Drawing.Icon GetApplicationIcon()
        {
            // The icon comes from the project's resources.
            return Resource.sync;
        }

        #endregion

        #endregion

        #region 公開メソッド

        /// <summary>
        /// iTunes上のトラックを漁る
        /// </summary>
        public static void LoadLibrarySource(Func<int, int, string, bool> progress)
        {
            iTunesApp app = null;
            Invoke(() =>
            {
                app = GetITunes();
            });

            // The progress return value is ignored, so this load cannot be cancelled; the call
            // only shows a wait message with zero position and zero total.
            progress(0, 0, "しばらくお待ちください");

            // The library is loaded by AudioItem.LoadLibrary from the XML path iTunes reports, and
            // both lookups are replaced from that same item set on each call.
            var tracks = AudioItem.LoadLibrary(app.LibraryXMLPath).Values;
            m_TracksByHash = tracks.ToLookup(x => CreateHash(x));
            m_TracksByPID = tracks.ToLookup(x => x.PersistentID);
        }

        /// <summary>
        /// iPod上のトラックを漁る
        /// </summary>
        public static void LoadIpodSource(Func<int, int, string, bool> progress)
        {
            // Ensures the COM instance exists before TargetSource is used.
            GetITunes();

            IITTrackCollection tracks = null;
            Invoke(() =>
            {
                // Only the source's primary playlist is read, and its grouped tracks replace any
                // previous m_iPod.
                tracks = TargetSource.GetPrimaryPlaylist().Tracks;
            });
            m_iPod = LoadTrackCollection(tracks, progress);
        }

        /// <summary>
        /// トラックに歌詞があるかどうか確認する。
        /// </summary>
        public static bool HasLyric(IITFileOrCDTrack track)
        {
            try
            {
                // Any exception while reading Lyrics counts as no lyrics, so unreadable tracks are
                // never picked as lyric masters.
                return String.IsNullOrEmpty(track.Lyrics) == false;
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// あるハッシュを持つトラックを探す。
        /// </summary>
        public static IEnumerable<IITFileOrCDTrack> GetCorrespondingTracksOnITunesLib(string hash)
        {
            // Unknown keys yield an empty array. Otherwise each library item is resolved to its
            // live COM track by persistent ID, with one Invoke per item.
            if (m_TracksByHash.Contains(hash) == false)
            {
                return new IITFileOrCDTrack[] { };
            }

            List<IITFileOrCDTrack> tracks = new List<IITFileOrCDTrack>();

            foreach (AudioItem i in m_TracksByHash[hash])
            {
                Invoke(() =>
                {
                    tracks.Add(GetITunes().GetTrack<IITFileOrCDTrack>(i.PersistentID));
                });
            }

            return tracks;
        }

        #region Lyricsについて

        public static bool NeedToSyncLyrics(IITFileOrCDTrack track)
        {
            // Decides per iPod track. Only PutIfEmpty looks at the track itself, returning true
            // when its Lyrics is null or empty; values outside the enum fall through to false.
            switch (LyricSync.Settings.LyricMode)
            {
                // ノータッチ
                case SettingsParameter.LyricsSyncMode.DoNothing:
                    return false;

                // 何でもとりあえず上書きする
                case SettingsParameter.LyricsSyncMode.PutAll:
                    return true;

                // Lyricフィールドが空ならばPutする
                case SettingsParameter.LyricsSyncMode.PutIfEmpty:
                    bool result = false;
                    Invoke(() =>
                    {
                        result = String.IsNullOrEmpty(track.Lyrics);
                    });
                    return result;

                // Lyricフィールドを同期する
                case SettingsParameter.LyricsSyncMode.Synchronize:
                    // 廃止
                    return false;
            }
            return false;
        }

        public static bool DoLyricSync(IEnumerable<IITFileOrCDTrack> tracks_on_ipod)
        {
            // An empty group or DoNothing mode ends the step early; otherwise the key is
            // recomputed from the first track, since every track in a group shares it.
            if (tracks_on_ipod.Count() == 0 ||
                LyricSync.Settings.LyricMode == SettingsParameter.LyricsSyncMode.DoNothing)
            {
                return false;
            }

            string hash = CreateHash(tracks_on_ipod.ElementAt(0));

            if (m_TracksByHash.Contains(hash) == false)
            {
                return false;
            }

            iTunesApp app = GetITunes();

            List<IITFileOrCDTrack> master_track = new List<IITFileOrCDTrack>();
            Invoke(() =>
                {
                    // Masters are library tracks whose Location is non-empty and that already have
                    // lyrics; the first one in lookup order supplies the text for the whole group.
                    // Example: of three library copies, if only the second has lyrics, that copy
                    // becomes the master.
                    master_track =
                        m_TracksByHash[hash].
                            Select(i => new // invokeしているので現行スレッドからアクセスしても良い
                            {
                                hash = i,
                                track = app.GetTrack<IITFileOrCDTrack>(i.PersistentID),
                            }).
                            Where(e => String.IsNullOrEmpty(e.track.Location) == false && HasLyric(e.track)).
                            Select(e => e.track).
                            ToList();
                });

            if (master_track.Count() == 0)
            {
                return false;
            }

            string master_lyrics = "";
            Invoke(() =>
                {
                    master_lyrics = master_track.ElementAt(0).Lyrics;
                });
            bool bModified = false;

            // Each iPod track is checked separately. Under PutIfEmpty, a group with one filled
            // track and one empty track only writes the empty one.
            foreach (IITFileOrCDTrack track in tracks_on_ipod)
            {
                if (LyricSync.NeedToSyncLyrics(track))
                {
                    Invoke(() =>
                    {
                        track.Lyrics = master_lyrics;
                    });

                    if (onLyricsTransferred != null)
                    {
                        onLyricsTransferred(track, master_lyrics, true, false);
                    }
                    bModified = true;
                }
            }
            // True when at least one iPod track was written.
            return bModified;
        }

        #endregion

        #region PW関連

        #region デリゲートとかの定義

        /// <summary>
        /// Shape shared by all rating strategies: each takes one iPod group and returns whether it
        /// wrote anything.
        /// </summary>
        public delegate bool DoRatingSyncDelegate(IEnumerable<IITFileOrCDTrack> tracks_on_ipod);

        #endregion

        /// <summary>
        /// 同期処理を行わない
        /// </summary>
        public static bool DoRatingSyncNothing(IEnumerable<IITFileOrCDTrack> tracks)
        {
            return false;
        }

        /// <summary>
        /// 大きい方に寄せる
        /// </summary>
        public static bool DoRatingSyncAlignGreater(IEnumerable<IITFileOrCDTrack> tracks_on_ipod)
        {
            // Compares the highest rating on each side. Example: an iPod max of 40 against a
            // library max of 60 writes 60 to every iPod track in the group. If RatingUpdateITunes
            // is set and the iPod max is 80 against 60, every matching library track gets 80.
            // Equal maxima change nothing.
            string hash = CreateHash(tracks_on_ipod.ElementAt(0));
            if (m_TracksByHash.Contains(hash) == false)
            {
                return false;
            }

            IEnumerable<AudioItem> tracks_on_itunes = m_TracksByHash[hash];

            int rating_on_ipod = 0;
            Invoke(() =>
            {
                rating_on_ipod = tracks_on_ipod.Max(x => x.Rating);
            });

            int rating_on_itunes = 0;
            Invoke(() =>
            {
                rating_on_itunes = tracks_on_itunes.Max(x => x.Rating);
            });

            bool bModified = false;

            if (rating_on_ipod < rating_on_itunes)
            {
                foreach (IITFileOrCDTrack track in tracks_on_ipod)
                {
                    Invoke(() =>
                    {
                        track.Rating = rating_on_itunes;
                    });

                    if (onRatingUpdated != null)
                    {
                        onRatingUpdated(track, rating_on_itunes, true, false);
                    }
                    bModified = true;
                }
            }

            #region [Optional implementation] maybe less stable

            if (Settings.RatingUpdateITunes)
            {
                if (rating_on_ipod > rating_on_itunes)
                {
                    foreach (AudioItem track in tracks_on_itunes)
                    {
                        {
                            IITTrack t = null;
                            Invoke(() =>
                            {
                                // Library items are resolved to COM tracks by persistent ID, and
                                // items that resolve to null are skipped.
                                t = GetITunes().GetTrack<IITTrack>(track.PersistentID);
                            });
                            if (t != null)
                            {
                                Invoke(() =>
                                {
                                    t.Rating = rating_on_ipod;
                                });
                                if (onRatingUpdated != null)
                                {
                                    onRatingUpdated(t, rating_on_ipod, false, true);
                                }
                                bModified = true;
                            }
                        }
                    }
                }
            }

            #endregion

            return bModified;
        }

        /// <summary>
        /// 空ならば寄せる。
        /// </summary>
        public static bool DoRatingSyncIfEmpty(IEnumerable<IITFileOrCDTrack> tracks_on_ipod)
        {
            // The fill value is the highest rating on either side, and only tracks still rated 0
            // receive it. Example: iPod ratings 0 and 20 with a library max of 60 give 60, so the
            // 0 track becomes 60 and the 20 track is kept.
            string hash = CreateHash(tracks_on_ipod.ElementAt(0));
            if (m_TracksByHash.Contains(hash) == false)
            {
                return false;
            }

            IEnumerable<AudioItem> tracks_on_itunes = m_TracksByHash[hash];

            int rating = 0;
            Invoke(() =>
            {
                rating =
                    Math.Max(tracks_on_ipod.Max(x => x.Rating),
                             tracks_on_itunes.Max(x => x.Rating));
            });

            bool bModified = false;

            foreach (IITFileOrCDTrack track in tracks_on_ipod)
            {
                {
                    bool bFired = false;
                    Invoke(() =>
                    {
                        // The test and the write share one Invoke; bFired keeps the event from
                        // firing for tracks that already had a rating.
                        if (track.Rating == 0)
                        {
                            track.Rating = rating;
                            bFired = true;
                        }
                    });
                    if (bFired && onRatingUpdated != null)
                    {
                        onRatingUpdated(track, rating, true, false);
                    }
                }
                bModified = true;
            }

            #region [Optional implementation] maybe less stable

            // With RatingUpdateITunes set, unrated library tracks are filled with the same
            // combined maximum.
            if (Settings.RatingUpdateITunes)
            {
                foreach (AudioItem track in tracks_on_itunes)
                {
                    {
                        IITTrack t = null;
                        Invoke(() =>
                        {
                            t = GetITunes().GetTrack<IITTrack>(track.PersistentID);
                        });
                        if (t != null)
                        {
                            {
                                bool bFired = false;
                                Invoke(() =>
                                {
                                    if (t.Rating == 0)
                                    {
                                        t.Rating = rating;
                                        bFired = true;
                                    }
                                });
                                if (bFired && onRatingUpdated != null)
                                {
                                    onRatingUpdated(t, rating, false, true);
                                }
                            }
                            bModified = true;
                        }
                    }
                }
            }

            #endregion

            return bModified;
        }

        /// <summary>
        /// 常に寄せる。
        /// </summary>
        public static bool DoRatingSyncOverwrite(IEnumerable<IITFileOrCDTrack> tracks_on_ipod)
        {
            string hash = CreateHash(tracks_on_ipod.ElementAt(0));
            if (m_TracksByHash.Contains(hash) == false)
            {
                return false;
            }

            IEnumerable<AudioItem> tracks_on_itunes = m_TracksByHash[hash];

            // The library maximum overwrites every iPod track in the group, even when it is 0 or
            // lower than the iPod value; this mode never writes to the library.
            int rating = tracks_on_itunes.Max(x => x.Rating);

            bool bModified = false;

            foreach (IITFileOrCDTrack track in tracks_on_ipod)
            {
                Invoke(() =>
                {
                    track.Rating = rating;
                });
                if (onRatingUpdated != null)
                {
                    onRatingUpdated(track, rating, true, false);
                }
                bModified = true;
            }

            return bModified;
        }

        public static DoRatingSyncDelegate GetRatingSyncDelegate()
        {
            // Maps each RatingMode to its strategy; a value outside the enum falls back to the
            // no-op.
            switch (Settings.RatingMode)
            {
                case SettingsParameter.RatingSyncMode.DoNothing:
                    return new DoRatingSyncDelegate(DoRatingSyncNothing);

                case SettingsParameter.RatingSyncMode.PutIfGreater:
                    return new DoRatingSyncDelegate(DoRatingSyncAlignGreater);

                case SettingsParameter.RatingSyncMode.PutIfNotRated:
                    return new DoRatingSyncDelegate(DoRatingSyncIfEmpty);

                case SettingsParameter.RatingSyncMode.PutAll:
                    return new DoRatingSyncDelegate(DoRatingSyncOverwrite);
            }
            return new DoRatingSyncDelegate(DoRatingSyncNothing);
        }

        public static bool DoPlayCountUptake(IEnumerable<IITFileOrCDTrack> tracks_on_ipod)
        {
            // A null or empty group, or DoNothing mode, skips the step without touching any
            // counts.
            if (tracks_on_ipod == null ||
                tracks_on_ipod.Count() == 0 ||
                LyricSync.Settings.PlayCountMode == SettingsParameter.PlayCountSyncMode.DoNothing)
            {
                return false;
            }

            // Moves play counts from the iPod into the library. Example: iPod copies played 3 and
            // 2 times give a count of 5; both are set to 0, and the library copy with the highest
            // PlayCount gains 5.
            string hash = CreateHash(tracks_on_ipod.ElementAt(0));
            if (m_TracksByHash.Contains(hash) == false)
            {
                return false;
            }

            // 再生回数の一番多い所を探して行く
            string pid = m_TracksByHash[hash].OrderByDescending(x => x.PlayCount).ElementAt(0).PersistentID;
            // The destination is the library item with the largest PlayCount among those sharing
            // the key; ties go to the first in lookup order, because OrderByDescending is stable.
            IITTrack destination = null;
            Invoke(() =>
            {
                destination = GetITunes().GetTrack<IITTrack>(pid);
            });
            // If that item does not resolve to a COM track, the iPod counts are left untouched.
            if (destination == null)
            {
                return false;
            }

            int count = 0;

            foreach (IITFileOrCDTrack track in tracks_on_ipod)
            {
                Invoke(() =>
                {
                    count += track.PlayedCount;
                    track.PlayedCount = 0;
                });
            }

            // The sum is added only after every iPod track in the group has been zeroed, and true
            // is returned even when the sum is 0.
            Invoke(() =>
            {
                destination.PlayedCount += count;
            });

            return true;
        }

        #endregion

        /// <summary>
        /// ジャケットの転送について
        /// </summary>
        /// <param name="tracks_ipod"></param>
        /// <returns></returns>
        public static bool DoArtworkSync(IEnumerable<IITFileOrCDTrack> tracks_ipod)
        {
            // DoNothing mode, or a null or empty group, ends the step before any artwork is
            // exported.
            if (Settings.ArtworkMode == SettingsParameter.ArtworkSyncMode.DoNothing ||
                tracks_ipod == null ||
                tracks_ipod.Count() == 0)
            {
                return false;
            }

            string hash = CreateHash(tracks_ipod.ElementAt(0));
            if (m_TracksByHash.Contains(hash) == false)
            {
                return false;
            }

            #region ジャケットを含まない楽曲の選別を行う場合は選別

            // PutIfEmpty narrows the targets to iPod tracks with no artwork; if none remain, the
            // step ends.
            if (Settings.ArtworkMode == SettingsParameter.ArtworkSyncMode.PutIfEmpty)
            {
                Invoke(() =>
                {
                    tracks_ipod = tracks_ipod.Where(x => x.Artwork.Count == 0);
                });

                if (tracks_ipod.Count() == 0)
                {
                    return false;
                }
            }

            #endregion

            // The first artwork of each library copy is exported to a uniquely named file in the
            // internet cache folder, and the artwork list collects the names of the files written.
            string temporary = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
            List<string> artwork = new List<string>();
            foreach (AudioItem i in m_TracksByHash[hash])
            {
                string filename = Path.Combine(temporary, Guid.NewGuid().ToString());
                Invoke(() =>
                {
                    IITFileOrCDTrack t = GetITunes().GetTrack<IITFileOrCDTrack>(i.PersistentID);
                    // Library items with no file location are skipped, as are items without
                    // artwork.
                    if (String.IsNullOrEmpty(t.Location))
                    {
                        // iPod上にはない。
                        return;
                    }
                    if (t.Artwork.Count > 0)
                    {
                        // The Artwork collection is indexed from 1, so [1] is the first picture,
                        // read only after Count > 0 is checked.
                        t.Artwork[1].SaveArtworkToFile(filename);
                        artwork.Add(filename);
                    }
                });
            }

            if (artwork.Count == 0)
            {
                return false;
            }

            // ジャケットのサイズが一番大きい所にシンクロさせる。
            string master_artwork_filename = null;
            Bitmap master_artwork = null;
            foreach (string f in artwork)
            {
                Bitmap bitmap = null;
                try
                {
                    bitmap = new Bitmap(f); // メインオーディオファイルからジャケットを読み取る
                }
                catch (Exception) { }
                if (bitmap != null)
                {
                    // The master is the largest readable picture: a candidate replaces it only if
                    // both its width and height are strictly larger. Example: 300x300 followed by
                    // 500x400 gives 500x400, and a later 600x200 does not replace it. Files that
                    // fail to load are skipped.
                    if (master_artwork == null ||
                        (bitmap.Width > master_artwork.Width && bitmap.Height > master_artwork.Height))
                    {
                        if (master_artwork != null)
                        {
                            // The replaced bitmap is disposed, which frees its memory and its open
                            // file.
                            master_artwork.Dispose();
                        }
                        master_artwork = bitmap;
                        master_artwork_filename = f;
                    }
                    else
                    {
                        bitmap.Dispose();
                    }
                }
            }

            bool bModified = false;

            if (master_artwork != null)
            {
                foreach (IITFileOrCDTrack target in tracks_ipod)
                {
                    // PutIfLarger writes only when the iPod track has no artwork, or when its
                    // first picture is smaller than the master in at least one dimension; in that
                    // case the old picture is deleted before the master is added. Example: an
                    // existing 300x300 is replaced by a 500x400 master, while a 600x600 is kept.
                    // If the existing picture cannot be loaded, the track is skipped.
                    if (Settings.ArtworkMode == SettingsParameter.ArtworkSyncMode.PutIfLarger)
                    {
                        bool bTarget = false;
                        Invoke(() =>
                        {
                            string filename = Path.Combine(temporary, Guid.NewGuid().ToString());
                            if (target.Artwork.Count > 0)
                            {
                                target.Artwork[1].SaveArtworkToFile(filename);

                                Bitmap bitmap = null;
                                try
                                {
                                    bitmap = new Bitmap(filename); // メインオーディオファイルからジャケットを読み取る
                                }
                                catch (Exception) { }
                                if (bitmap != null)
                                {
                                    if (bitmap.Width >= master_artwork.Width && bitmap.Height >= master_artwork.Height)
                                    {
                                        bitmap.Dispose();
                                        File.Delete(filename);
                                        bTarget = false;
                                    }
                                    else
                                    {
                                        bitmap.Dispose();
                                        File.Delete(filename);
                                        target.Artwork[1].Delete();
                                        bTarget = true;
                                    }
                                }
                            }
                            else
                            {
                                bTarget = true;
                            }
                        });
                        if (bTarget == false)
                        {
                            continue;
                        }
                    }

                    // Other modes add the master without first deleting existing artwork.
                    Invoke(() =>
                    {
                        target.AddArtworkFromFile(master_artwork_filename);
                    });
                    if (onArtworkTransferred != null)
                    {
                        onArtworkTransferred(target);
                    }
                    bModified = true;
                }
                // The master bitmap is disposed before the files below are deleted, because a
                // Bitmap built from a file keeps that file open until disposal.
                master_artwork.Dispose();
            }

            // Every exported library artwork file is deleted here, including the master's.
            foreach (string filename in artwork)
            {
                File.Delete(filename);
            }

            return bModified;
        }

        #endregion

        /// <summary>
        /// Requires LoadLibrarySource and LoadIpodSource to have run, since it walks m_iPod and
        /// every step reads m_TracksByHash.
        /// </summary>
        public static void DoSync(Func<int, int, IITFileOrCDTrack, SyncResult, bool> progress)
        {
            int pos = 0;

            // The rating strategy is chosen once, so a RatingMode change made during the run takes
            // effect only on the next DoSync.
            DoRatingSyncDelegate rating_sync_delegate = GetRatingSyncDelegate();

            foreach (IGrouping<string, IITFileOrCDTrack> iPodTracks in m_iPod)
            {
                SyncResult result = SyncResult.DoNothing;
                try
                {
                    bool bModified = false;

                    // The non-short-circuit |= evaluates every step even after one reports a
                    // change, so unless a step throws, each group gets the lyrics, rating, play
                    // count and artwork passes in this order.
                    bModified |= DoLyricSync(iPodTracks);
                    bModified |= rating_sync_delegate(iPodTracks);
                    bModified |= DoPlayCountUptake(iPodTracks);
                    bModified |= DoArtworkSync(iPodTracks);

                    if (bModified)
                    {
                        result = SyncResult.Synchronized;
                    }
                }
                catch (Exception e)
                {
                    // An exception ends the remaining steps for this group only; result stays
                    // DoNothing and the loop continues with the next group.
                    if (onError != null)
                    {
                        onError(e);
                    }
                }

                // progress receives the zero-based index, the number of groups, the group's first
                // track and its result; returning false stops the run after the current group.
                if (!progress(pos++, m_iPod.Count, iPodTracks.ElementAt(0), result))
                {
                    break;
                }
            }
        }
    }
}
