// Stand-in of the Unity engine, not Unity itself: only the part of its API that this game's scripts
// call, so that they build and run here. Engine.cs drives the frames; nothing is drawn or played,
// and what a player would see or hear prints one line instead.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public virtual string name { get; set; }

		/// <summary>
		/// Clones a GameObject with its children and components into the scene.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject copy = Engine.Clone((GameObject)original);
			copy.name = original.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			Engine.Print(copy, "made");
			return copy;
		}

		/// <summary>
		/// Removes a GameObject and its children at the end of the frame.
		/// </summary>
		public static void Destroy(Object obj) {
			Engine.doomed.Add((GameObject)obj);
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public Transform transform;
		internal bool active = true;
		internal List<Component> components = new List<Component>();

		/// <summary>
		/// A new object stands in the scene, active.
		/// </summary>
		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy {
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }

		public static GameObject Find(string name) {
			foreach(GameObject g in Engine.objects) {
				if(g.name == name && g.activeInHierarchy) {
					return g;
				}
			}
			return null;
		}

		public void SetActive(bool value) {
			if(active != value) {
				active = value;
				Engine.Print(this, value ? "shown" : "hidden");
			}
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : Component {
			foreach(Component c in components) {
				if(c is T t) {
					return t;
				}
			}
			return null;
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		/// <summary>
		/// Runs the routine to its first yield now, then on from the frame that its wait ends.
		/// </summary>
		public void StartCoroutine(IEnumerator routine) {
			Engine.Run(this, routine);
		}

		/// <summary>
		/// Runs this script's method of that name as a routine.
		/// </summary>
		public void StartCoroutine(string methodName) {
			Engine.Run(this, (IEnumerator)GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null), methodName);
		}

		/// <summary>
		/// Stops this script's routines that were started by that name.
		/// </summary>
		public void StopCoroutine(string methodName) {
			Engine.routines.RemoveAll(r => r.owner == this && r.name == methodName);
		}
	}

	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation = new Quaternion(0, 0, 0, 1);
		internal List<Transform> children = new List<Transform>();
		private Transform _parent;

		public Transform parent {
			get { return _parent; }
			set {
				_parent = value;
				value.children.Add(this);
			}
		}
	}

	public struct Vector2 {
		public float x;
		public float y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static implicit operator Vector3(Vector2 v) {
			return new Vector3(v.x, v.y, 0);
		}

		public override string ToString() {
			return string.Format("({0:0.0}, {1:0.0})", x, y);
		}
	}

	public struct Vector3 {
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Quaternion {
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}
	}

	public struct Color {
		public static readonly Color green = new Color(0, 1, 0, 1);
		public static readonly Color red = new Color(1, 0, 0, 1);
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public override string ToString() {
			return string.Format("RGBA({0}, {1}, {2}, {3})", r, g, b, a);
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Engine.Print(null, "" + message);
		}
	}

	public static class Random {
		private static System.Random rng = new System.Random();

		/// <summary>
		/// From min up to but not including max.
		/// </summary>
		public static int Range(int min, int max) {
			return rng.Next(min, max);
		}

		public static float Range(float min, float max) {
			return min + (float)rng.NextDouble() * (max - min);
		}
	}

	public enum KeyCode {
		Alpha1 = 49,
		Alpha2,
		Alpha3,
		Alpha4,
		Alpha5
	}

	public static class Input {
		internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> down = new HashSet<KeyCode>();

		/// <summary>
		/// True in the one frame after the host pressed the key.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) {
			return down.Contains(key);
		}
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	public class AudioClip : Object {
	}

	public class Sprite : Object {
	}

	public class AudioSource : Component {
		public void PlayOneShot(AudioClip clip) {
			Engine.Print(this, "sound " + clip.name);
		}
	}

	public class ParticleSystem : Component {
		public void Play() {
			Engine.Print(this, "particles played");
		}
	}

	public class SpriteRenderer : Component {
		private Sprite _sprite;
		private Color _color = new Color(1, 1, 1, 1);

		public Sprite sprite {
			get { return _sprite; }
			set {
				_sprite = value;
				Engine.Print(this, "sprite " + value.name);
			}
		}

		public Color color {
			get { return _color; }
			set {
				_color = value;
				Engine.Print(this, "colour " + value);
			}
		}
	}

	public class Collider2D : Behaviour {
		public bool isTrigger;
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1, 1);
	}

	public class Collision2D {
		public GameObject gameObject;
	}

	public enum ForceMode2D {
		Force,
		Impulse
	}

	/// <summary>
	/// A body of mass and inertia 1 with no gravity: velocity moves it each frame.
	/// </summary>
	public class Rigidbody2D : Component {
		public Vector2 velocity;
		public float angularVelocity;
		internal float angle;

		public void AddForce(Vector2 force, ForceMode2D mode) {
			velocity.x += force.x * Engine.Share(mode);
			velocity.y += force.y * Engine.Share(mode);
			Engine.Print(this, "thrown " + force);
		}

		public void AddTorque(float torque, ForceMode2D mode) {
			angularVelocity += torque * Engine.Share(mode);
		}
	}
}

namespace UnityEngine.UI {
	public class Text : Component {
		private string _text;

		public string text {
			get { return _text; }
			set {
				_text = value;
				Engine.Print(this, "text \"" + value + "\"");
			}
		}
	}

	public class Image : Component {
		private Sprite _sprite;

		public Sprite sprite {
			get { return _sprite; }
			set {
				_sprite = value;
				Engine.Print(this, "sprite " + value.name);
			}
		}
	}
}
