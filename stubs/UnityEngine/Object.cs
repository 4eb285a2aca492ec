// Stand-in for the engine's object model: objects, game objects, components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public enum HideFlags { None }

	public class SerializeField : Attribute {
	}

	public class ExecuteInEditMode : Attribute {
	}

	public class Object {
		internal bool destroyed;

		public virtual string name { get; set; }

		public HideFlags hideFlags;

		public static implicit operator bool (Object o) {
			return !ReferenceEquals (o, null) && !o.destroyed;
		}

		public static bool operator == (Object a, Object b) {
			if (!a || !b)
				return !a && !b;
			return ReferenceEquals (a, b);
		}

		public static bool operator != (Object a, Object b) {
			return !(a == b);
		}

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			var map = new Dictionary<Object, Object> ();
			// The cast throws for anything but a GameObject, while Unity also accepts a Component,
			// clones its whole object and returns the cloned component.
			GameObject go = CloneTree (((GameObject)original), map);
			foreach (Object copy in map.Values) {
				if (copy is Component)
					Remap (copy, map);
			}
			go.transform.position = position;
			go.transform.rotation = rotation;
			Engine.AwakeTree (go);
			return go;
		}

		static GameObject CloneTree (GameObject source, Dictionary<Object, Object> map) {
			var t = (Transform)source.transform.Copy ();
			t.parentTransform = null;
			t.children = new List<Transform> ();
			var go = new GameObject (source.name, t);
			go.tag = source.tag;
			go.active = source.active;
			go.hideFlags = source.hideFlags;
			map [source] = go;
			map [source.transform] = t;
			foreach (Component c in source.components) {
				if (c != source.transform) {
					Component copy = c.Copy ();
					go.components.Add (copy);
					map [c] = copy;
				}
			}
			foreach (Transform child in source.transform.children)
				CloneTree (child.gameObject, map).transform.SetParent (t, false);
			return go;
		}

		// References into the copied hierarchy are pointed at the copies.
		static void Remap (Object copy, Dictionary<Object, Object> map) {
			for (Type type = copy.GetType (); type != typeof(Object); type = type.BaseType) {
				foreach (FieldInfo f in type.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object value = f.GetValue (copy);
					if (value is Object o && map.TryGetValue (o, out Object mapped)) {
						f.SetValue (copy, mapped);
					} else if (value is Object[] array) {
						var remapped = (Object[])array.Clone ();
						for (int i = 0; i < array.Length; i++) {
							if (array [i] is Object item && map.TryGetValue (item, out Object m))
								remapped [i] = m;
						}
						f.SetValue (copy, remapped);
					}
				}
			}
		}

		public static void Destroy (Object obj, float t = 0) {
			Engine.DestroyLater (obj, t);
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component> ();
		internal bool active = true;
		internal bool inScene = true;

		/// <summary>
		/// Any string is accepted, and FindGameObjectsWithTag gives an empty array for an unknown
		/// tag; Unity throws for a tag not defined in its tag list.
		/// </summary>
		public string tag = "Untagged";

		public GameObject () : this ("New Game Object") {
		}

		public GameObject (string name, params Type[] types) : this (name, Array.IndexOf (types, typeof(RectTransform)) >= 0 ? new RectTransform () : new Transform ()) {
			foreach (Type type in types) {
				if (type != typeof(RectTransform))
					AddComponent (type);
			}
		}

		internal GameObject (string name, Transform t) {
			this.name = name;
			t.gameObject = this;
			components.Add (t);
			Engine.objects.Add (this);
		}

		public Transform transform {
			get { return (Transform)components [0]; }
		}

		public bool activeSelf {
			get { return active; }
		}

		public bool activeInHierarchy {
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive (bool value) {
			if (active == value)
				return;
			active = value;
			if (value)
				Engine.AwakeTree (this);
			else
				Engine.StopInactive ();
		}

		public T GetComponent<T> () {
			foreach (Component c in components) {
				if (c is T t)
					return t;
			}
			return default(T);
		}

		public T AddComponent<T> () where T : Component {
			return (T)AddComponent (typeof(T));
		}

		public Component AddComponent (Type type) {
			var c = (Component)Activator.CreateInstance (type);
			c.gameObject = this;
			components.Add (c);
			Engine.AwakeTree (this);
			return c;
		}

		public static GameObject[] FindGameObjectsWithTag (string tag) {
			return Engine.objects.FindAll (go => go.inScene && go.tag == tag && go.activeInHierarchy).ToArray ();
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public Transform transform {
			get { return gameObject.transform; }
		}

		public override string name {
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T> () {
			return gameObject.GetComponent<T> ();
		}

		internal virtual Component Copy () {
			// MemberwiseClone copies every field, private and non-serialized ones too, and the
			// copy shares any list, dictionary or other reference with the original; Unity copies
			// only serialized fields, giving each list its own copy.
			return (Component)MemberwiseClone ();
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal float resumeAt;
		internal int frame;
		internal bool endOfFrame;
	}

	public class YieldInstruction {
	}

	public class WaitForSeconds : YieldInstruction {
		internal float seconds;

		public WaitForSeconds (float seconds) {
			this.seconds = seconds;
		}
	}

	public class WaitForEndOfFrame : YieldInstruction {
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;

		public Coroutine StartCoroutine (IEnumerator routine) {
			return Engine.StartCoroutine (this, routine);
		}

		public Coroutine StartCoroutine (string methodName) {
			return StartCoroutine ((IEnumerator)Engine.Call (this, methodName));
		}

		public void Invoke (string methodName, float time) {
			Engine.Invoke (this, methodName, time);
		}

		public static void print (object message) {
			Debug.Log (message);
		}

		internal override Component Copy () {
			var copy = (MonoBehaviour)base.Copy ();
			copy.awoken = copy.started = false;
			return copy;
		}
	}

	public class Transform : Component {
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform> ();

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return parentTransform; }
			set { SetParent (value); }
		}

		public void SetParent (Transform p, bool worldPositionStays = true) {
			Vector3 pos = position;
			Quaternion rot = rotation;
			parentTransform?.children.Remove (this);
			parentTransform = p;
			p?.children.Add (this);
			// Only position and rotation are kept; Unity also adjusts localScale so that the world
			// scale stays.
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
			}
		}

		public Vector3 lossyScale {
			get { return parentTransform == null ? localScale : Vector3.Scale (parentTransform.lossyScale, localScale); }
		}

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * Vector3.Scale (parentTransform.lossyScale, localPosition); }
			set {
				if (parentTransform == null) {
					localPosition = value;
				} else {
					Vector3 p = Quaternion.Inverse (parentTransform.rotation) * (value - parentTransform.position);
					Vector3 s = parentTransform.lossyScale;
					localPosition = new Vector3 (p.x / s.x, p.y / s.y, p.z / s.z);
				}
			}
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse (parentTransform.rotation) * value; }
		}

		public Vector3 up {
			get { return rotation * Vector3.up; }
		}

		public void RotateAround (Vector3 point, Vector3 axis, float angle) {
			Quaternion q = Quaternion.AngleAxis (angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public int childCount {
			get { return children.Count; }
		}

		public Transform GetChild (int index) {
			return children [index];
		}
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta;
		public Vector2 anchoredPosition;
	}

	public static class Resources {
		public static Object[] FindObjectsOfTypeAll (Type type) {
			var found = new List<Object> ();
			// Only GameObjects and their components are found, never a Texture2D, Material or
			// other asset, which Unity's call also returns.
			foreach (GameObject go in Engine.objects) {
				if (type.IsInstanceOfType (go))
					found.Add (go);
				found.AddRange (go.components.FindAll (type.IsInstanceOfType));
			}
			return found.ToArray ();
		}
	}
}
