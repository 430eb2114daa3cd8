namespace MIDIRead {
	public enum NoteType {
		C, CSharp, D, DSharp, E, F, FSharp, G, GSharp, A, ASharp, B
	}

	//A track chunk's notes, one for each note-on with a velocity above 0, in file order
	public class MIDITrack {
		public MIDINote[] notes;
	}

	public class MIDINote {
		//Microseconds from the start of the song
		public long time;
		public Note note;
	}

	public class Note {
		//The key number mod 12
		public NoteType type;
	}
}
