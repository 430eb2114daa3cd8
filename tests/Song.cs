using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

//Writes a small track into /sdcard/PPTracks and plays it through the host.
public static class Song {
	public const string DIR = "/sdcard/PPTracks/";

	//notes: pairs of a time in ms and a key. The music, t.wav, and the screw file, s.wav, end one
	//second after the last note.
	public static Host Play(string moves, int[] notes, string config = "", string tracks = "t;Song;t.mid;1;t.wav;;false") {
		Directory.CreateDirectory(DIR);
		File.WriteAllText(DIR + "config.ini", config);
		File.WriteAllText(DIR + "tracks.txt", tracks);
		File.WriteAllBytes(DIR + "t.mid", Midi(notes));
		File.WriteAllBytes(DIR + "t.wav", Wav(notes[notes.Length - 2] + 1000));
		File.WriteAllBytes(DIR + "s.wav", Wav(notes[notes.Length - 2] + 1000));
		Host host = new Host();
		host.Run("t", new StringReader(moves));
		return host;
	}

	//The names of the objects that the game cloned into the scene
	public static string[] Clones() {
		return UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.GameObject)).Select(o => o.name).Where(name => name.EndsWith("(Clone)")).OrderBy(name => name).ToArray();
	}

	//Format 1: an empty tempo track, then the notes' track. 500 ticks a quarter note at the default
	//tempo make a tick one millisecond; each note ends 10 ms later by a running-status note-on of
	//velocity 0.
	static byte[] Midi(int[] notes) {
		List<byte> events = new List<byte>();
		int last = 0;
		for(int i=0; i<notes.Length; i+=2) {
			int delta = notes[i] - last;
			events.AddRange(new byte[] { (byte)(0x80 | delta >> 14), (byte)(0x80 | delta >> 7 & 0x7F), (byte)(delta & 0x7F), 0x90, (byte)notes[i+1], 100, 10, (byte)notes[i+1], 0 });
			last = notes[i] + 10;
		}
		byte[] end = { 0, 0xFF, 0x2F, 0 };
		return Encoding.ASCII.GetBytes("MThd").Concat(new byte[] { 0, 0, 0, 6, 0, 1, 0, 2, 0x01, 0xF4 }).Concat(Chunk("MTrk", end, true)).Concat(Chunk("MTrk", events.Concat(end).ToArray(), true)).ToArray();
	}

	//Silence, 8-bit mono at 1000 bytes a second
	static byte[] Wav(int ms) {
		byte[] format = { 1, 0, 1, 0, 0xE8, 3, 0, 0, 0xE8, 3, 0, 0, 1, 0, 8, 0 };
		return Chunk("RIFF", Encoding.ASCII.GetBytes("WAVE").Concat(Chunk("fmt ", format, false)).Concat(Chunk("data", Enumerable.Repeat((byte)0x80, ms).ToArray(), false)).ToArray(), false);
	}

	public static byte[] Chunk(string id, byte[] data, bool bigEndian) {
		byte[] size = System.BitConverter.GetBytes(data.Length);
		return Encoding.ASCII.GetBytes(id).Concat(bigEndian ? size.Reverse() : size).Concat(data).ToArray();
	}
}
