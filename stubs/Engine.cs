// Stand-in of the Unity engine, not Unity itself: the host's side of it. It holds the scene and
// runs it in frames of a fixed 1/60 s of game time, in the engine's order: Start, bodies and
// contacts, Update, coroutines, then what was destroyed. Each line it prints starts with the game
// time and the object's name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		public const float step = 1f / 60;
		public static int frame;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<GameObject> doomed = new List<GameObject>();
		internal static List<Routine> routines = new List<Routine>();
		private static HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();
		private const BindingFlags anyField = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal class Routine {
			public MonoBehaviour owner;
			public IEnumerator body;
			public string name;
			public int resumeFrame;
		}

		/// <summary>
		/// Empties the scene and starts the clock again.
		/// </summary>
		public static void Clear() {
			objects.Clear();
			doomed.Clear();
			routines.Clear();
			contacts.Clear();
			Input.pressed.Clear();
			Input.down.Clear();
			frame = 0;
		}

		/// <summary>
		/// Takes an object and its children out of the scene, to be cloned by Instantiate.
		/// </summary>
		public static GameObject Prefab(GameObject g) {
			Unlist(g);
			return g;
		}

		/// <summary>
		/// The key reads as down in the next frame only.
		/// </summary>
		public static void Press(KeyCode key) {
			Input.pressed.Add(key);
		}

		public static void Frame() {
			frame++;
			Input.down = Input.pressed;
			Input.pressed = new HashSet<KeyCode>();
			foreach(MonoBehaviour b in Live<MonoBehaviour>()) {
				if(!b.started) {
					b.started = true;
					Call(b, "Start");
				}
			}
			Physics();
			foreach(MonoBehaviour b in Live<MonoBehaviour>()) {
				if(b.started) {
					Call(b, "Update");
				}
			}
			foreach(Routine r in routines.ToArray()) {
				if(r.resumeFrame <= frame && routines.Contains(r)) {
					Resume(r);
				}
			}
			foreach(GameObject g in doomed) {
				if(objects.Contains(g)) {
					Print(g, "destroyed");
					Unlist(g);
				}
			}
			doomed.Clear();
		}

		internal static void Print(Object o, string what) {
			Console.WriteLine("{0,7:0.00} {1}: {2}", frame * step, o == null ? "log" : o.name, what);
		}

		internal static float Share(ForceMode2D mode) {
			return mode == ForceMode2D.Impulse ? 1 : step;
		}

		internal static void Run(MonoBehaviour owner, IEnumerator body, string name = null) {
			Routine r = new Routine { owner = owner, body = body, name = name };
			routines.Add(r);
			Resume(r);
		}

		private static void Resume(Routine r) {
			if(!r.body.MoveNext()) {
				routines.Remove(r);
				return;
			}
			WaitForSeconds wait = r.body.Current as WaitForSeconds;
			r.resumeFrame = frame + (wait == null ? 1 : Math.Max(1, (int)Math.Round(wait.seconds / step)));
		}

		private static void Unlist(GameObject g) {
			objects.Remove(g);
			routines.RemoveAll(r => r.owner.gameObject == g);
			foreach(Transform child in g.transform.children) {
				Unlist(child.gameObject);
			}
		}

		/// <summary>
		/// The components of type T on active scene objects, enabled ones where T can be disabled.
		/// </summary>
		private static List<T> Live<T>() where T : Component {
			List<T> list = new List<T>();
			foreach(GameObject g in objects.ToArray()) {
				if(g.activeInHierarchy) {
					foreach(Component c in g.components) {
						if(c is T t && !(c is Behaviour b && !b.enabled)) {
							list.Add(t);
						}
					}
				}
			}
			return list;
		}

		private static void Physics() {
			foreach(Rigidbody2D body in Live<Rigidbody2D>()) {
				Vector3 p = body.transform.position;
				body.transform.position = new Vector3(p.x + body.velocity.x * step, p.y + body.velocity.y * step, p.z);
				body.angle += body.angularVelocity * step;
				float half = body.angle * MathF.PI / 360;
				body.transform.rotation = new Quaternion(0, 0, MathF.Sin(half), MathF.Cos(half));
			}
			List<BoxCollider2D> boxes = Live<BoxCollider2D>();
			HashSet<(BoxCollider2D, BoxCollider2D)> now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
			for(int i = 0; i < boxes.Count; i++) {
				for(int j = i + 1; j < boxes.Count; j++) {
					BoxCollider2D a = boxes[i];
					BoxCollider2D b = boxes[j];
					if(Overlap(a, b)) {
						now.Add((a, b));
						if(!contacts.Contains((a, b))) {
							Enter(a, b);
							Enter(b, a);
						}
					}
				}
			}
			contacts = now;
		}

		private static bool Overlap(BoxCollider2D a, BoxCollider2D b) {
			Vector3 p = a.transform.position;
			Vector3 q = b.transform.position;
			return a.enabled && b.enabled
				&& Math.Abs(p.x - q.x) * 2 < a.size.x + b.size.x
				&& Math.Abs(p.y - q.y) * 2 < a.size.y + b.size.y;
		}

		/// <summary>
		/// Tells the behaviours on self's object that other touched it.
		/// </summary>
		private static void Enter(BoxCollider2D self, BoxCollider2D other) {
			bool trigger = self.isTrigger || other.isTrigger;
			foreach(Component c in self.gameObject.components.ToArray()) {
				if(c is MonoBehaviour b) {
					if(trigger) {
						Call(b, "OnTriggerEnter2D", other);
					}
					else {
						Call(b, "OnCollisionEnter2D", new Collision2D { gameObject = other.gameObject });
					}
				}
			}
		}

		private static void Call(MonoBehaviour b, string method, params object[] args) {
			MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if(m != null) {
				m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
		}

		/// <summary>
		/// A copy of the object, its children and their components, all in the scene. References
		/// between them point at the copies; lists and other state start anew, as the class makes them.
		/// </summary>
		internal static GameObject Clone(GameObject original) {
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = Copy(original, map);
			foreach(KeyValuePair<Object, Object> pair in map) {
				if(pair.Key is Component) {
					for(Type t = pair.Key.GetType(); t != typeof(Object); t = t.BaseType) {
						foreach(FieldInfo f in t.GetFields(anyField)) {
							object v = f.GetValue(pair.Key);
							if(v is Object o && map.ContainsKey(o)) {
								f.SetValue(pair.Value, map[o]);
							}
							else if(v is Object || v is string || f.FieldType.IsValueType) {
								f.SetValue(pair.Value, v);
							}
						}
					}
				}
			}
			return copy;
		}

		private static GameObject Copy(GameObject g, Dictionary<Object, Object> map) {
			GameObject c = new GameObject(g.name);
			c.tag = g.tag;
			c.active = g.active;
			map[g] = c;
			map[g.transform] = c.transform;
			foreach(Component k in g.components) {
				if(k != g.transform) {
					Component n = (Component)Activator.CreateInstance(k.GetType());
					n.gameObject = c;
					c.components.Add(n);
					map[k] = n;
				}
			}
			foreach(Transform t in g.transform.children) {
				Copy(t.gameObject, map).transform.parent = c.transform;
			}
			return c;
		}
	}
}
