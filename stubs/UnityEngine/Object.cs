// Stand-in for the Unity engine: objects, game objects, components and their lifecycle messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj)
		{
			if (obj) EngineLoop.destroyQueue.Add(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			// Passing a Transform removes it like any other component here, while Unity refuses to
			// destroy a Transform and logs an error.
			if (obj is GameObject go) go.DestroyNow();
			else if (obj is Component c) c.gameObject.RemoveComponent(c);
			else if (obj) obj.destroyed = true;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return Clone(original, go => { });
		}

		// The copy keeps its local placement under the new parent.
		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return Clone(original, go => go.transform.SetParent(parent, false));
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return Clone(original, go => { go.transform.position = position; go.transform.rotation = rotation; });
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return Clone(original, go => { go.transform.SetParent(parent, false); go.transform.position = position; go.transform.rotation = rotation; });
		}

		// Deep-copies a game object (or a component's game object) with its children and components; references
		// inside the copied tree are pointed at the copies, as Unity does. Awake/OnEnable run once it is placed.
		static T Clone<T>(T original, Action<GameObject> place) where T : Object
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original is Component comp ? comp.gameObject : original as GameObject;
			if (source == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.name = original.name + "(Clone)";
				return (T)copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject root = source.CopyTree(null, map);
			root.name = source.name + "(Clone)";
			foreach (Object o in map.Values)
			{
				if (o is Component c && !(c is Transform)) Remap(c, map);
			}
			root.transform.localPosition = source.transform.position;
			root.transform.localRotation = source.transform.rotation;
			place(root);
			root.Register();
			if (root.activeInHierarchy) root.HierarchyChanged(true);
			return (T)map[original];
		}

		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(c);
					// Only fields holding an Object or an array are pointed at the copies, while
					// Unity also redirects references held in serialized lists and nested
					// serializable classes.
					if (v is Object o && map.TryGetValue(o, out Object copy)) f.SetValue(c, copy);
					else if (v is Array a)
					{
						Array b = (Array)a.Clone();
						for (int i = 0; i < b.Length; i++)
						{
							if (b.GetValue(i) is Object e && map.TryGetValue(e, out Object ec)) b.SetValue(ec, i);
						}
						f.SetValue(c, b);
					}
				}
			}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return FindObjectsOfType<T>().FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return EngineLoop.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool inScene;
		bool active = true;

		/// <summary>
		/// Any string is accepted here, and a tag that is not defined simply finds nothing, while
		/// Unity throws for a tag the project does not define.
		/// </summary>
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			Init(name);
			Register();
		}

		GameObject(string name, bool unregistered) { Init(name); }

		void Init(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (value == active) return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) HierarchyChanged(!was);
		}

		// Sends Awake/OnEnable or OnDisable down the part of the tree whose active state changed.
		internal void HierarchyChanged(bool nowActive)
		{
			if (!inScene) return;
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
			{
				if (nowActive) b.Activate();
				else b.Deactivate();
			}
			foreach (Transform child in transform.children.ToArray())
			{
				if (child.gameObject.active) child.gameObject.HierarchyChanged(nowActive);
			}
		}

		internal void Register()
		{
			inScene = true;
			EngineLoop.objects.Add(this);
			foreach (Transform child in transform.children) child.gameObject.Register();
		}

		internal void Unregister()
		{
			inScene = false;
			EngineLoop.objects.Remove(this);
			foreach (Transform child in transform.children) child.gameObject.Unregister();
		}

		internal GameObject CopyTree(Transform parent, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(name, true);
			copy.tag = tag;
			copy.layer = layer;
			copy.active = active;
			map[this] = copy;
			map[transform] = copy.transform;
			copy.transform.Attach(parent);
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localRotation = transform.localRotation;
			copy.transform.localScale = transform.localScale;
			foreach (Component c in components)
			{
				if (c is Transform) continue;
				Component cc = c.CloneComponent();
				cc.gameObject = copy;
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in transform.children) child.gameObject.CopyTree(copy.transform, map);
			return copy;
		}

		internal void DestroyNow()
		{
			if (destroyed) return;
			if (activeInHierarchy) HierarchyChanged(false);
			transform.Attach(null);
			Unregister();
			MarkDestroyed();
		}

		void MarkDestroyed()
		{
			destroyed = true;
			foreach (Component c in components) { c.destroyed = true; EngineLoop.StopCoroutines(c); }
			foreach (Transform child in transform.children) child.gameObject.MarkDestroyed();
		}

		internal void RemoveComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour b && activeInHierarchy) b.Deactivate();
			components.Remove(c);
			c.destroyed = true;
			EngineLoop.StopCoroutines(c);
		}

		public T AddComponent<T>() where T : Component
		{
			T c = (T)Activator.CreateInstance(typeof(T), true);
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour b && activeInHierarchy && inScene) b.Activate();
			return c;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}

		void Collect<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy && inScene) return;
			found.AddRange(components.OfType<T>());
			foreach (Transform child in transform.children) child.gameObject.Collect(found, includeInactive);
		}

		public void SendMessage(string methodName, object value = null)
		{
			// When no component has the method, nothing happens here, while Unity's default
			// SendMessage logs an error.
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray()) b.Call(methodName, value);
		}

		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			foreach (GameObject g in EngineLoop.objects.ToArray())
			{
				if (!g.activeInHierarchy) continue;
				Transform t = g.transform;
				int i = path.Length - 1;
				while (i >= 0 && t != null && t.name == path[i]) { t = t.parent; i--; }
				if (i < 0 || (i == 0 && path[0] == "" && t == null)) return g;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return EngineLoop.objects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

		public T GetComponentInParent<T>()
		{
			// Inactive game objects are searched too, while Unity's GetComponentInParent without
			// includeInactive skips them.
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }

		internal virtual Component CloneComponent()
		{
			// Every field is copied here, private and non-serialized ones too, and lists and other
			// reference-type values are shared with the original. Unity copies only serialized
			// fields, gives the copy its own lists, and leaves the other fields at their initial
			// values.
			var c = (Component)MemberwiseClone();
			c.destroyed = false;
			return c;
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (value == isEnabled) return;
				isEnabled = value;
				if (this is MonoBehaviour b && b.awoken && gameObject.activeInHierarchy && gameObject.inScene) b.Call(value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal override Component CloneComponent()
		{
			var c = (MonoBehaviour)base.CloneComponent();
			c.awoken = false;
			c.started = false;
			return c;
		}

		internal void Activate()
		{
			if (!awoken) { awoken = true; Call("Awake"); }
			if (enabled && !destroyed) Call("OnEnable");
		}

		internal void Deactivate()
		{
			if (awoken && enabled) Call("OnDisable");
			EngineLoop.StopCoroutines(this);
		}

		// Calls a message method by name at any access level, as the engine does; a failing script is logged
		// and the frame goes on.
		internal void Call(string methodName, object arg = null)
		{
			MethodInfo m = Find(GetType(), methodName);
			if (m == null) return;
			try
			{
				m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
		}

		internal static MethodInfo Find(Type type, string methodName)
		{
			lock (methods)
			{
				if (methods.TryGetValue((type, methodName), out MethodInfo found)) return found;
				for (Type t = type; t != null && found == null; t = t.BaseType)
				{
					found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length <= 1 && !m.IsGenericMethod);
				}
				methods[(type, methodName)] = found;
				return found;
			}
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// Starts even when the game object is inactive, while Unity refuses to start a
			// coroutine there and logs an error.
			var co = new Coroutine { owner = this, routine = routine };
			EngineLoop.Step(co);
			return co;
		}
	}
}
