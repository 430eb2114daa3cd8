using UnityEngine;
using System.Collections.Generic;
using System.IO;

//Reads the track list and starts the chosen track in Main, on the same object.
public class TrackLoader : MonoBehaviour {
	public List<Trackinfo> tracks = new List<Trackinfo>();

	/// <summary>
	/// One track a line: id;name;midifile;tracknumber;musicfile;screwfile;agf. Blank lines, comments
	/// and lines without seven fields are skipped.
	/// </summary>
	void Start() {
		try {
			foreach(string line in File.ReadAllLines("/sdcard/PPTracks/tracks.txt")) {
				string[] fields = line.Split(';');
				if(line.StartsWith("//") || fields.Length != 7) {
					continue;
				}
				Trackinfo track = new Trackinfo();
				track.id = fields[0];
				track.name = fields[1];
				track.midifile = fields[2];
				track.tracknumber = int.Parse(fields[3]);
				track.musicfile = fields[4];
				track.screwfile = fields[5];
				track.useAGF = fields[6].ToLower() == "true";
				tracks.Add(track);
			}
		}
		catch(IOException) {
			Debug.Log("No track list found.");
		}
	}

	public void PlayTrack(Trackinfo track) {
		GetComponent<Main>().StartGame(track);
	}
}
