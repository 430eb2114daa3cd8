//One track of the track list: its MIDI track, its music and screw files, and whether it is an AGF track.
public class Trackinfo {
	public string id;
	public string name;
	public string midifile;
	public int tracknumber;
	public string musicfile;
	public string screwfile = string.Empty;
	public bool useAGF;
}
