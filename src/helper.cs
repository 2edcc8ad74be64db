/*
 * Reads iTunes COM objects and parses the iTunes library XML (a plist). LoadLibrary skips to the
 * "Tracks" dictionary and builds one AudioItem per entry, keyed by its persistent ID.
 * AlbumItem.Create and ArtistItem.Create then group those items, summing play counts. The
 * extension methods find the library playlist and the iPod sources, and look up tracks by a
 * 16-hex-digit persistent ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Runtime.InteropServices;

namespace iTunesUtils
{
	public static class Extensions
	{
		/// <summary>
		/// Reads Name as a probe. A COMException means the track can't be reached, and false is
		/// returned.
		/// </summary>
		public static bool IsAccessable(this iTunesLib.IITTrack o)
		{
			bool ret = false;
			try
			{
				var m = o.Name;
				ret=true;
			}
			catch (COMException)
			{
			}
			return ret;
		}
		public static iTunesLib.IITPlaylist GetPrimaryPlaylist(this iTunesLib.IITSource source)
		{
			// Picks the first playlist of library kind, or returns null when there is none.
			var list =source.Playlists.Cast<iTunesLib.IITPlaylist>().Where(i => i.Kind == iTunesLib.ITPlaylistKind.ITPlaylistKindLibrary && i != null);
			if (list.Count() <= 0) return null;
			return list.ElementAt(0);
		}
		public static iTunesLib.IITPlaylist GetIPodPlaylist(this iTunesLib.IiTunes app)
		{
			// Only the first iPod source is used. If there is no iPod, null is returned.
			var list = app.Sources.Cast<iTunesLib.IITSource>().Where(i => i.Kind == iTunesLib.ITSourceKind.ITSourceKindIPod);
			if (list.Count() == 0) return null;
			return list.ElementAt(0).GetPrimaryPlaylist();
		}
		public static IEnumerable<iTunesLib.IITSource> GetIPods(this iTunesLib.IiTunes app)
		{
			return app.Sources.Cast<iTunesLib.IITSource>().Where(i => i.Kind == iTunesLib.ITSourceKind.ITSourceKindIPod);
		}
		/// <summary>
		/// pid must hold 16 hex digits: the first 8 are the high word and the last 8 are the low
		/// word. For example, "0000000A0000000B" gives high 10 and low 11. Parsing happens outside
		/// the try, but a failed lookup or a track that isn't a T gives null.
		/// </summary>
		public static T GetTrack<T>(this iTunesLib.IiTunes app, string pid) where T : class
		{
			int high = int.Parse(pid.Substring(0, 8), System.Globalization.NumberStyles.HexNumber);
			int low = int.Parse(pid.Substring(8, 8), System.Globalization.NumberStyles.HexNumber);
			iTunesLib.IITTrack track = null;
			try
			{
				track = app.LibraryPlaylist.Tracks.get_ItemByPersistentID(high, low);
				if (!(track is T)) track = null;
			}
			catch (Exception)
			{
			}
			return track as T;
		}
	}
	/// <summary>
	/// One plist track stored as string keys and string values. The typed properties convert on
	/// each read. A missing key reads as "" or as the default shown.
	/// </summary>
	[Serializable]
	public class AudioItem:Dictionary<string,string>
	{
		public string Key
		{
			get;set;
		}
		public string getValue(string key,string default_value)
		{
			string ret;
			if (this.TryGetValue(key, out ret))
			{
				return ret;
			}
			else
			{
				return default_value;
			}
		}
		string getValue(string key)
		{
			return getValue(key, "");
		}
		public string TrackID
		{
			get { return getValue("Track ID"); }
			set { this["Track ID"] = value; }
		}
		public string Name
		{
			get { return getValue("Name"); }
			set { this["Name"] =  value; }
		}
		public string Artist
		{
			get { return getValue("Artist"); }
			set { this["Artist"] = value; } 
		}
		public string Album
		{
			get { return getValue("Album"); }
			set { this["Album"] = value; }
		}
		public string Genre
		{
			get { return getValue("Genre"); }
			set { this["Genre"] = value; }
		}
		public string Comments
		{
			get { return getValue("Comments"); }
			set { this["Comments"] = value; }
		}
		public string PersistentID
		{
			get { return getValue("Persistent ID"); }
			set { this["Persistent ID"] = value; }
		}
		public bool isCompilation
		{
			// The constructor stores boolean plist values as the text "true" or "false", which
			// Convert.ToBoolean accepts.
			get { return Convert.ToBoolean(getValue("Compilation", "false")); }
			set { this["Compilation"] = value.ToString(); }
		}
		public string Location
		{
			get { return getValue("Location"); }
			set { this["Location"] = value; }
		}
		public DateTime DateAdded
		{
			get { return Convert.ToDateTime(getValue("Date Added")); }
		}
		public int PlayCount
		{
			get { return Convert.ToInt32(getValue("Play Count", "0")); }
			set { this["Play Count"] = value.ToString(); }
		}
		public int Rating
		{
			get { return Convert.ToInt32(getValue("Rating", "0")); }
			set { this["Rating"] = value.ToString(); }
		}
		public int TrackNo
		{
			get { return Convert.ToInt32(getValue("Track Number", "0")); }
			set { this["Track Number"] = value.ToString(); }
		}
		public int ArtworkCount
		{
			get { return Convert.ToInt32(getValue("Artwork Count", "0")); }
			set { this["Artwork Count"] = value.ToString(); }
		}
		public TimeSpan TotalTime
		{
			// The stored value is in milliseconds. For example, 215000 is 3 minutes 35 seconds.
			get { return new TimeSpan(0, 0, 0, 0, Convert.ToInt32(getValue("Total Time", "0"))); }
			set { this["Total Time"] = value.TotalMilliseconds.ToString(); }
		}

		public double PlayFrequency
		{
			get 
			{ 
				var period=DateTime.Now.Subtract(this.DateAdded);
				// Plays per day since the track was added. For example, 30 plays over 60 days
				// gives 0.5.
				return this.PlayCount / period.TotalDays;
			}
		}
		/// <summary>
		/// Expects the reader to be on the entry's &lt;key&gt;, followed by a &lt;dict&gt; of
		/// alternating key and value elements. Plist booleans are empty &lt;true/&gt; or
		/// &lt;false/&gt; elements, so the element name is stored and Skip moves past it. Other
		/// values are read as text. The closing &lt;/dict&gt; is consumed at the end.
		/// </summary>
		protected AudioItem(XmlReader input)
		{
			this.Key = input.ReadElementString("key");
			input.ReadStartElement("dict");
			while (input.NodeType != XmlNodeType.EndElement)
			{
				string key = input.ReadElementString("key");
				if (input.NodeType == XmlNodeType.Element)
				{
					if (input.Name == "true" || input.Name == "false")
					{
						this[key] = input.Name;
						input.Skip();
						continue;
					}
				}
				string value = input.ReadElementString();
				this[key] = value;
			}

			input.ReadEndElement();
		}
		public iTunesLib.IITTrack GetITTrack(iTunesLib.IiTunes itunes)
		{
			// Uses the same 16-hex split as GetTrack, but has no error handling around the lookup.
			int high = int.Parse(PersistentID.Substring(0, 8), System.Globalization.NumberStyles.HexNumber);
			int low = int.Parse(PersistentID.Substring(8, 8), System.Globalization.NumberStyles.HexNumber);
			return itunes.LibraryPlaylist.Tracks.get_ItemByPersistentID(high, low);
		}
		/// <summary>
		/// A missing file gives an empty Collection stamped with the current time. Otherwise the
		/// stamp is the file's last write time in UTC.
		/// </summary>
		public static Collection LoadLibrary(string filename)
		{
			Collection ret = new Collection();
			if (System.IO.File.Exists(filename))
			{
				ret.TimeStamp = System.IO.File.GetLastWriteTimeUtc(filename);
				var sr = System.IO.File.OpenText(filename);
				// DTD processing is allowed because plist files carry a DOCTYPE. With a null
				// XmlResolver the DTD is not fetched.
				var ir = XmlReader.Create(sr, new XmlReaderSettings() { ProhibitDtd = false, IgnoreWhitespace = true, XmlResolver = null });
				ir.MoveToContent();
				ir.ReadStartElement("plist");
				ir.ReadStartElement("dict");
				// Reads top-level elements one after another, keys and values alike, until one
				// reads "Tracks".
				string key = ir.ReadElementContentAsString();
				while (key != "Tracks")
				{
					key = ir.ReadElementContentAsString();
				}
				ir.ReadStartElement("dict");
				// Runs until the </dict> that closes Tracks. An entry with a repeated persistent
				// ID replaces the earlier one.
				while (ir.NodeType != XmlNodeType.EndElement || ir.Name != "dict")
				{
					var track = new AudioItem(ir);
					ret[track.PersistentID]=track;
				}
				ir.Close();
				sr.Close();
			}
			return ret;
		}
		[Serializable]
		public class Collection : Dictionary<string, AudioItem>
		{
			public DateTime TimeStamp { get; internal set; }
			public Collection()
			{
				TimeStamp = DateTime.Now;
			}
		}
		/// <summary>
		/// Treats two items as equal when one named field has the same string in both. A missing
		/// field counts as "".
		/// </summary>
		public class FieldComparator : IEqualityComparer<AudioItem>
		{
			string field="";
			public FieldComparator(string fieldname)
			{
				field = fieldname;
			}
			public int GetHashCode(AudioItem obj)
			{
				return obj.getValue(field).GetHashCode();
			}

			public bool Equals(AudioItem x, AudioItem y)
			{
				return x.getValue(field)==y.getValue(field);
			}
		}
	}
	[Serializable]
	public class AlbumItem
	{
		/// <summary>
		/// Persistent ID of a track that has artwork and is track number 1. If several tracks
		/// qualify, the last one seen wins.
		/// </summary>
		string pid = "";
		public class Collection : Dictionary<string,AlbumItem>
		{
			/// <summary>
			/// Compilations are keyed by album name alone, so their tracks by different artists
			/// merge. For example, a compilation "Hits" gives "Hits (Compilation)", and other
			/// albums give "Album (Artist)".
			/// </summary>
			public static string createKey(AudioItem track)
			{
				if (track.isCompilation)
				{
					return track.Album + " (Compilation)";
				}
				else
				{
					return track.Album + " (" + track.Artist + ")";
				}
			}
		}
		public string Name { get; set; }
		public string Artist { get; set; }
		public int PlayCount { get; set; }
		public DateTime DateAdded { get; set; }
		public bool isCompilation { get; set; }
		public static Collection Create(IEnumerable<AudioItem> source)
		{
			var ret = new Collection();
			foreach (var track in source)
			{
				AlbumItem item=null;
				var key = Collection.createKey(track);
				if (ret.ContainsKey(key))
				{
					item = ret[key];
					item.PlayCount += track.PlayCount;
					// Play counts add up, and the earliest DateAdded of the album's tracks is
					// kept.
					if (item.DateAdded > track.DateAdded) item.DateAdded = track.DateAdded;
				}
				else
				{
					item = new AlbumItem() { PlayCount = track.PlayCount, Name = track.Album, Artist = track.Artist, DateAdded = track.DateAdded };
					ret.Add(key, item);
				}
				item.Track.Add(track);
				if(track.ArtworkCount>0 && track.TrackNo==1) item.pid=track.PersistentID;
				// The album is marked as a compilation if any of its tracks is one.
				item.isCompilation |= track.isCompilation;
			}
			return ret;
		}
		public List<AudioItem> Track = new List<AudioItem>();
	}
	[Serializable]
	public class ArtistItem
	{
		public class Collection:Dictionary<string,ArtistItem>
		{ }
		public string Name { get; set; }
		public int PlayCount { get; set; }
		public int Tracks { get; set; }
		/// <summary>
		/// Groups tracks by their exact Artist string, counting tracks and summing play counts.
		/// </summary>
		public static Collection Create(IEnumerable<AudioItem> source)
		{
			var ret = new Collection();
			foreach (var track in source)
			{
				if (ret.ContainsKey(track.Artist))
				{
					var artist = ret[track.Artist];
					artist.PlayCount += track.PlayCount;
					artist.Tracks += 1;
				}
				else
				{
					ret[track.Artist] = new ArtistItem() { PlayCount = track.PlayCount, Tracks = 1, Name = track.Artist };
				}
			}
			return ret;
		}
	}
}
