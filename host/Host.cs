//The start: does the engine's and the menu's part for the scene "Main". It sets the chosen track,
//builds the scene's objects, runs its frames of 1/60 s of game time with the timed input lines
//(`<seconds> <what>`) and prints a line whenever what is shown changes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public class Host {
	public const int FRAMES_PER_SECOND = 60;

	public Main main;
	public List<string> lines = new List<string>();
	private HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

	public void Run(string trackId, TextReader moves) {
		Static.songName = trackId;
		List<string[]> input = new List<string[]>();
		string line;
		while((line = moves.ReadLine()) != null) {
			if(line.Trim() != string.Empty) {
				input.Add(line.Trim().Split(' ', 2));
			}
		}
		//The frame in which each input line is applied: the first at or after its time
		int[] frames = input.Select(move => (int)Math.Ceiling(double.Parse(move[0], CultureInfo.InvariantCulture) * FRAMES_PER_SECOND - 1e-6)).ToArray();
		int lastFrame = (frames.Length > 0 ? frames.Max() : 0) + FRAMES_PER_SECOND;
		Time.deltaTime = Time.smoothDeltaTime = 1.0f / FRAMES_PER_SECOND;
		BuildScene();
		string shown = null;
		int next = 0;
		for(int frame = 0; frame <= lastFrame; frame++) {
			Time.time = (float)frame / FRAMES_PER_SECOND;
			for(; next < input.Count && frames[next] <= frame; next++) {
				Apply(input[next][1]);
			}
			RunFrame();
			Input.keysDown.Clear();
			GUI.clicked = GUI.typed = null;
			string state = string.Join(" | ", GUI.shown.Append(main.energyBar.text).Append(main.hqeffect.renderer.material.mainTexture?.name).Append(main.player.GetComponent<tk2dAnimatedSprite>().currentClip).Append(main.debugtext.text));
			if(state != shown) {
				Print(Time.time.ToString("0.000", CultureInfo.InvariantCulture) + " | " + state);
				shown = state;
			}
			string level = Application.levelToLoad;
			Application.levelToLoad = null;
			if(level == "Main") {
				BuildScene();
			} else if(level != null) {
				break;
			}
		}
	}

	void Apply(string move) {
		string[] what = move.Split(' ', 2);
		KeyCode key;
		if(what[0] == "note") {
			main.PlayNote(what[1]);
		} else if(what[0] == "click") {
			GUI.clicked = what[1];
		} else if(what[0] == "type") {
			GUI.typed = what[1];
		} else if(Enum.TryParse(what[0], out key)) {
			Input.keysDown.Add(key);
		} else {
			Print("Unknown move: " + move);
		}
	}

	//The scene "Main": its objects, with Main's fields pointing at them
	void BuildScene() {
		foreach(Object gameObject in Object.FindObjectsOfType(typeof(GameObject))) {
			Object.Destroy(gameObject);
		}
		GameObject background = new GameObject("background");
		background.AddComponent<Renderer>();
		GameObject camera = new GameObject("Main Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<LayerController>().layers = new GameObject[] { background };
		GameObject player = new GameObject("player");
		player.AddComponent<tk2dAnimatedSprite>();
		player.AddComponent<GhostScript>().enabled = false;
		GameObject game = new GameObject("game");
		main = game.AddComponent<Main>();
		main.loader = game.AddComponent<TrackLoader>();
		game.AddComponent<AudioSource>();
		main.player = player;
		main.background = background;
		main.hqeffect = new GameObject("hqeffect");
		main.hqeffect.AddComponent<Renderer>();
		main.musicholder = new GameObject("musicholder");
		main.debugtext = new GameObject("debugtext").AddComponent<GUIText>();
		main.combocounter = new GameObject("combocounter").AddComponent<GUIText>();
		main.energyBar = new GameObject("energyBar").AddComponent<GUIText>();
		foreach(FieldInfo field in typeof(Main).GetFields().Where(f => f.FieldType == typeof(Texture2D))) {
			field.SetValue(main, new Texture2D(1, 1) { name = field.Name });
		}
	}

	//Start once, then Update, OnRenderObject and OnGUI on every enabled behaviour, as Unity does
	void RunFrame() {
		MonoBehaviour[] behaviours = Object.FindObjectsOfType(typeof(MonoBehaviour)).Cast<MonoBehaviour>().Where(b => b.enabled).ToArray();
		foreach(MonoBehaviour behaviour in behaviours.Where(started.Add)) {
			Call(behaviour, "Start");
		}
		GUI.shown.Clear();
		foreach(string method in new string[] { "Update", "OnRenderObject", "OnGUI" }) {
			foreach(MonoBehaviour behaviour in behaviours) {
				Call(behaviour, method);
			}
		}
	}

	//An exception from a script is printed and the frames go on, as Unity logs it
	void Call(MonoBehaviour behaviour, string method) {
		try {
			behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
		}
		catch(TargetInvocationException e) {
			Print(e.InnerException.ToString());
		}
	}

	void Print(string line) {
		lines.Add(line);
		Console.WriteLine(line);
	}
}
