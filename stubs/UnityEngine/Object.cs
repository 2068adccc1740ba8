// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId = 1;
		internal bool m_destroyed;
		readonly int m_id = s_nextId++;
		string m_name;

		// A component's name is its game object's, as in Unity.
		public string name
		{
			get { return this is Component ? ((Component)this).gameObject.name : m_name ?? string.Empty; }
			set { if (this is Component) ((Component)this).gameObject.name = value; else m_name = value; }
		}
		public int GetInstanceID() { return m_id; }

		static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return this == o as Object; }
		public override int GetHashCode() { return m_id; }

		// As in Unity, destruction waits for the end of the frame; the object stays usable until then.
		public static void Destroy(Object o) { Player.DestroyLater(o); }
		public static void DestroyImmediate(Object o) { Player.DestroyNow(o); }
		// Only scene objects are destroyed by a level load; assets need nothing.
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o is Component ? ((Component)o).gameObject : o as GameObject;
			if (go != null)
				go.m_dontDestroy = true;
		}

		public static Object Instantiate(Object o)
		{
			GameObject go = o as GameObject;
			if (go != null)
				return go.CloneTree(null);
			Component c = o as Component;
			if (c != null)
				return c.gameObject.CloneTree(null).GetComponent(c.GetType());
			// The memberwise copy also copies the readonly m_id, so the copy reports the source's
			// instance ID and hash code, where Unity gives every copy a new ID.
			Object copy = o.CloneAsset();
			copy.name = o.name + "(Clone)";
			return copy;
		}

		public static Object Instantiate(Object o, Vector3 position, Quaternion rotation)
		{
			Object copy = Instantiate(o);
			Transform t = copy is GameObject ? ((GameObject)copy).transform : ((Component)copy).transform;
			t.position = position;
			t.rotation = rotation;
			return copy;
		}

		// Assets copy themselves member by member; scene objects override nothing here.
		internal virtual Object CloneAsset() { return (Object)MemberwiseClone(); }
	}

	public enum PrimitiveType { Quad }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_isAsset;
		internal bool m_dontDestroy;
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components)
				AddComponent(t);
		}
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_isAsset = asset;
			m_components.Add(new Transform());
			m_components[0].m_gameObject = this;
			if (!asset)
				Player.s_objects.Add(this);
		}

		public Transform transform { get { return (Transform)m_components[0]; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public bool activeInHierarchy {
			get {
				Transform p = transform.parent;
				return m_activeSelf && ((object)p == null || p.gameObject.activeInHierarchy);
			}
		}
		// Unity 4's obsolete flag: reads the state in the hierarchy, writes this object only.
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			m_activeSelf = value;
			Player.OnActiveChanged(this, was);
		}
		public void SetActiveRecursively(bool value)
		{
			bool was = activeInHierarchy;
			SetActiveTree(transform, value);
			Player.OnActiveChanged(this, was);
		}
		static void SetActiveTree(Transform t, bool value)
		{
			t.gameObject.m_activeSelf = value;
			foreach (Transform c in t.m_children)
				SetActiveTree(c, value);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			// A TextMesh draws through a MeshRenderer that Unity adds with it.
			if (c is TextMesh && GetComponent<MeshRenderer>() == null)
				AddComponent(typeof(MeshRenderer));
			// A MeshCollider takes the mesh of the object's MeshFilter, as in Unity.
			if (c is MeshCollider && GetComponent<MeshFilter>() != null)
				((MeshCollider)c).sharedMesh = GetComponent<MeshFilter>().sharedMesh;
			Player.OnComponentAdded(c);
			return c;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (type.IsInstanceOfType(c) && !c.m_destroyed)
					return c;
			return null;
		}
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> list = new List<T>();
			// Inactive children are searched too. Unity's overload without includeInactive skips
			// components on inactive objects.
			Collect(transform, list);
			return list.ToArray();
		}
		static void Collect<T>(Transform t, List<T> list) where T : Component
		{
			foreach (Component c in t.gameObject.m_components)
				if (c is T && !c.m_destroyed)
					list.Add((T)c);
			foreach (Transform ch in t.m_children)
				Collect(ch, list);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject o in Player.s_objects)
				if (o.name == name && o.activeInHierarchy)
					return o;
			return null;
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject o = new GameObject(type.ToString());
			o.AddComponent<MeshFilter>().sharedMesh = Mesh.Quad();
			o.AddComponent<MeshRenderer>();
			o.AddComponent<MeshCollider>();
			return o;
		}

		internal GameObject CloneTree(Transform parent)
		{
			// An object marked as an asset gets "(Clone)" even below the root copy here, while
			// Unity renames only the root and leaves children's names as they were.
			GameObject o = new GameObject(m_isAsset || parent == null ? name + "(Clone)" : name);
			o.layer = layer;
			o.tag = tag;
			o.m_activeSelf = m_activeSelf;
			Transform t = o.transform, src = transform;
			t.m_localPosition = src.m_localPosition;
			t.m_localRotation = src.m_localRotation;
			t.m_localScale = src.m_localScale;
			t.Attach(parent);
			foreach (Component c in m_components)
				if (!(c is Transform)) {
					Component copy = c.CloneComponent();
					copy.m_gameObject = o;
					o.m_components.Add(copy);
				}
			foreach (Transform ch in src.m_children)
				ch.gameObject.CloneTree(t);
			foreach (Component c in o.m_components.ToArray())
				Player.OnComponentAdded(c);
			return o;
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;
		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public Renderer renderer { get { return m_gameObject.renderer; } }
		public Collider collider { get { return m_gameObject.collider; } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return m_gameObject.GetComponentsInChildren<T>(); }
		/// <summary>
		/// The copy keeps the source component's instance ID, as MemberwiseClone copies m_id; Unity
		/// gives each copied component its own ID.
		/// </summary>
		internal virtual Component CloneComponent() { return (Component)MemberwiseClone(); }
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		/// <summary>
		/// Setting it only stores the flag. Unity also calls OnEnable or OnDisable on a
		/// MonoBehaviour of an active object.
		/// </summary>
		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
	}

	public sealed class WaitForSeconds
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	// Ends at once: the coroutine that yields it goes on at the next frame.
	public class AsyncOperation { }

	public sealed class Coroutine
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal float m_waitUntil;
		internal int m_frame;
		internal bool m_done;
		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_owner = owner; m_stack.Push(routine); }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_started;
		internal List<Coroutine> m_coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) { return Player.StartCoroutine(this, routine); }

		internal override Component CloneComponent()
		{
			MonoBehaviour m = (MonoBehaviour)base.CloneComponent();
			m.m_coroutines = new List<Coroutine>();
			m.m_awoken = m.m_started = false;
			return m;
		}
	}
}
