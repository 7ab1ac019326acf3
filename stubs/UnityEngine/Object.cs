// Stand-in for the Unity engine (it can't run here): objects, components and behaviours, with
// Instantiate cloning a hierarchy as Unity does. Only what the game and its start call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name;
		internal bool destroyed;

		/// <summary>
		/// Clones the GameObject with its children and components. Fields are copied, arrays as
		/// copies, and references into the cloned hierarchy point at the clones. The clone's
		/// behaviours get Awake during the call.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			// Every field is copied, private and non-serialized ones too, while Unity's
			// Instantiate copies only serialized fields.
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = Clone(((GameObject)original).transform, null, map).gameObject;
			root.name = original.name + "(Clone)";
			root.transform.position = position;
			root.transform.rotation = rotation;
			foreach (var pair in map)
				if (pair.Key is Component)
					CopyFields(pair.Key, pair.Value, map);
			foreach (var pair in map)
				if (pair.Value is MonoBehaviour b && b.gameObject.activeInHierarchy)
					b.Wake();
			return root;
		}

		static Transform Clone(Transform from, Transform parent, Dictionary<object, object> map) {
			var go = new GameObject(from.gameObject.name) { tag = from.gameObject.tag, activeSelf = from.gameObject.activeSelf };
			map[from.gameObject] = go;
			foreach (Component c in from.gameObject.components) {
				map[c] = c.GetType() == typeof(Transform) ? go.transform : go.Attach((Component)Activator.CreateInstance(c.GetType()));
			}
			go.transform.parent = parent;
			go.transform.localPosition = from.localPosition;
			go.transform.localRotation = from.localRotation;
			foreach (Transform child in from.children)
				Clone(child, go.transform, map);
			return go.transform;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map) {
			for (Type t = from.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(to, Map(f.GetValue(from), map));
		}

		static object Map(object value, Dictionary<object, object> map) {
			if (value is Array array) {
				var copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
					copy.SetValue(Map(copy.GetValue(i), map), i);
				return copy;
			}
			return value != null && map.TryGetValue(value, out object clone) ? clone : value;
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public bool activeSelf = true;
		public Transform transform;
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name) {
			this.name = name;
			transform = Attach(new Transform());
			EngineLoop.Objects.Add(this);
		}

		public bool activeInHierarchy {
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// Only the flag changes. Unity also runs OnEnable or OnDisable here, and Awake on a first
		/// activation. This stub leaves that Awake to the next EngineLoop.Advance.
		/// </summary>
		public void SetActive(bool value) {
			activeSelf = value;
		}

		/// <summary>Adds a component; a RectTransform takes the Transform's place.</summary>
		internal T Attach<T>(T c) where T : Component {
			c.gameObject = this;
			components.Add(c);
			if (c is RectTransform rect) {
				components.Remove(transform);
				transform = rect;
			}
			return c;
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = Attach(new T());
			// While a scene is loading, Awake is held back until the scene is complete, while
			// Unity calls Awake from AddComponent at once on an active object.
			if (c is MonoBehaviour b && !EngineLoop.loading && activeInHierarchy)
				b.Wake();
			return c;
		}

		public T GetComponent<T>() where T : class {
			foreach (Component c in components)
				if (c is T found)
					return found;
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag) {
			foreach (GameObject go in EngineLoop.Objects)
				if (go.tag == tag && go.activeInHierarchy)
					return go;
			return null;
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public Transform transform {
			get { return gameObject.transform; }
		}

		public T GetComponent<T>() where T : class {
			return gameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component {
	}

	public class MonoBehaviour : Behaviour {
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		internal bool awoken;
		internal bool started;

		/// <summary>Calls Awake, Start, FixedUpdate or Update, private ones too, where the class has it.</summary>
		internal void Send(string message) {
			if (!messages.TryGetValue((GetType(), message), out MethodInfo method)) {
				for (Type t = GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
				messages[(GetType(), message)] = method;
			}
			method?.Invoke(this, null);
		}

		internal void Wake() {
			awoken = true;
			Send("Awake");
		}

		public void StartCoroutine(IEnumerator routine) {
			EngineLoop.StartCoroutine(this, routine);
		}
	}

	public class Transform : Component {
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent {
			get { return parentTransform; }
			set {
				// The local position stays as it was, so the world position moves with the new
				// parent. Unity's parent setter keeps the world position.
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		public int childCount {
			get { return children.Count; }
		}

		public Transform GetChild(int index) {
			return children[index];
		}

		/// <summary>Finds a descendant by a path of child names such as "a/b", inactive ones too.</summary>
		public Transform Find(string path) {
			Transform found = this;
			foreach (string part in path.Split('/')) {
				found = found.children.Find(c => c.gameObject.name == part);
				if (found == null)
					return null;
			}
			return found;
		}

		public Quaternion rotation {
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
		}

		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
			set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
		}

		public Vector3 localEulerAngles {
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value.x, value.y, value.z); }
		}

		public Vector3 forward {
			get { return rotation * new Vector3(0, 0, 1); }
		}

		public Vector3 right {
			get { return rotation * new Vector3(1, 0, 0); }
		}

		public void Rotate(float x, float y, float z) {
			localRotation = localRotation * Quaternion.Euler(x, y, z);
		}

		public Vector3 InverseTransformDirection(Vector3 direction) {
			return Quaternion.Inverse(rotation) * direction;
		}
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta;
	}
}
