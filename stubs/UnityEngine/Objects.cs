//Stand-in of the Unity engine's API (UnityEngine.dll): the scene's objects, their components and
//the assets that Resources.Load finds, with only the members that the game and its host call.
//Nothing is drawn and no sound is played.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public class Object {
		//The objects of the scene; assets from Resources.Load are not among them
		internal static List<GameObject> scene = new List<GameObject>();
		public string name;

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			// Only a GameObject can be copied here; Unity's Instantiate also takes a component or
			// an asset.
			GameObject source = (GameObject)original;
			GameObject copy = new GameObject(source.name + "(Clone)");
			copy.components.Clear();
			foreach(Component component in source.components) {
				Component clone = (Component)component.MemberwiseClone();
				clone.gameObject = copy;
				copy.components.Add(clone);
			}
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		public static void Destroy(Object obj) {
			// Removes the object from the scene at once, and does nothing for a component; Unity
			// destroys after the current frame's updates and can destroy a single component.
			scene.Remove(obj as GameObject);
		}

		public static Object[] FindObjectsOfType(Type type) {
			return scene.SelectMany(g => g.components.Cast<Object>().Prepend(g)).Where(type.IsInstanceOfType).ToArray();
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();

		public GameObject(string name) : this(name, true) {
		}

		internal GameObject(string name, bool inScene) {
			this.name = name;
			AddComponent(typeof(Transform));
			if(inScene) {
				scene.Add(this);
			}
		}

		public Transform transform {
			get { return GetComponent<Transform>(); }
		}

		public Renderer renderer {
			get { return GetComponent<Renderer>(); }
		}

		public T GetComponent<T>() where T : Component {
			return components.OfType<T>().FirstOrDefault();
		}

		public Component GetComponent(string type) {
			return components.FirstOrDefault(c => c.GetType().Name == type);
		}

		public Component AddComponent(Type type) {
			Component component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string type) {
			return AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("UnityEngine." + type) ?? a.GetType(type)).First(t => t != null));
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public Transform transform {
			get { return gameObject.transform; }
		}

		public AudioSource audio {
			get { return GetComponent<AudioSource>(); }
		}

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		//Runs the coroutine to its end at once
		public void StartCoroutine(System.Collections.IEnumerator routine) {
			while(routine.MoveNext()) {
			}
		}
	}

	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation;

		public void Translate(float x, float y, float z) {
			position = new Vector3(position.x + x, position.y + y, position.z + z);
		}
	}

	public class Renderer : Component {
		public Material material = new Material();
	}

	public class Material : Object {
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		public Vector2 mainTextureOffset;

		public Texture mainTexture {
			get { return textures.GetValueOrDefault("_MainTex"); }
		}

		public void SetTexture(string propertyName, Texture texture) {
			textures[propertyName] = texture;
		}
	}

	public class Camera : Behaviour {
		public Color backgroundColor;

		public static Camera main {
			// The first camera in the scene, whatever its tag; Unity gives the enabled camera
			// tagged MainCamera.
			get { return (Camera)FindObjectsOfType(typeof(Camera)).FirstOrDefault(); }
		}

		public static Camera mainCamera {
			get { return main; }
		}
	}

	public class GUIText : Behaviour {
		public string text;
	}

	public class Texture : Object {
	}

	public class Texture2D : Texture {
		public Texture2D(int width, int height) {
		}
	}

	public class AudioClip : Object {
		public float length;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1.0f;
		float playingUntil = -1;

		//Playing from Play() until the clip's length has passed on Time.time, or until Stop()
		public bool isPlaying {
			get { return Time.time < playingUntil; }
		}

		public void Play() {
			if(clip != null) {
				playingUntil = Time.time + clip.length;
			}
		}

		public void Stop() {
			playingUntil = -1;
		}
	}

	public static class Resources {
		//The file of that name in the Resources folder beside the program: .prefab gives a GameObject,
		//.png a Texture2D, no file null
		public static Object Load(string path) {
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			if(File.Exists(file + ".prefab")) {
				return new GameObject(path, false);
			}
			if(File.Exists(file + ".png")) {
				return new Texture2D(1, 1) { name = path };
			}
			return null;
		}
	}
}
