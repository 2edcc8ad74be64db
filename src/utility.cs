/*
 * Wraps iTunes COM calls. convertTrack polls a conversion once a second and returns its single
 * result track or null. GetPersistentID builds the 16-hex-digit ID that GetTrack parses.
 */
using System;
using iTunesLib;
using System.Security.Cryptography;
using System.Threading;


namespace iTunesUtils
{
	static class Utility
	{
		private static IITFileOrCDTrack convertTrack(iTunesApp itunes, ref object track)
		{
			var os=itunes.ConvertTrack2(ref track);
			Console.Write("  Convert");
			while (os != null && os.InProgress)
			{
				Console.Write("."); 
				Thread.Sleep(1000);
			}
			Console.WriteLine();
			if (os == null||os.Tracks==null||os.Tracks.Count!=1) return null;
			return os.Tracks[1] as IITFileOrCDTrack;
		}
		public static string GetPersistentID(this IITTrack track,iTunesApp app)
		{
			object ot=track;
			int high = app.get_ITObjectPersistentIDHigh(ref ot);
			int low = app.get_ITObjectPersistentIDLow(ref ot);
			// Uppercase and zero-padded, so high 10 and low 11 give "0000000A0000000B".
			string high_str = high.ToString("X8");
			string low_str = low.ToString("X8");
			return high_str + low_str;
		}
	}
}
