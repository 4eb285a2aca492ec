// Stand-in for the engine's player loop. The host (example/ or a test) builds a scene, calls
// Play and then Frame for each frame; messages, coroutines, invokes and destruction run here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public static class Engine {
		internal static List<GameObject> objects = new List<GameObject> ();
		static List<Coroutine> coroutines = new List<Coroutine> ();
		static List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)> ();
		static List<(Object target, float due)> doomed = new List<(Object, float)> ();
		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo> ();
		static bool playing;

		// Clears the scene, so that the next one starts afresh.
		public static void Reset () {
			foreach (GameObject go in objects.ToArray ())
				DestroyNow (go);
			coroutines.Clear ();
			invokes.Clear ();
			doomed.Clear ();
			playing = false;
			Time.timeScale = 1;
		}

		// Takes a hierarchy out of the scene: it is a prefab that only Instantiate copies.
		public static void Prefab (GameObject go) {
			go.inScene = false;
			foreach (Transform child in go.transform.children)
				Prefab (child.gameObject);
		}

		public static void Play () {
			playing = true;
			foreach (GameObject go in objects.ToArray ())
				AwakeTree (go);
		}

		/// <summary>
		/// Each frame sends only Start and Update to behaviours; Unity also sends LateUpdate and
		/// FixedUpdate and, on enabling, disabling and destroying, OnEnable, OnDisable and
		/// OnDestroy, none of which this loop sends.
		/// </summary>
		public static void Frame (float dt) {
			Time.frameCount++;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += dt;

			MonoBehaviour[] running = Behaviours ().ToArray ();
			foreach (MonoBehaviour b in running) {
				if (!b.started && b.gameObject.activeInHierarchy) {
					b.started = true;
					Call (b, "Start");
				}
			}
			foreach (MonoBehaviour b in running) {
				if (b && b.started && b.gameObject.activeInHierarchy)
					Call (b, "Update");
			}
			foreach (var i in invokes.ToArray ()) {
				if (i.due <= Time.time) {
					invokes.Remove (i);
					if (i.owner)
						Call (i.owner, i.method);
				}
			}
			foreach (Coroutine c in coroutines.ToArray ()) {
				if (!c.endOfFrame && c.frame < Time.frameCount && c.resumeAt <= Time.time)
					Resume (c);
			}
			foreach (Coroutine c in coroutines.ToArray ()) {
				if (c.endOfFrame)
					Resume (c);
			}
			foreach (var d in doomed.ToArray ()) {
				if (d.due <= Time.time) {
					doomed.Remove (d);
					DestroyNow (d.target);
				}
			}
		}

		// Sends a message such as OnApplicationFocus to every active behaviour that has it.
		public static void Send (string message, params object[] args) {
			foreach (MonoBehaviour b in Behaviours ().ToArray ())
				Call (b, message, args);
		}

		static IEnumerable<MonoBehaviour> Behaviours () {
			foreach (GameObject go in objects.ToArray ()) {
				if (go.inScene && go.activeInHierarchy) {
					foreach (Component c in go.components.ToArray ()) {
						if (c is MonoBehaviour b && b.enabled && b.awoken)
							yield return b;
					}
				}
			}
		}

		// Calls a method by name, private ones too; an exception is logged, as the engine does.
		internal static object Call (MonoBehaviour b, string name, params object[] args) {
			var key = (b.GetType (), name, args.Length);
			if (!methods.TryGetValue (key, out MethodInfo m)) {
				for (Type t = key.Item1; m == null && t != null; t = t.BaseType)
					m = t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault (x => x.Name == name && x.GetParameters ().Length == args.Length);
				methods [key] = m;
			}
			try {
				return m?.Invoke (b, args);
			} catch (TargetInvocationException e) {
				Debug.LogException (e.InnerException);
				return null;
			}
		}

		internal static void AwakeTree (GameObject go) {
			if (!playing || !go.inScene || !go.activeInHierarchy)
				return;
			foreach (Component c in go.components.ToArray ()) {
				if (c is MonoBehaviour b && !b.awoken) {
					b.awoken = true;
					Call (b, "Awake");
				}
			}
			foreach (Transform child in go.transform.children.ToArray ())
				AwakeTree (child.gameObject);
		}

		internal static void StopInactive () {
			coroutines.RemoveAll (c => !c.owner || !c.owner.gameObject.activeInHierarchy);
		}

		internal static Coroutine StartCoroutine (MonoBehaviour owner, IEnumerator routine) {
			var c = new Coroutine { owner = owner, routine = routine };
			Resume (c);
			return c;
		}

		static void Resume (Coroutine c) {
			coroutines.Remove (c);
			if (!c.owner || !c.owner.gameObject.activeInHierarchy)
				return;
			try {
				if (!c.routine.MoveNext ())
					return;
			} catch (Exception e) {
				Debug.LogException (e);
				return;
			}
			object y = c.routine.Current;
			c.frame = Time.frameCount;
			// Only WaitForSeconds and WaitForEndOfFrame are told apart here; any other yielded
			// value, a nested Coroutine or IEnumerator too, resumes on the next frame, whereas
			// Unity waits for a nested routine to finish.
			c.endOfFrame = y is WaitForEndOfFrame;
			c.resumeAt = y is WaitForSeconds w ? Time.time + w.seconds : 0;
			coroutines.Add (c);
		}

		internal static void Invoke (MonoBehaviour owner, string method, float time) {
			invokes.Add ((owner, method, Time.time + time));
		}

		internal static void DestroyLater (Object target, float t) {
			doomed.Add ((target, Time.time + t));
		}

		static void DestroyNow (Object target) {
			if (!target)
				return;
			target.destroyed = true;
			if (target is GameObject go) {
				foreach (Transform child in go.transform.children.ToArray ())
					DestroyNow (child.gameObject);
				go.transform.parent?.children.Remove (go.transform);
				foreach (Component c in go.components)
					c.destroyed = true;
				objects.Remove (go);
				StopInactive ();
			} else if (target is Component component) {
				component.gameObject.components.Remove (component);
			}
		}
	}

	public static class Time {
		public static float deltaTime;
		public static float time;
		public static float realtimeSinceStartup;
		public static float timeScale = 1;
		public static int frameCount;
	}

	public static class Application {
		/// <summary>
		/// A fixed relative path, where Unity gives a per-platform writable folder; OpenURL below
		/// only logs the link.
		/// </summary>
		public static string persistentDataPath = ".";
		public static string version = "1.0";
		public static int targetFrameRate;
		public static bool isEditor = false;

		public static void OpenURL (string url) {
			Debug.Log ("OpenURL: " + url);
		}
	}

	public static class Screen {
		public static int width = 1080;
		public static int height = 1920;

		public static void SetResolution (int width, int height, bool fullscreen) {
			// The new size applies at once here and the fields can also be assigned directly; in
			// Unity Screen.width and height are read-only and a resolution change shows only after
			// the current frame.
			Screen.width = width;
			Screen.height = height;
			Debug.Log ("SetResolution: " + width + "x" + height);
		}
	}

	public static class Debug {
		public static void Log (object message) {
			Console.WriteLine (message);
		}

		public static void LogWarning (object message) {
			Console.WriteLine ("Warning: " + message);
		}

		public static void LogException (Exception e) {
			Console.WriteLine ("Exception: " + e);
		}
	}
}
