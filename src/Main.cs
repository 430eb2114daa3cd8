/*
 * Runs one play session of a rhythm game. It reads cheat and latency settings from a config file,
 * loads a MIDI track's notes with the matching audio, scrolls note objects and clouds toward the
 * player, and grades key presses against each note's time. All game time is in microseconds in
 * currenttime. It starts at -40 s, and Update does nothing until StartGame sets it to minus the
 * latency. When the music stops it is set to -50 s, which halts Update and makes OnGUI show the
 * results. Notes move from plannedobjects to respondobjects once they come within display_offset,
 * and hits and misses feed score, combo and power. Power reaching zero ends the game.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using MIDIRead;

public class Main : MonoBehaviour {
	/// <summary>
	/// Resource names of the hit-quality textures, loaded by HitEffect during play and by the
	/// results screen in OnGUI.
	/// </summary>
	public const string SPRITE_NONE = "hq_none";
	public const string SPRITE_BAD = "hq_bad";
	public const string SPRITE_GOOD = "hq_good";
	public const string SPRITE_GREAT = "hq_great";
	public const string SPRITE_PERFECT = "hq_perfect";

	//Object coordinates
	public const float OBJECT_DEFAULT_ROTATION_X = 90.0f;
	public const float OBJECT_DEFAULT_ROTATION_Y = 180.0f;
	public const float OBJECT_DEFAULT_ROTATION_Z = 0.0f;
	/// <summary>
	/// Y position given to every ground object spawned in Update; clouds use the note-height
	/// formula instead.
	/// </summary>
	public const float OBJECT_HEIGHT = 0.0f;

	//Power settings
	public const int POWER_DEFAULT = 50;
	/// <summary>
	/// ChangePower clamps power into 0..POWER_MAX, and the energy bar shows it as 49 marks.
	/// </summary>
	public const int POWER_MAX = 100;
	/// <summary>
	/// A good hit leaves power unchanged; only great and perfect hits raise it.
	/// </summary>
	public const int POWER_GAIN_PER_HIT = 0;
	public const int POWER_GAIN_PER_GREAT = 2;
	public const int POWER_GAIN_PER_PERFECT = 4;
	/// <summary>
	/// From the default of 50, five misses in a row with no gains bring power to 0, and ChangePower
	/// then ends the game.
	/// </summary>
	public const int POWER_LOSS_PER_MISS = 10;

	//Misc settings
	public const float NOTE_HEIGHT_C = 4.049f;
	/// <summary>
	/// Cloud y is NOTE_HEIGHT_C plus this times a pitch step from 0 (C) to 6 (B); for B that is
	/// 4.049 + 6 * 0.247 = 5.531.
	/// </summary>
	public const float NOTE_HEIGHT_DIFFERENCE = 0.247f;
	public const long HITQUALITY_FADEOUT = 500000; //Fixed, in microseconds, not managed by gameTime

	//Cheat settings
	bool godmode = false;
	/// <summary>
	/// These flags, with godmode, are set only by LoadSetting from the config file; godmode or
	/// perfectplay hides score upload on the results screen.
	/// </summary>
	bool perfectplay = false;
	bool fpscounter = false;
	bool invisiblemode = false;
	bool cloudsonly = false;

	//Variables - Player config
	public string playerName = "<Enter your name>";

	//Variables - Decide settings
	private bool showGhost = true;
	/// <summary>
	/// Look-ahead in microseconds: a note is spawned once its time minus currenttime drops below 10
	/// s.
	/// </summary>
	private long display_offset = 10000000;
	/// <summary>
	/// Added to every spawn x so objects line up with the player at their note time.
	/// </summary>
	private float push_offset = 1.9f;

	//Action handling
	private string currentaction = "default";
	/// <summary>
	/// How long, in microseconds, a key sprite stays before Update resets it to the running
	/// animation (0.18 s).
	/// </summary>
	private long action_time = 180000;
	/// <summary>
	/// When not empty, Update uses it in place of the keyboard for one frame and then clears it.
	/// </summary>
	private string playedNote = string.Empty;

	//Response time in microseconds
	private long response_start = -130000;
	/// <summary>
	/// The windows nest around each note's time with exclusive bounds: within ±130 ms is good,
	/// within ±75 ms great and within ±30 ms perfect.
	/// </summary>
	private long great_start = -75000;
	private long perfect_start = -30000;
	private long perfect_end = 30000;
	private long great_end = 75000;
	private long response_end = 130000;

	//Variables - Terrain engine
	public float movementpersecond = 10;

	//Variables - Power
	public int currentpower = POWER_DEFAULT;

	/// <summary>
	/// Virtual screen size used by ConvertX and ConvertY, so a coordinate of 99 maps to the full
	/// screen dimension.
	/// </summary>
	private float width = 99;

	//Variables - Loading
	private Trackinfo track;
	public TrackLoader loader;

	//Variables - MIDI- & music-related
	private long currenttime = -40000000;
	private MIDIObject midi;
	private AudioSource musicplayer;
	/// <summary>
	/// Second source that plays alongside the music at volume 0; when screwSupport is set, a miss
	/// swaps the two volumes and the next hit swaps them back.
	/// </summary>
	private AudioSource screwplayer;

	//Keyboarding
	private tk2dAnimatedSprite anim;

	//GameObjects
	public GameObject player;
	public GameObject hqeffect;
	public GameObject musicholder;
	public GUIText debugtext;
	public GUIText combocounter;
	public GameObject background;
	public GUIText energyBar;

	//Bool variables
	bool initialized = false;

	//Counters
	private int combo = 0;
	public int longestcombo = 0;
	public long score = 0;

	/// <summary>
	/// One entry per note in the MIDI track, indexed by Scrollobject.number; entries stay none
	/// until the note is judged.
	/// </summary>
	public HitQuality[] notesHit;

	/// <summary>
	/// A value type, so a changed copy must be written back into its list, as Update does after
	/// marking a note handled.
	/// </summary>
	struct Scrollobject {
		public long time;
		public NoteType note;
		public bool handled;
		/// <summary>
		/// Position of the note in the MIDI track, used as the index into notesHit; it also keeps
		/// otherwise equal entries apart for List.Remove.
		/// </summary>
		public int number;

		public Scrollobject(long time, NoteType note, int number) {
			this.time = time;
			this.note = note;
			this.handled = false;
			this.number = number;
		}
	}

	public enum HitQuality {
		none, miss, good, great, perfect
	};

	public string fileName;
	public string songName;

	//Planned objects
	private int currentobject = 0;
	/// <summary>
	/// Every note of the track in MIDI order; currentobject indexes the next one to spawn.
	/// </summary>
	private List<Scrollobject> plannedobjects;
	/// <summary>
	/// Spawned notes waiting for judgement; only the entry at index 0 is judged each frame.
	/// </summary>
	private List<Scrollobject> respondobjects;
	private List<GameObject> objects;
	private List<GameObject> clouds;
	/// <summary>
	/// Objects lifted off the ground after an E hit; Update keeps moving them and never removes
	/// them.
	/// </summary>
	private List<GameObject> flyingbees;
	private Quaternion rotation;

	//Other variables
	private float actionstart;
	/// <summary>
	/// currenttime at the last HitEffect call; Update clears the hit sprite HITQUALITY_FADEOUT
	/// after it.
	/// </summary>
	private long hqeffectstart;

	//Other bools
	private bool name_initialized = false;
	private bool actionReset = false;
	private bool screwSupport = false;
	/// <summary>
	/// Set when the config supplies latency, so GetLatency returns that value instead of the device
	/// lookup.
	/// </summary>
	private bool definedLatency = false;
	private long latency = 0;

	private bool everybodyJump = false;

	//Texture resources
	public Texture2D replay;
	public Texture2D stop;
	public Texture2D scorebox;
	public Texture2D topRight;
	public Texture2D statScreen;
	public Texture2D scoreTexture;
	public Texture2D comboTexture;

	public GUIStyle pictureStyle;

	/// <summary>
	/// Reads the config line by line through LoadSetting; any exception, such as a missing file, is
	/// caught and only logged.
	/// </summary>
	void Start() {
		string configPath = "config.ini";
		// This assignment replaces the one above, so only the absolute path is ever opened.
		configPath = "/sdcard/PPTracks/config.ini";
		try {
			using FileStream f = new FileStream(configPath, FileMode.Open);
			using StreamReader r = new StreamReader(f);
			while(!r.EndOfStream) {
				LoadSetting(r.ReadLine());
			}
		}
		catch {
			Debug.Log("No config file found.");
		}
	}

	void OnApplicationQuit() {
		CloseMIDIKeyboard();
	}

	void OnDestroy() {
		CloseMIDIKeyboard();
	}

	void CloseMIDIKeyboard() {
		
	}

	/// <summary>
	/// Parses one key=value line; blank lines, lines starting with // and lines without = are
	/// skipped, and any exception leaves earlier settings as they were.
	/// </summary>
	void LoadSetting(string setting) {
		try {
			if(setting == string.Empty) {
				//Empty string, revert
				return;
			}
			if (setting.StartsWith ("//")) {
				//Comment, revert
				return;
			}
			if(!setting.Contains("=")) {
				//Invalid format, revert
				return;
			}
			// Only the first two pieces of the split are read, so "a=b=c" gives the value "b".
			string field = setting.Split (new string[] { "=" }, System.StringSplitOptions.None) [0];
			string value = setting.Split (new string[] { "=" }, System.StringSplitOptions.None) [1];

			bool boolvalue = false;
			// The value is compared case-insensitively; anything other than these five words gives
			// false.
			switch (value.ToLower ()) {
			case "true":
			case "yes":
			case "1":
			case "y":
			case "t":
				boolvalue = true;
				break;
			}

			// Keys are matched case-sensitively and unknown keys are ignored.
			switch (field) {
			case "godmode":
				godmode = boolvalue;
				break;
			case "perfectplay":
				perfectplay = boolvalue;
				break;
			case "fpscounter":
				fpscounter = boolvalue;
				break;
			case "invisiblemode":
				invisiblemode = boolvalue;
				break;
			case "cloudsonly":
				cloudsonly = boolvalue;
				break;
			case "everybodyjump":
				everybodyJump = boolvalue;
				break;
			case "latency" :
				// Parsed as microseconds; a non-numeric value throws here, is caught, and leaves
				// both latency and definedLatency unchanged.
				latency = System.Convert.ToInt64(value);
				definedLatency = true;
				Debug.Log ("Setting " + field + " set to " + latency);
				break;
			}
			// Logged for any truthy value, so an unknown key or latency=1 also logs as enabled.
			if(boolvalue) {
				Debug.Log("Setting " + field + " was enabled.");
			}
		}
		catch {
			//Dang! Invalid format for this setting :c
			return;
		}
	}

	/// <summary>
	/// One-time setup on the first render callback. It must run before StartGame, because LoadTrack
	/// adds to plannedobjects and StartGame plays animations through anim.
	/// </summary>
	void OnRenderObject() {
		if(!initialized) {
			initialized = true;
			pictureStyle = new GUIStyle();
			pictureStyle.stretchHeight = true;
			pictureStyle.stretchWidth = true;

			anim = (tk2dAnimatedSprite)player.GetComponent("tk2dAnimatedSprite");
			// LoadTrack replaces this with a component added to musicholder.
			musicplayer = new AudioSource();

			currenttime = -40000000;
			rotation = new Quaternion(0, 0, 0, 0);
			//Note: Objects are defaulted to 90, 180, 0
			//90 = tilted backwards
			//180 = flipped (horizontal)
			//0 = left
			rotation.eulerAngles = new Vector3(OBJECT_DEFAULT_ROTATION_X, OBJECT_DEFAULT_ROTATION_Y, OBJECT_DEFAULT_ROTATION_Z);

			plannedobjects = new List<Scrollobject>();
			objects = new List<GameObject>();
			clouds = new List<GameObject>();
			flyingbees = new List<GameObject>();
			respondobjects = new List<Scrollobject>();
			
			Trackinfo playingTrack = new Trackinfo();
			// The loop does not stop at a match, so the last track whose id equals Static.songName
			// wins; with no match a new Trackinfo is passed on.
			for(int i=0; i<loader.tracks.Count; i++) {
				if(loader.tracks[i].id == Static.songName) {
					playingTrack = loader.tracks[i];
				}
			}
			//Engage camera loop
			LayerController control = Camera.mainCamera.GetComponent<LayerController>();
			control.StartStopScolling(true);
			loader.PlayTrack(playingTrack);
		}
	}

	/// <summary>
	/// Maps externally supplied note names to the same action strings the keyboard produces. Input
	/// is ignored while the game clock is below -30 s.
	/// </summary>
	public void PlayNote(string note) {
		if(currenttime < -30000000) {
			return;
		}
		string playedNote = string.Empty;
		switch(note) {
		case "NoteA" :
			playedNote = "a";
			break;
		case "NoteB" :
			playedNote = "b";
			break;
		case "NoteC" :
			playedNote = "c";
			break;
		case "NoteD" :
			playedNote = "d";
			break;
		case "NoteE" :
			playedNote = "e";
			break;
		case "NoteF" :
			playedNote = "f";
			break;
		case "NoteG" :
			playedNote = "g";
			break;
		case "Note8" :
			playedNote = "csharp";
			break;
		case "Note9" :
			playedNote = "dsharp";
			break;
		case "Note10" :
			playedNote = "fsharp";
			break;
		case "Note11" :
			playedNote = "gsharp";
			break;
		case "Note12" :
			playedNote = "asharp";
			break;
		}
		// actionstart is reset only when the action changes, so repeating the same note does not
		// extend the sprite timer. An unknown name gives an empty action.
		if(currentaction != playedNote) {
			currentaction = playedNote;
			ChangeSprite(playedNote);
			actionstart = currenttime;
		}
	}

	void Update() {

		// Don't start the game until the offset has passed, or MIDI parsed beginning notes will screw
		// with the times
		if (currenttime > -30000000) {
			// Respond action
			List<Scrollobject> actionremove = new List<Scrollobject>();
			// Only the oldest waiting note is judged; later notes wait until it is hit or its
			// window passes.
			if(respondobjects.Count > 0) {
				Scrollobject firstResponse = respondobjects[0];
				// With a note at 5,000,000 the window is open from 4,870,000 to 5,130,000, with
				// both bounds exclusive.
				if(currenttime > firstResponse.time + response_start) {
					if(currenttime < (firstResponse.time + response_end)) {

						//Play keyboard
						bool fine = true;

						string expectedAction = string.Empty;
						// The strings here must match those set by PlayNote and the key layout
						// below, since hits compare them directly.
						switch(firstResponse.note) {
						case NoteType.A :
							expectedAction = "a";
							break;
						case NoteType.B :
							expectedAction = "b";
							break;
						case NoteType.C :
							expectedAction = "c";
							break;
						case NoteType.D :
							expectedAction = "d";
							break;
						case NoteType.E :
							expectedAction = "e";
							break;
						case NoteType.F :
							expectedAction = "f";
							break;
						case NoteType.G :
							expectedAction = "g";
							break;
						case NoteType.ASharp :
							expectedAction = "asharp";
							break;
						case NoteType.CSharp :
							expectedAction = "csharp";
							break;
						case NoteType.DSharp :
							expectedAction = "dsharp";
							break;
						case NoteType.FSharp :
							expectedAction = "fsharp";
							break;
						case NoteType.GSharp :
							expectedAction = "gsharp";
							break;
						}
						if(!firstResponse.handled && perfectplay) {
							// The midpoint of the perfect window is -30000 + 60000 / 2 = 0, so the
							// cheat presses the right key on the first frame after the note's
							// exact time.
							long current = perfect_start + ((perfect_end - perfect_start) / 2);
							if(currenttime > ( firstResponse.time + current) ) {
								currentaction = expectedAction;
								ChangeSprite (expectedAction);
								actionstart = currenttime;
							}
						}

						// A note type not listed above leaves expectedAction empty, so any action,
						// even none, counts as a hit as soon as the window opens.
						if (currentaction != expectedAction && expectedAction != string.Empty) {
							fine = false;
						}
						if(!firstResponse.handled && fine) {
							//Congratulations! You're the best!
							musicplayer.volume = 1.0f;
							screwplayer.volume = 0.0f;
							firstResponse.handled = true;
							// Writing back is needed because firstResponse is a copy; without it
							// the same note would be scored again on the next frame.
							respondobjects[0] = firstResponse;
							HitQuality hitquality = HitQuality.good;
							// Example: a press 40 ms late fails the ±30 ms perfect test but passes
							// the ±75 ms great test, giving great.
							if((currenttime > (firstResponse.time + great_start)) && (currenttime < (firstResponse.time + great_end))) {
								hitquality = HitQuality.great;
								if((currenttime > (firstResponse.time + perfect_start)) && (currenttime < (firstResponse.time + perfect_end))) {
									hitquality = HitQuality.perfect;
								}
							}
							notesHit[firstResponse.number] = hitquality;
							HitFeedback(hitquality);
							GainPower(hitquality);
							HitScore(hitquality);
							// Clearing the action means the same key must be pressed again for the
							// next note; actionReset still lets the sprite reset after
							// action_time.
							currentaction = "default";
							actionReset = true;

							//The bee thing goes down by E5
							if((firstResponse.note == NoteType.E) || (track.useAGF && (firstResponse.note == NoteType.F))) {
								// Spawned clones carry the prefab name, so this picks the first
								// ground object made from Object_E; AGF tracks spawn that prefab
								// for F notes.
								GameObject removal = null;
								for(int i=0; i<objects.Count; i++) {
									if((objects[i] != null) && (objects[i].name.Contains("Object_E"))) {
										removal = objects[i];
										break;
									}
								}
								if(removal != null) {
									objects.Remove(removal);
									flyingbees.Add(removal);
								}
							}
						}
					} else {
						// The window has passed: the note is dropped after this block, and it is a
						// miss if it was never hit.
						actionremove.Add(firstResponse);
						if(!firstResponse.handled ) {
							// In godmode a miss is still recorded and shown, but power, combo and
							// sprite are left alone.
							if(!godmode) {
								if(screwSupport) {
									screwplayer.volume = 100.0f;
									musicplayer.volume = 0.0f;
								}
								LosePower();
								ChangeSprite("wrong");
								notesHit[firstResponse.number] = HitQuality.miss;
								HitFeedback(HitQuality.miss);
								combo = 0;
								DisplayCombo(combo);
							} else {
								notesHit[firstResponse.number] = HitQuality.miss;
								HitFeedback(HitQuality.miss);
							}
						}
					}
				}
			}
			// Removal is deferred until after judging; List.Remove matches structs by value, and
			// number makes each entry distinct.
			for(int i=0; i<actionremove.Count; i++) {
				respondobjects.Remove(actionremove[i]);
			}

			//Action reset
			if(currentaction != "default" || actionReset) {
				// The sprite returns to running 180 ms after the last action change.
				if(currenttime > actionstart + action_time) {
					ChangeSprite("default");
					currentaction = "default";
					actionReset = false;
				}
			}

			// Keyboard layout
			string actionPerformed = string.Empty;
			// When several keys go down in one frame the later checks win, so the number-row
			// sharps override the letter keys.
			if(Input.GetKeyDown(KeyCode.U)) {
				actionPerformed = "b";
			}
			if(Input.GetKeyDown(KeyCode.Y)) {
				actionPerformed = "a";
			}
			if(Input.GetKeyDown(KeyCode.T)) {
				actionPerformed = "g";
			}
			if(Input.GetKeyDown(KeyCode.R)) {
				actionPerformed = "f";
			}
			if(Input.GetKeyDown(KeyCode.E)) {
				actionPerformed = "e";
			}
			if(Input.GetKeyDown(KeyCode.W)) {
				actionPerformed = "d";
			}
			if(Input.GetKeyDown(KeyCode.Q)) {
				actionPerformed = "c";
			}
			if(Input.GetKeyDown(KeyCode.Alpha7)) {
				actionPerformed = "asharp";
			}
			if(Input.GetKeyDown(KeyCode.Alpha6)) {
				actionPerformed = "gsharp";
			}
			if(Input.GetKeyDown(KeyCode.Alpha5)) {
				actionPerformed = "fsharp";
			}
			if(Input.GetKeyDown(KeyCode.Alpha3)) {
				actionPerformed = "dsharp";
			}
			if(Input.GetKeyDown(KeyCode.Alpha2)) {
				actionPerformed = "csharp";
			}
			// A note supplied through the field overrides the keyboard for this frame.
			if(playedNote != string.Empty) {
				actionPerformed = playedNote;
			}
			playedNote = string.Empty;

			// Pressing the key that is already current does nothing, so it neither restarts the
			// timer nor re-triggers the sprite.
			if(actionPerformed != string.Empty) {
				if(currentaction != actionPerformed) {
					currentaction = actionPerformed;
					ChangeSprite(actionPerformed);
					actionstart = currenttime;
				}
			}

			List<GameObject> removalList = new List<GameObject>();
			foreach(GameObject item in objects) {
				// Ground objects and clouds scroll left at movementpersecond units per second and
				// are destroyed once past x = -20.
				item.transform.Translate(-movementpersecond*Time.deltaTime, 0, 0);
				if(item.transform.position.x < -20f) {
					removalList.Add(item);
				}
			}
			foreach(GameObject item in clouds) {
				item.transform.Translate(-movementpersecond*Time.deltaTime, 0, 0);
				if(item.transform.position.x < -20f) {
					removalList.Add(item);
				}
			}
			// Lifted objects drift right at 50 and up at 5 units per second.
			foreach(GameObject item in flyingbees) {
				if(item != null) {
					item.transform.Translate(50f*Time.deltaTime, 5f*Time.deltaTime, 0);
				}
			}
			for(int i=0; i<removalList.Count; i++) {
				objects.Remove(removalList[i]);
				clouds.Remove(removalList[i]);
				Destroy(removalList[i]);
			}

			// At most one note is spawned per frame, in MIDI order.
			if(plannedobjects.Count > currentobject) {
				if(((plannedobjects[currentobject].time - currenttime)) < display_offset) {
					Object unloaded = null;
					Object unloaded_cloud = null;
					// Pitch step for cloud height: C is 0 up to B at 6, and each sharp shares the
					// step of the natural below it.
					int height = 0;
					if(track.useAGF == false) {
						switch(plannedobjects[currentobject].note) {
						case NoteType.B :
							unloaded = Resources.Load ("Object_B");
							unloaded_cloud = Resources.Load ("Cloud_B");
							height = 6;
							break;
						case NoteType.A :
							unloaded = Resources.Load ("Object_A");
							unloaded_cloud = Resources.Load ("Cloud_A");
							height = 5;
							break;
						case NoteType.G :
							unloaded = Resources.Load ("Object_G");
							unloaded_cloud = Resources.Load ("Cloud_G");
							height = 4;
							break;
						case NoteType.F :
							unloaded = Resources.Load ("Object_F");
							unloaded_cloud = Resources.Load ("Cloud_F");
							height = 3;
							break;
						case NoteType.E :
							unloaded = Resources.Load ("Object_E");
							unloaded_cloud = Resources.Load ("Cloud_E");
							height = 2;
							break;
						case NoteType.D :
							unloaded = Resources.Load ("Object_D");
							unloaded_cloud = Resources.Load ("Cloud_D");
							height = 1;
							break;
						case NoteType.C :
							unloaded = Resources.Load ("Object_C");
							unloaded_cloud = Resources.Load ("Cloud_C");
							height = 0;
							break;
						case NoteType.ASharp :
							unloaded = Resources.Load ("Object_ASharp");
							unloaded_cloud = Resources.Load ("Cloud_ASharp");
							height = 5;
							break;
						case NoteType.CSharp :
							unloaded = Resources.Load ("Object_CSharp");
							unloaded_cloud = Resources.Load ("Cloud_CSharp");
							height = 0;
							break;
						case NoteType.DSharp :
							unloaded = Resources.Load ("Object_DSharp");
							unloaded_cloud = Resources.Load ("Cloud_DSharp");
							height = 1;
							break;
						case NoteType.FSharp :
							unloaded = Resources.Load ("Object_FSharp");
							unloaded_cloud = Resources.Load ("Cloud_FSharp");
							height = 3;
							break;
						case NoteType.GSharp :
							unloaded = Resources.Load ("Object_GSharp");
							unloaded_cloud = Resources.Load ("Cloud_GSharp");
							height = 4;
							break;
						default:
							break;

						}
					} else {

						// On AGF tracks only A, G and F produce objects, reusing the C, D and E
						// ground prefabs; other notes spawn nothing.
						switch(plannedobjects[currentobject].note) {
						case NoteType.A :
							unloaded = Resources.Load ("Object_C");
							unloaded_cloud = Resources.Load ("Cloud_A");
							height = 5;
							break;
						case NoteType.G :
							unloaded = Resources.Load ("Object_D");
							unloaded_cloud = Resources.Load ("Cloud_G");
							height = 4;
							break;
						case NoteType.F :
							unloaded = Resources.Load ("Object_E");
							unloaded_cloud = Resources.Load ("Cloud_F");
							height = 3;
							break;
						default:
							break;
						}

					}
					// invisiblemode hides both objects and clouds, and cloudsonly hides only the
					// ground objects.
					if(unloaded != null && !invisiblemode && !cloudsonly) {
						// x is -10 plus the seconds until the note times speed, plus push_offset.
						// A note 10 s away at speed 10 starts at 91.9 and is at -8.1 at its note
						// time.
						objects.Add((GameObject)GameObject.Instantiate(unloaded, new Vector3(-10+((plannedobjects[currentobject].time-currenttime)/1000000f)*movementpersecond + push_offset, OBJECT_HEIGHT, 4.49f), rotation));
					}
					if(unloaded_cloud != null && !invisiblemode) {
						clouds.Add((GameObject)GameObject.Instantiate(unloaded_cloud, new Vector3(-10+((plannedobjects[currentobject].time-currenttime)/1000000f)*movementpersecond + push_offset, NOTE_HEIGHT_C+(NOTE_HEIGHT_DIFFERENCE*height), 4.48f), rotation));
					}
					// Added for judgement even when nothing was spawned, so hidden notes are still
					// scored.
					respondobjects.Add(plannedobjects[currentobject]);
					currentobject++;
				}
			}

			// Clears the hit sprite 0.5 s after the last HitEffect; since HitEffect(none) restamps
			// the time, this repeats every half second.
			if(currenttime > hqeffectstart + HITQUALITY_FADEOUT) {
				HitEffect(HitQuality.none);
			}

			// Jumps the clock to -50 s: Update's body stops running and OnGUI's results test
			// (below -40,000,001) becomes true.
			if(!musicplayer.isPlaying) {
				currenttime = -50000000; //End screen + score display
			}
			if(fpscounter) {
				// While the counter is on, the energy bar shows FPS, and ChangePower stops writing
				// to it.
				energyBar.text = "FPS: " + (1 / Time.smoothDeltaTime);
			}
			// Advances the clock by the frame time in whole microseconds, rounded down.
			currenttime = currenttime + (long)Mathf.Floor(Time.deltaTime*1000000);
		}
	}

	/// <summary>
	/// Resets a session for the given track. LoadTrack must run before the audio sources are used,
	/// because it creates them.
	/// </summary>
	public void StartGame(Trackinfo trackinfo) {
		if(musicplayer != null) {
			if(musicplayer.isPlaying) {
				musicplayer.Stop();
				screwplayer.Stop ();
			}
		}
		if(trackinfo.useAGF) {
			background.renderer.material.SetTexture("_MainTex",(Texture)Resources.Load("SkyBG_night"));
			Camera.main.backgroundColor = new Color(0.25f, 0.25f, 0.25f);
		}
		LoadTrack(trackinfo);
		track = trackinfo;
		ChangePower(POWER_DEFAULT);
		musicplayer.volume = 1.0f;
		musicplayer.Play();
		screwplayer.volume = 0.0f;
		screwplayer.Play ();
		// Starting at minus the latency makes the clock lag the audio. With a latency of 120000, a
		// note at time T is judged when the music is 0.12 s past T.
		currenttime = -1*GetLatency();
		combo = 0;
		longestcombo = 0;
		score = 0;
		string powerString = "Energy: ";
		for(int i=1; i<POWER_DEFAULT; i++) {
			if(currentpower > (i*2) - 1) {
				powerString = powerString + "I";
			} else {
				powerString = powerString + ":";
			}
		}
		energyBar.text = powerString;
		DisplayCombo(combo);
		anim.Play("Running");
	}

	/// <summary>
	/// Builds the note list from the chosen MIDI track, sizes notesHit to match, and loads the
	/// music and optional screw audio from the same folder.
	/// </summary>
	private void LoadTrack(Trackinfo trackinfo) {
		currenttime = -40000000;
		songName = trackinfo.name;
		midi = new MIDIObject("/sdcard/PPTracks/" + trackinfo.midifile);
		for(int i=0; i<midi.tracks[trackinfo.tracknumber].notes.Length; i++) {
			plannedobjects.Add(new Scrollobject(midi.tracks[trackinfo.tracknumber].notes[i].time, midi.tracks[trackinfo.tracknumber].notes[i].note.type, i));
		}
		notesHit = new HitQuality[midi.tracks[trackinfo.tracknumber].notes.Length];
		
		WWW www = null;
		WWW www2 = null;
		www = new WWW("file:///sdcard/PPTracks/" + trackinfo.musicfile);
		if(trackinfo.screwfile != string.Empty) {
			www2 = new WWW("file:///sdcard/PPTracks/" + trackinfo.screwfile);
		}
		// Polls every 50 ms on the calling thread, so the frame does not continue until each file
		// has finished loading.
		while(!www.isDone) {
			System.Threading.Thread.Sleep(50);
		}
		if(www2 != null) {
			while (!www2.isDone) {
				System.Threading.Thread.Sleep(50);
			}
			screwSupport = true;
		} else {
			screwSupport = false;
		}
		// Each call adds two new AudioSource components to musicholder.
		musicplayer = musicholder.AddComponent("AudioSource") as AudioSource;
		screwplayer = musicholder.AddComponent("AudioSource") as AudioSource; 
		musicplayer.clip = www.audioClip;
		if(www2 != null) {
			screwplayer.clip = www2.audioClip;
		}
	}

	/// <summary>
	/// Picks the player animation for an action string. Names a mode does not map leave the current
	/// animation playing.
	/// </summary>
	void ChangeSprite(string newsprite) {
		if(everybodyJump) {
			//If everybody jump is default, live with this if-else group
			switch(newsprite) {
			// In this mode every key action plays the same C animation.
			case "default" :
				anim.Play("Running");
				break;
			case "wrong" :
				// While showGhost is true a miss spawns a clone with GhostScript enabled; once
				// power hits zero, ChangePower turns it off and the wrong animation plays instead.
				if(showGhost) {
					GameObject ghostPlayer = (GameObject)GameObject.Instantiate(player, player.transform.position, new Quaternion());
					ghostPlayer.GetComponent<GhostScript>().enabled = true;
				} else {
					anim.Play ("wrong");
				}
				break;
			default :
				anim.Play ("C");
				break;
			}
		} else if(track.useAGF == false) {
			//Default - the good track
			switch(newsprite) {
			case "default" :
				anim.Play("Running");
				break;
			case "wrong" :
				if(showGhost) {
					GameObject ghostPlayer = (GameObject)GameObject.Instantiate(player, player.transform.position, new Quaternion());
					ghostPlayer.GetComponent<GhostScript>().enabled = true;
				} else {
					anim.Play ("wrong");
				}
				break;
			case "c" :
				anim.Play ("C");
				break;
			case "d" :
				anim.Play ("D");
				break;
			case "e" :
				anim.Play ("E");
				break;
			}
		} else {
			//Another track
			switch(newsprite) {
			case "default" :
				anim.Play("Running");
				break;
			case "wrong" :
				if(showGhost) {
					GameObject ghostPlayer = (GameObject)GameObject.Instantiate(player, player.transform.position, new Quaternion());
					ghostPlayer.GetComponent<GhostScript>().enabled = true;
				} else {
					anim.Play ("wrong");
				}
				break;
			// AGF tracks map A, G and F onto the animations used for C, D and E, matching the
			// prefabs they spawn.
			case "a" :
				anim.Play ("C");
				break;
			case "g" :
				anim.Play ("D");
				break;
			case "f" :
				anim.Play ("E");
				break;
			}
		}
	}

	/// <summary>
	/// Misses and none fall through unchanged; losses go through LosePower.
	/// </summary>
	public void GainPower(HitQuality hq) {
		switch (hq) {
		case HitQuality.good :
			ChangePower (currentpower + POWER_GAIN_PER_HIT);
			break;
		case HitQuality.great :
			ChangePower (currentpower + POWER_GAIN_PER_GREAT);
			break;
		case HitQuality.perfect :
			ChangePower (currentpower + POWER_GAIN_PER_PERFECT);
			break;
		}
	}

	public void LosePower() {
		ChangePower(currentpower - POWER_LOSS_PER_MISS);
	}

	/// <summary>
	/// Clamps to 0..POWER_MAX, redraws the bar and ends the game when power is 0; it runs for both
	/// gains and losses.
	/// </summary>
	public void ChangePower(int newpower) {
		currentpower = newpower;
		if (currentpower > POWER_MAX) {
			currentpower = POWER_MAX;
		}
		if (currentpower < 0) {
			currentpower = 0;
		}

		//Update graph
		string powerString = "Energy: ";
		for(int i=1; i<POWER_DEFAULT; i++) {
			if(currentpower > (i*2) - 1) {
				powerString = powerString + "I";
			} else {
				powerString = powerString + ":";
			}
		}
		if(!fpscounter) {
			energyBar.text = powerString;
		}

		//Lose game
		if(currentpower < 1) {
			// Disabling the ghost makes later misses play the plain wrong animation.
			showGhost = false;
			LoseGame ();
		}
	}

	/// <summary>
	/// Stopping the music also ends the session: the next Update sees it is not playing and moves
	/// the clock to the results state.
	/// </summary>
	public void LoseGame() {
		//Stop all action
		LayerController control = Camera.mainCamera.GetComponent<LayerController>();
		control.StartStopScolling(false);
		musicplayer.Stop();
		screwplayer.Stop ();
		debugtext.text = "GAME OVER";
	}

	private float ConvertX(float x) {
		// Example: ConvertX(20) on a 1280-pixel-wide screen is 20 / 99 * 1280, about 258.6.
		return x / width * Screen.width;
	}

	private float ConvertY(float Y) {
		// Divides by the same width field, so both axes use a 0..99 scale.
		return Y / width * Screen.height;
	}

	/// <summary>
	/// Draws the score and combo panel and the replay and stop buttons every frame; each button
	/// reloads a scene.
	/// </summary>
	void OnGUI() {
		GUI.DrawTexture(new Rect(ConvertX(0), ConvertY(0), ConvertX(20), ConvertY(20)), scorebox, ScaleMode.StretchToFill);
		GUI.DrawTexture(new Rect(ConvertX(90), ConvertY(0), ConvertX(10), ConvertY(22)), topRight, ScaleMode.StretchToFill);
		GUI.DrawTexture(new Rect(ConvertX(3), ConvertY(10), ConvertX(15), ConvertY(7)), scoreTexture, ScaleMode.StretchToFill);
		GUI.Label(new Rect(ConvertX(4), ConvertY(13), ConvertX(15), ConvertY(7)), score.ToString());
		GUI.DrawTexture(new Rect(ConvertX(3), ConvertY(25), ConvertX(15), ConvertY(7)), comboTexture);
		GUI.Label(new Rect(ConvertX(9), ConvertY(27), ConvertX(15), ConvertY(7)), combocounter.text);
			
		// Play screen
		if (GUI.Button(new Rect(ConvertX(92), ConvertY(0), ConvertX(10), ConvertY(10)), replay, pictureStyle)) {
			audio.Play();
			Application.LoadLevel("Main");
		}
		if(GUI.Button(new Rect(ConvertX(92), ConvertY(10), ConvertX(10), ConvertY(10)), stop, pictureStyle)) {
			audio.Play();
			Application.LoadLevel("Menu");
		}

		// Only the -50 s end state passes this test, not the -40 s value that LoadTrack and
		// OnRenderObject set.
		if(currenttime < -40000001) {
			int misses = 0;
			int goods = 0;
			int greats = 0;
			int perfects = 0;
			for(int i=0; i<notesHit.Length; i++) {
				if(notesHit[i] == HitQuality.miss) {
					misses++;
				}
				if(notesHit[i] == HitQuality.perfect) {
					perfects++;
				}
				if(notesHit[i] == HitQuality.great) {
					greats++;
				}
				if(notesHit[i] == HitQuality.good) {
					goods++;
				}
			}
			
			// Percentages of all notes, rounded; for example 12 misses out of 80 notes gives 15.
			float m = Mathf.Round((float)misses / notesHit.Length * 100);
			float g = Mathf.Round((float)goods / notesHit.Length * 100);
			float gr = Mathf.Round((float)greats / notesHit.Length * 100);
			float p = Mathf.Round((float)perfects / notesHit.Length * 100);
			float mc = Mathf.Round((float)longestcombo / notesHit.Length * 100);

			// Scrolling is stopped on every frame while the results are shown.
			LayerController control = Camera.mainCamera.GetComponent<LayerController>();
			control.StartStopScolling(false);
			GUI.Box(new Rect(ConvertX(20), ConvertY(15), ConvertX(70), ConvertY(50)), statScreen, pictureStyle);
			// The placeholder is set once per instance and whenever the field is emptied;
			// TextField limits the name to 25 characters.
			if(!name_initialized) {
				playerName = "<Enter your name>";
				name_initialized = true;
			}
			if(playerName == string.Empty) {
				playerName = "<Enter your name>";
			}
			playerName = GUI.TextField(new Rect(ConvertX(35), ConvertY(17), ConvertX(30), ConvertY(5)), playerName, 25);
			GUI.Label(new Rect(ConvertX(67), ConvertY(25), ConvertX(15), ConvertY(7)), "Score: " + score);
			GUI.Label(new Rect(ConvertX(67), ConvertY(32), ConvertX(15), ConvertY(7)), "Max combo: " + longestcombo + " (" + mc + "%)");
			GUI.Box(new Rect(ConvertX(25), ConvertY(25), ConvertX(8), ConvertY(9)), (Texture2D)Resources.Load(SPRITE_PERFECT));
			GUI.Label(new Rect(ConvertX(35), ConvertY(27), ConvertX(15), ConvertY(7)), perfects + " (" + p + "%)");
			GUI.Box(new Rect(ConvertX(45), ConvertY(25), ConvertX(8), ConvertY(9)), (Texture2D)Resources.Load(SPRITE_GREAT));
			GUI.Label(new Rect(ConvertX(55), ConvertY(27), ConvertX(15), ConvertY(7)), greats + " (" + gr + "%)");
			GUI.Box(new Rect(ConvertX(25), ConvertY(45), ConvertX(8), ConvertY(9)), (Texture2D)Resources.Load(SPRITE_GOOD));
			GUI.Label(new Rect(ConvertX(35), ConvertY(48), ConvertX(15), ConvertY(7)), goods + " (" + g + "%)");
			GUI.Box(new Rect(ConvertX(45), ConvertY(45), ConvertX(8), ConvertY(9)), (Texture2D)Resources.Load(SPRITE_BAD));
			GUI.Label(new Rect(ConvertX(55), ConvertY(48), ConvertX(15), ConvertY(7)), misses + " (" + m + "%)");
			bool cheated = false;

			if(godmode) {
				cheated = true;
			}
			if(perfectplay) {
				cheated = true;
			}

			// Only a session without godmode or perfectplay offers score upload.
			if(!cheated) {
				if(GUI.Button(new Rect(ConvertX(25), ConvertY(57), ConvertX(15), ConvertY(5)), "Submit and return")) {
					StartCoroutine(UnityScoreUploader.UploadScore(playerName, score, longestcombo, misses, songName));
					audio.Play();
					Application.LoadLevel("Menu");
				}
			} else {
				if(GUI.Button(new Rect(ConvertX(25), ConvertY(57), ConvertX(15), ConvertY(5)), "Return")) {
					audio.Play();
					Application.LoadLevel("Menu");
				}
			}
			if(GUI.Button(new Rect(ConvertX(43), ConvertY(57), ConvertX(10), ConvertY(5)), "Restart")) {
				audio.Play();
				Application.LoadLevel("Main");
			}
		}
	}

	public void HitFeedback(HitQuality hq) {
		HitEffect(hq);
	}

	/// <summary>
	/// A good hit scores at the current combo without raising it; great and perfect raise the combo
	/// first. Example: a perfect at combo 7 gives combo 8 and 9^(1/3) * 2000, about 4160 points.
	/// </summary>
	public void HitScore(HitQuality hq) {
		switch (hq) {
		case HitQuality.miss :
			//No reward
			break;
		case HitQuality.good :
			// At combo 0 a good hit is worth 1^(1/3) * 1000 = 1000.
			score = score + (long)(System.Math.Pow(combo+1, 1.0/3.0) * 1000);
			break;
		case HitQuality.great :
			combo++;
			score = score + (long)(System.Math.Pow(combo+1, 1.0/3.0) * 1500);
			break;
		case HitQuality.perfect :
			combo++;
			score = score + (long)(System.Math.Pow(combo+1, 1.0/3.0) * 2000);
			break;
		}
		if(longestcombo < combo) {
			longestcombo = combo;
		}
		DisplayCombo(combo);
	}

	/// <summary>
	/// Swaps the texture on hqeffect and stamps hqeffectstart, which starts the fade-out timer
	/// Update checks.
	/// </summary>
	public void HitEffect(HitQuality hq) {
		Texture resource = null;
		switch(hq) {
		case HitQuality.miss :
			resource = (Texture2D)Resources.Load(SPRITE_BAD);
			break;
		case HitQuality.good :
			resource = (Texture2D)Resources.Load(SPRITE_GOOD);
			break;
		case HitQuality.great :
			resource = (Texture2D)Resources.Load(SPRITE_GREAT);
			break;
		case HitQuality.perfect :
			resource = (Texture2D)Resources.Load(SPRITE_PERFECT);
			break;
		case HitQuality.none :
			resource = (Texture2D)Resources.Load(SPRITE_NONE);
			break;
		default:
			resource = (Texture2D)Resources.Load(SPRITE_NONE);
			break;
		}
		hqeffect.renderer.material.SetTexture("_MainTex", resource);
		hqeffectstart = currenttime;
	}

	public void DisplayCombo(int combo) {
		if(combo == 0) {
			combocounter.text = "0";
		} else {
			combocounter.text = combo.ToString();
		}
	}

	/// <summary>
	/// Returns the config latency if one was given; otherwise it looks up the lowercased device
	/// model in a few fixed entries, and any other model gets 0.
	/// </summary>
	public long GetLatency() {
		if(definedLatency) {
			return latency;
		}
		string device = SystemInfo.deviceModel.ToLower();
		switch (device) {
		case "asus transformer tf101":
			return 290000;
		case "htc htc desire":
			return 360000;
		case "unityeditor":
			return 120000;
		default:
			return 0;
		}
	}
}
