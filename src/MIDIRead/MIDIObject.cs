using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace MIDIRead {
	/// <summary>
	/// A Standard MIDI File (format 0 or 1, ticks per quarter note) read into its track chunks. Note
	/// times are in microseconds from the start of the song and follow every tempo change (FF 51) in
	/// the file, at 500000 µs a quarter note before the first.
	/// </summary>
	public class MIDIObject {
		public const long DEFAULT_TEMPO = 500000;

		public MIDITrack[] tracks;

		public MIDIObject(string path) {
			byte[] data = File.ReadAllBytes(path);
			int division = data[12] << 8 | data[13];
			List<long[]> tempos = new List<long[]>(); //tick, microseconds a quarter note
			List<List<long[]>> trackKeys = new List<List<long[]>>(); //tick, key of each note-on
			int at = 8 + BigEndian(data, 4);
			while(at + 8 <= data.Length) {
				int end = at + 8 + BigEndian(data, at + 4);
				bool isTrack = Encoding.ASCII.GetString(data, at, 4) == "MTrk";
				at += 8;
				if(isTrack) {
					trackKeys.Add(ReadTrack(data, at, end, tempos));
				}
				at = end;
			}
			tempos = tempos.OrderBy(t => t[0]).ToList();
			tracks = trackKeys.Select(keys => new MIDITrack { notes = keys.Select(k => new MIDINote { time = Microseconds(k[0], tempos, division), note = new Note { type = (NoteType)(k[1] % 12) } }).ToArray() }).ToArray();
		}

		//Reads one track chunk's events: its note-ons with a velocity above 0, and its tempo changes
		//into tempos. Running status, meta and sysex events are handled.
		static List<long[]> ReadTrack(byte[] data, int at, int end, List<long[]> tempos) {
			List<long[]> keys = new List<long[]>();
			long tick = 0;
			int status = 0;
			while(at < end) {
				tick += ReadVariableLength(data, ref at);
				int first = data[at];
				if(first == 0xFF) {
					int type = data[at + 1];
					at += 2;
					int length = (int)ReadVariableLength(data, ref at);
					if(type == 0x51) {
						tempos.Add(new long[] { tick, data[at] << 16 | data[at + 1] << 8 | data[at + 2] });
					}
					at += length;
					continue;
				}
				if(first == 0xF0 || first == 0xF7) {
					at++;
					int length = (int)ReadVariableLength(data, ref at);
					at += length;
					continue;
				}
				if(first >= 0x80) {
					status = first;
					at++;
				}
				if((status & 0xF0) == 0x90 && data[at + 1] > 0) {
					keys.Add(new long[] { tick, data[at] });
				}
				//Program change and channel pressure have one data byte, the others two
				at += (status & 0xE0) == 0xC0 ? 1 : 2;
			}
			return keys;
		}

		static long Microseconds(long tick, List<long[]> tempos, int division) {
			long microseconds = 0;
			long lastTick = 0;
			long tempo = DEFAULT_TEMPO;
			foreach(long[] change in tempos) {
				if(change[0] >= tick) {
					break;
				}
				microseconds += (change[0] - lastTick) * tempo / division;
				lastTick = change[0];
				tempo = change[1];
			}
			return microseconds + (tick - lastTick) * tempo / division;
		}

		static long ReadVariableLength(byte[] data, ref int at) {
			long value = 0;
			byte b;
			do {
				b = data[at++];
				value = value << 7 | (b & 0x7F);
			} while((b & 0x80) != 0);
			return value;
		}

		static int BigEndian(byte[] data, int at) {
			return data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3];
		}
	}
}
