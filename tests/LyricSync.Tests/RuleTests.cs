/*
 * Tests LyricSync.Invoke's retry rule for busy iTunes COM calls, and the album and artist
 * summaries built from the sample library.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using iTunesUtils;
using Xunit;

namespace LyricSync.Tests
{
	/// <summary>iTunesの呼び出しの待ち合わせと、ほかの呼び出し元のためのヘルパー。</summary>
	public class RuleTests : SampleTest
	{
		/// <summary>
		/// One shared instance, so that Assert.Same can prove Invoke rethrows the original
		/// exception rather than a new one.
		/// </summary>
		static readonly COMException busy = new COMException("busy", unchecked((int)0x8001010A));

		[Fact]
		public void InvokeWaitsWhileITunesIsBusyAndSomeoneListens()
		{
			var events = new List<string>();
			LyricSync.OnWaitingITunes += e => events.Add("waiting");
			LyricSync.OnReleaseWaitingITunes += () => events.Add("released");
			int calls = 0;
			// Throws busy twice and then succeeds. Each busy throw raises OnWaitingITunes once,
			// and the success after waiting raises OnReleaseWaitingITunes once.
			LyricSync.Invoke(() =>
			{
				if (++calls < 3) throw busy;
			});
			Assert.Equal(3, calls);
			Assert.Equal(new[] { "waiting", "waiting", "released" }, events);
		}

		[Fact]
		public void InvokeRethrowsBusyITunesWhenNobodyListens()
		{
			// With no OnWaitingITunes handler attached, a busy error is not retried.
			Assert.Same(busy, Assert.Throws<COMException>(() => LyricSync.Invoke(() => { throw busy; })));
		}

		[Fact]
		public void InvokeRethrowsOtherCOMErrorsAtOnce()
		{
			var failure = new COMException("failure", unchecked((int)0x80004005));
			// A listener is attached, so the only reason not to retry is the error code. A second
			// call would throw InvalidOperationException and fail the Assert.Same.
			LyricSync.OnWaitingITunes += e => { };
			int calls = 0;
			Assert.Same(failure, Assert.Throws<COMException>(() => LyricSync.Invoke(() =>
			{
				if (++calls > 1) throw new System.InvalidOperationException("retried");
				throw failure;
			})));
		}

		[Fact]
		public void AlbumsAndArtistsAreMadeFromTheLibrary()
		{
			var tracks = AudioItem.LoadLibrary(Path.Combine(Folder, Library)).Values;
			// All six sample tracks share one album and one artist, and their play counts sum to
			// 7.
			var album = Assert.Single(AlbumItem.Create(tracks));
			Assert.Equal("サンプル アルバム (サンプル)", album.Key);
			Assert.Equal(6, album.Value.Track.Count);
			Assert.Equal(7, album.Value.PlayCount);
			var artist = Assert.Single(ArtistItem.Create(tracks)).Value;
			Assert.Equal(6, artist.Tracks);
			Assert.Equal(7, artist.PlayCount);
		}
	}
}
