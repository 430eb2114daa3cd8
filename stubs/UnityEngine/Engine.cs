//Stand-in of the Unity engine's API (UnityEngine.dll): time, input, GUI, screen, log, level loading
//and WWW, with only the members that the game and its host call. The host sets the time, the keys
//and the GUI's clicks and typing for one frame; the GUI draws nothing and keeps what it shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine {
	public static class Time {
		public static float deltaTime;
		public static float smoothDeltaTime;
		public static float time;
	}

	public static class Input {
		public static List<KeyCode> keysDown = new List<KeyCode>();

		public static bool GetKeyDown(KeyCode key) {
			return keysDown.Contains(key);
		}
	}

	public static class GUI {
		//The button text or texture name that is clicked, and the text that is typed, in this frame
		public static string clicked;
		public static string typed;
		//The labels and text fields shown in this frame
		public static List<string> shown = new List<string>();

		public static void DrawTexture(Rect position, Texture image) {
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) {
		}

		public static void Box(Rect position, Texture image) {
		}

		public static void Box(Rect position, Texture image, GUIStyle style) {
		}

		public static void Label(Rect position, string text) {
			shown.Add(text);
		}

		public static bool Button(Rect position, string text) {
			return text == clicked;
		}

		public static bool Button(Rect position, Texture image, GUIStyle style) {
			return image.name == clicked;
		}

		public static string TextField(Rect position, string text, int maxLength) {
			if(typed != null) {
				text = typed.Length > maxLength ? typed.Substring(0, maxLength) : typed;
			}
			shown.Add(text);
			return text;
		}
	}

	public static class Screen {
		public static int width = 1280;
		public static int height = 720;
	}

	public static class SystemInfo {
		public static string deviceModel = "Stand-in";
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}
	}

	public static class Application {
		//The level that LoadLevel asked for, until the host loads it
		public static string levelToLoad;

		public static void LoadLevel(string name) {
			levelToLoad = name;
		}
	}

	public class WWWForm {
		internal Dictionary<string, string> fields = new Dictionary<string, string>();

		public void AddField(string fieldName, string value) {
			fields[fieldName] = value;
		}
	}

	//Finishes before the constructor returns
	public class WWW {
		public bool isDone = true;
		public string error;
		public string text;
		public AudioClip audioClip;

		//Reads a file:// URL; a WAV file gives a clip of the length that its header gives
		public WWW(string url) {
			try {
				audioClip = ReadWav(File.ReadAllBytes(new Uri(url).LocalPath));
				if(audioClip == null) {
					error = "Not a WAV file: " + url;
				}
			}
			catch(Exception e) {
				error = e.Message;
			}
		}

		//Posts the form over HTTP
		public WWW(string url, WWWForm form) {
			try {
				HttpResponseMessage response = new HttpClient().PostAsync(url, new FormUrlEncodedContent(form.fields)).Result;
				text = response.Content.ReadAsStringAsync().Result;
				if(!response.IsSuccessStatusCode) {
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch(Exception e) {
				error = e.GetBaseException().Message;
			}
		}

		//The length is the data chunk's size over the fmt chunk's byte rate
		static AudioClip ReadWav(byte[] data) {
			if(data.Length < 12 || Encoding.ASCII.GetString(data, 0, 4) != "RIFF" || Encoding.ASCII.GetString(data, 8, 4) != "WAVE") {
				return null;
			}
			int byteRate = 0;
			int at = 12;
			while(at + 8 <= data.Length) {
				string id = Encoding.ASCII.GetString(data, at, 4);
				int size = BitConverter.ToInt32(data, at + 4);
				if(id == "fmt " && size >= 12) {
					byteRate = BitConverter.ToInt32(data, at + 16);
				}
				if(id == "data" && byteRate > 0) {
					return new AudioClip { length = (float)size / byteRate };
				}
				at += 8 + size + (size & 1);
			}
			return null;
		}
	}
}
