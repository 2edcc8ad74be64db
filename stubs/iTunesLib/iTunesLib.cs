// iTunes の COM タイプライブラリ (iTunesLib) の代役 (stand-in)。
// iTunes と iPod はこの環境にないため、LyricSync が呼ぶ型とメンバーだけを、ファイルの上で本当に動かす。
// フォルダは $ITUNES_STANDIN_DIR、なければ <マイ ミュージック>/iTunes:
//   iTunes Music Library.xml … ライブラリ (iTunes が書く plist の形。歌詞は Lyrics キーに置く)
//   iPods/<名前>.xml        … 接続された iPod 1 台 (同じ形)
//   Artwork/<Persistent ID>  … 曲のアートワーク画像
// 歌詞・評価・再生回数・アートワークを変えると、その場でソースのファイルに書き戻す。
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace iTunesLib
{
	public enum ITSourceKind { ITSourceKindUnknown, ITSourceKindLibrary, ITSourceKindIPod }

	public enum ITPlaylistKind { ITPlaylistKindUnknown, ITPlaylistKindLibrary }

	public enum ITVideoKind { ITVideoKindNone, ITVideoKindMovie }

	public interface IiTunes
	{
		IITSourceCollection Sources { get; }
		IITLibraryPlaylist LibraryPlaylist { get; }
		string LibraryXMLPath { get; }
		IITConvertOperationStatus ConvertTrack2(ref object iTrackToConvert);
		int get_ITObjectPersistentIDHigh(ref object iObject);
		int get_ITObjectPersistentIDLow(ref object iObject);
	}

	public interface iTunesApp : IiTunes { }

	public interface IITSourceCollection : IEnumerable { }

	public interface IITPlaylistCollection : IEnumerable { }

	public interface IITTrackCollection : IEnumerable
	{
		int Count { get; }
		IITTrack this[int index] { get; }
		IITTrack get_ItemByPersistentID(int highID, int lowID);
	}

	public interface IITArtworkCollection
	{
		int Count { get; }
		IITArtwork this[int index] { get; }
	}

	public interface IITConvertOperationStatus
	{
		bool InProgress { get; }
		IITTrackCollection Tracks { get; }
	}

	public interface IITSource
	{
		string Name { get; }
		ITSourceKind Kind { get; }
		IITPlaylistCollection Playlists { get; }
	}

	public interface IITPlaylist
	{
		ITPlaylistKind Kind { get; }
		IITTrackCollection Tracks { get; }
	}

	public interface IITLibraryPlaylist : IITPlaylist { }

	public interface IITTrack
	{
		string Name { get; }
		string Artist { get; }
		string Album { get; }
		int Rating { get; set; }
		int PlayedCount { get; set; }
		IITArtworkCollection Artwork { get; }
		void AddArtworkFromFile(string filePath);
	}

	public interface IITFileOrCDTrack : IITTrack
	{
		string Lyrics { get; set; }
		string Location { get; }
		bool Podcast { get; }
		ITVideoKind VideoKind { get; }
	}

	public interface IITArtwork
	{
		void SaveArtworkToFile(string filePath);
		void Delete();
	}

	public class iTunesAppClass : iTunesApp
	{
		readonly Items sources = new Items();

		public iTunesAppClass()
		{
			string folder = Environment.GetEnvironmentVariable("ITUNES_STANDIN_DIR");
			if (string.IsNullOrEmpty(folder))
			{
				folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), "iTunes");
			}
			LibraryXMLPath = Path.Combine(folder, "iTunes Music Library.xml");
			if (!File.Exists(LibraryXMLPath))
			{
				throw new COMException("iTunesのライブラリが見つかりません: " + LibraryXMLPath, unchecked((int)0x80004005));
			}
			var library = new Source(folder, LibraryXMLPath, "ライブラリ", ITSourceKind.ITSourceKindLibrary);
			sources.Add(library);
			LibraryPlaylist = library;
			string ipods = Path.Combine(folder, "iPods");
			if (Directory.Exists(ipods))
			{
				foreach (string file in Directory.GetFiles(ipods, "*.xml").OrderBy(f => f))
				{
					sources.Add(new Source(folder, file, Path.GetFileNameWithoutExtension(file), ITSourceKind.ITSourceKindIPod));
				}
			}
		}

		public IITSourceCollection Sources { get { return sources; } }
		public IITLibraryPlaylist LibraryPlaylist { get; private set; }
		public string LibraryXMLPath { get; private set; }

		/// <summary>
		/// This stub always throws instead of converting. iTunes starts the conversion and returns
		/// its status.
		/// </summary>
		public IITConvertOperationStatus ConvertTrack2(ref object iTrackToConvert)
		{
			throw new NotSupportedException("代役は曲を変換しません");
		}

		/// <summary>
		/// Only a Track works here, as the cast shows. iTunes also gives persistent IDs for sources
		/// and playlists.
		/// </summary>
		public int get_ITObjectPersistentIDHigh(ref object iObject)
		{
			return Convert.ToInt32(((Track)iObject).PersistentID.Substring(0, 8), 16);
		}

		public int get_ITObjectPersistentIDLow(ref object iObject)
		{
			return Convert.ToInt32(((Track)iObject).PersistentID.Substring(8, 8), 16);
		}
	}

	/// <summary>COM のコレクションと同じく 1 から数える。</summary>
	class Items : List<object>, IITSourceCollection, IITPlaylistCollection, IITTrackCollection, IITArtworkCollection
	{
		IITTrack IITTrackCollection.this[int index] { get { return (IITTrack)this[index - 1]; } }
		IITArtwork IITArtworkCollection.this[int index] { get { return (IITArtwork)this[index - 1]; } }

		public IITTrack get_ItemByPersistentID(int highID, int lowID)
		{
			string pid = highID.ToString("X8") + lowID.ToString("X8");
			return this.Cast<Track>().FirstOrDefault(t => string.Equals(t.PersistentID, pid, StringComparison.OrdinalIgnoreCase));
		}
	}

	/// <summary>plist ファイル 1 つ (ライブラリか iPod 1 台) と、その全曲を持つプレイリスト。</summary>
	class Source : IITSource, IITLibraryPlaylist
	{
		readonly string path;
		readonly XDocument document;
		readonly Items tracks = new Items();

		public Source(string folder, string path, string name, ITSourceKind kind)
		{
			this.path = path;
			ArtworkFolder = Path.Combine(folder, "Artwork");
			Name = name;
			Kind = kind;
			document = XDocument.Load(path);
			var dict = document.Root.Element("dict");
			var tracksKey = dict.Elements("key").First(k => k.Value == "Tracks");
			foreach (var track in ((XElement)tracksKey.NextNode).Elements("dict"))
			{
				tracks.Add(new Track(this, track));
			}
		}

		public string Name { get; private set; }
		public ITSourceKind Kind { get; private set; }
		/// <summary>
		/// Each source here has just one playlist, which is the source itself and holds all its
		/// tracks. In iTunes a source can hold many playlists.
		/// </summary>
		public IITPlaylistCollection Playlists { get { return new Items { this }; } }
		ITPlaylistKind IITPlaylist.Kind { get { return ITPlaylistKind.ITPlaylistKindLibrary; } }
		public IITTrackCollection Tracks { get { return tracks; } }
		public string ArtworkFolder { get; private set; }

		public void Save()
		{
			document.Save(path);
		}
	}

	class Track : IITFileOrCDTrack
	{
		readonly Source source;
		readonly XElement dict;

		public Track(Source source, XElement dict)
		{
			this.source = source;
			this.dict = dict;
		}

		XElement ValueOf(string key)
		{
			var k = dict.Elements("key").FirstOrDefault(e => e.Value == key);
			return k == null ? null : (XElement)k.NextNode;
		}

		string Get(string key)
		{
			var value = ValueOf(key);
			return value == null ? "" : value.Name == "true" ? "true" : value.Value;
		}

		void Set(string key, string type, object value)
		{
			var old = ValueOf(key);
			if (old == null)
			{
				dict.Add(new XElement("key", key), new XElement(type, value));
			}
			else
			{
				old.ReplaceWith(new XElement(type, value));
			}
			source.Save();
		}

		int GetInt(string key)
		{
			string value = Get(key);
			return value == "" ? 0 : int.Parse(value);
		}

		public string PersistentID { get { return Get("Persistent ID"); } }
		public string Name { get { return Get("Name"); } }
		public string Artist { get { return Get("Artist"); } }
		public string Album { get { return Get("Album"); } }
		public string Location { get { return Get("Location"); } }
		public bool Podcast { get { return Get("Podcast") == "true"; } }
		public ITVideoKind VideoKind { get { return Get("Has Video") == "true" ? ITVideoKind.ITVideoKindMovie : ITVideoKind.ITVideoKindNone; } }

		public string Lyrics
		{
			get { return Get("Lyrics"); }
			set { Set("Lyrics", "string", value); }
		}

		public int Rating
		{
			get { return GetInt("Rating"); }
			set { Set("Rating", "integer", value); }
		}

		public int PlayedCount
		{
			get { return GetInt("Play Count"); }
			set { Set("Play Count", "integer", value); }
		}

		string ArtworkFile { get { return Path.Combine(source.ArtworkFolder, PersistentID); } }

		/// <summary>
		/// In this stub a track has at most one artwork. In iTunes a track can hold several.
		/// </summary>
		public IITArtworkCollection Artwork
		{
			get
			{
				var artwork = new Items();
				if (File.Exists(ArtworkFile))
				{
					artwork.Add(new TrackArtwork(this));
				}
				return artwork;
			}
		}

		public void AddArtworkFromFile(string filePath)
		{
			Directory.CreateDirectory(source.ArtworkFolder);
			// Here adding artwork overwrites the track's single artwork file. iTunes adds another
			// artwork to the track instead.
			File.Copy(filePath, ArtworkFile, true);
			source.Save();
		}

		class TrackArtwork : IITArtwork
		{
			readonly Track track;

			public TrackArtwork(Track track)
			{
				this.track = track;
			}

			public void SaveArtworkToFile(string filePath)
			{
				File.Copy(track.ArtworkFile, filePath, true);
			}

			public void Delete()
			{
				File.Delete(track.ArtworkFile);
				track.source.Save();
			}
		}
	}
}
