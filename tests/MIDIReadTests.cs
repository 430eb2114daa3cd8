using System.IO;
using System.Linq;
using MIDIRead;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MIDIReadTests {
	[Fact]
	public void NotesFollowTheTempoChangeAndSkipVelocityZero() {
		//480 ticks a quarter; the tempo track doubles the quarter note to 1 s at tick 960
		byte[] tempoTrack = { 0, 0xFF, 0x51, 3, 0x07, 0xA1, 0x20, 0x87, 0x40, 0xFF, 0x51, 3, 0x0F, 0x42, 0x40, 0, 0xFF, 0x2F, 0 };
		//C at 480, its velocity 0 note-on by running status at 960 with D, a program change and a sysex, F# at 1920
		byte[] noteTrack = { 0x83, 0x60, 0x90, 60, 100, 0x83, 0x60, 60, 0, 0, 62, 90, 0x83, 0x60, 0xC0, 5, 0, 0xF0, 2, 0x7E, 0xF7, 0x83, 0x60, 0x91, 66, 100, 0, 0xFF, 0x2F, 0 };
		File.WriteAllBytes("reader.mid", Song.Chunk("MThd", new byte[] { 0, 1, 0, 2, 1, 0xE0 }, true).Concat(Song.Chunk("MTrk", tempoTrack, true)).Concat(Song.Chunk("MTrk", noteTrack, true)).ToArray());

		MIDINote[] notes = new MIDIObject("reader.mid").tracks[1].notes;

		Assert.Equal(new long[] { 500000, 1000000, 3000000 }, notes.Select(n => n.time));
		Assert.Equal(new[] { NoteType.C, NoteType.D, NoteType.FSharp }, notes.Select(n => n.note.type));
	}
}
