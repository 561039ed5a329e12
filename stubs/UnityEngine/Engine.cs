// Stand-in for the game engine's player loop: not the engine, a plain host that keeps one world of objects
// in static state, loads levels through builders the host registers, runs frames (Start, Update, coroutines,
// triggers, pointer messages, OnGUI, deferred destroys; a level asked for loads at the start of the next frame)
// and takes the host's input.
// The renderer is not rebuilt: Show() lists what a frame would show.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Seconds of game time per frame.</summary>
		public static float step = 1f / 30f;
		public static int loadedLevel = -1;
		public static bool quit;
		public static readonly List<string> log = new List<string>();

		static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Component> allComponents = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly HashSet<long> touching = new HashSet<long>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static readonly List<string> labels = new List<string>();
		internal static readonly List<string> guiLabels = new List<string>();
		internal static readonly List<Touch> touches = new List<Touch>();
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		static bool building;
		static int pendingLevel = -1;
		static long nextOrder;
		static bool mousePresent;
		static Vector3 mousePosition;
		static bool mouseClicked;
		static GUITexture mouseOver;

		public static void RegisterLevel(int level, Action build) { builders[level] = build; }

		/// <summary>A fresh world: every object destroyed (kept ones too), time 0, no input, Random reseeded.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) DestroyNow(go);
			objects.Clear();
			allComponents.Clear();
			coroutines.Clear();
			toDestroy.Clear();
			touching.Clear();
			ClearInput();
			keysHeld.Clear();
			mousePresent = false;
			mouseOver = null;
			labels.Clear();
			log.Clear();
			quit = false;
			pendingLevel = -1;
			loadedLevel = -1;
			Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0;
			Time.timeScale = 1;
			Screen.width = 960;
			Screen.height = 640;
			Application.platform = RuntimePlatform.Android;
			Random.rng = new System.Random(0);
		}

		public static void Print(string line)
		{
			Console.WriteLine(line);
			log.Add(line);
		}

		/// <summary>Marks the hierarchy as an asset: not in the scene, never updated, only cloned.</summary>
		public static GameObject MakePrefab(GameObject root)
		{
			root.isPrefab = true;
			foreach (Transform child in root.transform.children) MakePrefab(child.gameObject);
			return root;
		}

		// ---- input for the next frame ----
		public static void Touch(TouchPhase phase, float x, float y, int fingerId = 0)
		{
			touches.Add(new Touch(fingerId, new Vector2(x, y), phase));
		}

		public static void PressKey(KeyCode key) { keysDown.Add(key); }

		public static void HoldKey(KeyCode key, bool held)
		{
			if (held) keysHeld.Add(key); else keysHeld.Remove(key);
		}

		public static void MoveMouse(float x, float y)
		{
			mousePresent = true;
			mousePosition = new Vector3(x, y, 0);
		}

		public static void Click(float x, float y)
		{
			MoveMouse(x, y);
			mouseClicked = true;
		}

		static void ClearInput()
		{
			touches.Clear();
			keysDown.Clear();
			mouseClicked = false;
		}

		/// <summary>What a frame would show: enabled GUITextures (with their colour where it isn't the default grey), GUITexts with text, the last OnGUI's labels.</summary>
		public static List<string> Show()
		{
			List<string> lines = new List<string>();
			foreach (GameObject go in SceneObjects())
			{
				if (!go.active) continue;
				foreach (Component c in go.components)
				{
					GUITexture gt = c as GUITexture;
					if (gt != null && gt.enabled)
						lines.Add("texture " + go.name + ": " + (gt.texture ? gt.texture.name : "-") + (gt.color.ToString() == GUITexture.grey.ToString() ? "" : " " + gt.color));
					GUIText text = c as GUIText;
					if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
						lines.Add("text " + go.name + ": " + text.text);
				}
			}
			foreach (string label in labels) lines.Add("label: " + label);
			return lines;
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / step - 1e-4);
			for (int i = 0; i < frames && !quit; i++) Frame();
		}

		/// <summary>One frame; hostCall runs in it before Start and Update, as a button's message would.</summary>
		public static void Frame(Action hostCall = null)
		{
			if (pendingLevel >= 0) LoadNow();
			Time.deltaTime = step * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += step;
			if (hostCall != null) hostCall();

			Component[] snapshot = allComponents.ToArray();
			foreach (Component c in snapshot)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && Alive(mb) && mb.enabled && mb.awoken && !mb.started)
				{
					mb.started = true;
					Call(mb, "Start", null);
				}
			}
			foreach (Component c in snapshot)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && Alive(mb) && mb.enabled && mb.started) Call(mb, "Update", null);
			}
			RunCoroutines();
			RunTriggers();
			RunMouse();
			labels.Clear();
			// OnGUI runs exactly once per frame here, after Update, coroutines, triggers and the
			// pointer pass. Unity may call it several times a frame, once for each GUI event such
			// as layout and repaint.
			foreach (Component c in allComponents.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && Alive(mb) && mb.enabled && mb.awoken) Call(mb, "OnGUI", null);
			}
			labels.AddRange(guiLabels);
			guiLabels.Clear();
			DestroyMarked();
			ClearInput();
		}

		// ---- objects and components ----
		internal static void Register(GameObject go) { objects.Add(go); }

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.isPrefab && !go.destroyed) yield return go;
		}

		static bool Alive(Component c)
		{
			GameObject go = c.gameObject;
			return !c.destroyed && !c.marked && !go.destroyed && !go.marked && !go.isPrefab && go._active;
		}

		static bool Live(GameObject go) { return !go.isPrefab && !go.destroyed && !building; }

		internal static Component AddComponent(GameObject go, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = go;
			c.order = nextOrder++;
			go.components.Add(c);
			allComponents.Add(c);
			if (Live(go) && go._active) Wake(c);
			return c;
		}

		static void Wake(Component c)
		{
			if (!c.awoken)
			{
				c.awoken = true;
				if (c is MonoBehaviour) Call(c, "Awake", null);
			}
			Behaviour b = c as Behaviour;
			if (b is MonoBehaviour && b.enabled && !c.destroyed) Call(b, "OnEnable", null);
		}

		static void WakeObject(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) Wake(c);
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go._active == value) return;
			go._active = value;
			if (!Live(go)) return;
			if (value)
				WakeObject(go);
			else
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour && c.awoken && ((Behaviour)c).enabled) Call(c, "OnDisable", null);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour) || !b.awoken || !Live(b.gameObject) || !b.gameObject._active) return;
			Call(b, b.enabled ? "OnEnable" : "OnDisable", null);
		}

		internal static void MarkDestroy(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				go.marked = true;
				foreach (Transform child in go.transform.children) MarkDestroy(child.gameObject);
			}
			else if (obj is Component)
			{
				((Component)obj).marked = true;
			}
			else if (obj == null)
			{
				return;
			}
			toDestroy.Add(obj);
		}

		static void DestroyMarked()
		{
			while (toDestroy.Count > 0)
			{
				Object[] batch = toDestroy.ToArray();
				toDestroy.Clear();
				foreach (Object obj in batch)
				{
					if (obj is GameObject) DestroyNow((GameObject)obj);
					else if (obj is Component) DestroyComponent((Component)obj);
				}
			}
		}

		static void DestroyNow(GameObject go)
		{
			if (go.destroyed) return;
			foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
			foreach (Component c in go.components.ToArray()) DestroyComponent(c);
			go.destroyed = true;
			if (go.transform._parent != null) go.transform._parent.children.Remove(go.transform);
			objects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			GameObject go = c.gameObject;
			if (c is MonoBehaviour && c.awoken && !go.isPrefab)
			{
				if (go._active && ((Behaviour)c).enabled) Call(c, "OnDisable", null);
				Call(c, "OnDestroy", null);
			}
			c.destroyed = true;
			allComponents.Remove(c);
			if (!(c is Transform)) go.components.Remove(c);
		}

		// ---- level loading ----
		internal static void RequestLoad(int level) { pendingLevel = level; }

		static void LoadNow()
		{
			int level = pendingLevel;
			pendingLevel = -1;
			foreach (GameObject go in SceneObjects())
				if (!go.transform.root.gameObject.kept) DestroyNow(go);
			touching.Clear();
			mouseOver = null;
			List<GameObject> before = new List<GameObject>(objects);
			building = true;
			try
			{
				Action build;
				if (builders.TryGetValue(level, out build)) build();
				else Print("no builder for level " + level);
			}
			finally
			{
				building = false;
			}
			loadedLevel = level;
			Print("level " + level + " loaded");
			foreach (GameObject go in objects.ToArray())
				if (!before.Contains(go) && !go.isPrefab && go._active && !go.destroyed) WakeObject(go);
		}

		// ---- messages ----
		/// <summary>Calls a message by name on a script, private or public; false if it has none.</summary>
		internal static bool Call(Component c, string name, object arg)
		{
			MethodInfo m = Find(c.GetType(), name);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			try
			{
				m.Invoke(c, ps.Length == 0 ? null : new object[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Exception inner = e.InnerException ?? e;
				string where = inner.StackTrace == null ? "" : inner.StackTrace.Split('\n')[0].Trim();
				Print("Exception in " + c.GetType().Name + "." + name + ": " + inner.GetType().Name + ": " + inner.Message + " " + where);
			}
			return true;
		}

		static MethodInfo Find(Type type, string name)
		{
			string key = type.FullName + "." + name;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
				if (found != null) break;
			}
			methods[key] = found;
			return found;
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine();
			co.owner = owner;
			co.routine = routine;
			if (Advance(co)) coroutines.Add(co);
			return co;
		}

		static bool Advance(Coroutine co)
		{
			bool more;
			try
			{
				more = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				Print("Exception in coroutine of " + co.owner.GetType().Name + ": " + e.GetType().Name + ": " + e.Message);
				return false;
			}
			if (!more) return false;
			// Any yielded value other than WaitForSeconds resumes on the next frame. Yielding
			// another Coroutine therefore does not wait for it to finish, as it does in Unity.
			WaitForSeconds wait = co.routine.Current as WaitForSeconds;
			co.resumeAt = wait != null ? Time.time + wait.seconds : Time.time;
			return true;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.owner.destroyed || co.owner.gameObject.destroyed)
				{
					coroutines.Remove(co);
					continue;
				}
				// A coroutine whose object is inactive only pauses here and resumes once the
				// object is activated again. Unity stops coroutines for good when their GameObject
				// is deactivated.
				if (!Alive(co.owner) || Time.time < co.resumeAt - 1e-4f) continue;
				if (!Advance(co)) coroutines.Remove(co);
			}
		}

		// ---- plain physics: sphere overlaps of colliders, one a trigger ----
		static void RunTriggers()
		{
			// Triggers need no Rigidbody in this stub, and every collider counts as a sphere of
			// its radius whatever its shape. The pass runs after Update rather than in Unity's
			// fixed physics step, and overlaps that end send no OnTriggerExit.
			List<Collider> cols = new List<Collider>();
			foreach (Component c in allComponents)
			{
				Collider col = c as Collider;
				if (col != null && col.enabled && Alive(col)) cols.Add(col);
			}
			HashSet<long> now = new HashSet<long>();
			for (int i = 0; i < cols.Count; i++)
			{
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider a = cols[i], b = cols[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (a.transform.root == b.transform.root) continue;
					float reach = a.radius + b.radius;
					if (Vector3.SqrMagnitude(a.transform.position - b.transform.position) > reach * reach) continue;
					long key = Math.Min(a.order, b.order) * 1000003L + Math.Max(a.order, b.order);
					now.Add(key);
					string message = touching.Contains(key) ? "OnTriggerStay" : "OnTriggerEnter";
					Deliver(a.gameObject, message, b);
					Deliver(b.gameObject, message, a);
				}
			}
			touching.Clear();
			touching.UnionWith(now);
		}

		static void Deliver(GameObject go, string message, object arg)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && Alive(mb) && mb.enabled) Call(mb, message, arg);
			}
		}

		// ---- the pointer over GUITextures ----
		static void RunMouse()
		{
			// Only OnMouseOver, OnMouseDown and OnMouseExit are sent. Unity also sends
			// OnMouseEnter, OnMouseUp, OnMouseDrag and OnMouseUpAsButton.
			if (!mousePresent) return;
			GUITexture hit = null;
			foreach (Component c in allComponents)
			{
				GUITexture gt = c as GUITexture;
				if (gt == null || !gt.enabled || !Alive(gt) || !gt.HitTest(mousePosition)) continue;
				if (hit == null || gt.transform.position.z >= hit.transform.position.z) hit = gt;
			}
			if (mouseOver != null && mouseOver != hit && !mouseOver.destroyed) Deliver(mouseOver.gameObject, "OnMouseExit", null);
			mouseOver = hit;
			if (hit == null) return;
			Deliver(hit.gameObject, "OnMouseOver", null);
			if (mouseClicked) Deliver(hit.gameObject, "OnMouseDown", null);
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
			List<GameObject> made = new List<GameObject>();
			GameObject copy = CloneTree(source, null, map, made);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			foreach (Object o in map.Values)
				if (o is Component) ((Component)o).Cloned();
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (GameObject go in made)
				if (go._active && !building) WakeObject(go);
			return original is Component ? map[original] : copy;
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<GameObject> made)
		{
			// The clone keeps the source's name unchanged, whereas Unity's Instantiate appends
			// (Clone) to the copied root's name.
			GameObject go = new GameObject(source.name);
			go.tag = source.tag;
			go._active = source._active;
			made.Add(go);
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform._parent = parent;
			if (parent != null) parent.children.Add(go.transform);
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType());
				cc.gameObject = go;
				cc.order = nextOrder++;
				go.components.Add(cc);
				allComponents.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children)
				CloneTree(child.gameObject, go.transform, map, made);
			return go;
		}

		/// <summary>Copies the engine's own fields and the scripts' public ones, pointing references into the original's hierarchy at the clone's.</summary>
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Component).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Script fields are copied only when public. A private field marked
					// SerializeField is left at its default here, while Unity's Instantiate copies
					// it.
					if (!engineType && !Serialized(f)) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
		}

		static bool Serialized(FieldInfo f)
		{
			return f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType);
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null) return null;
			Object o = value as Object;
			if (!ReferenceEquals(o, null))
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			Type type = value.GetType();
			// Types from the core library, List<T> among them, fall through to the final return.
			// The clone then shares the original's list object, whereas Unity gives the clone its
			// own copy of a serialized list.
			if (type.IsClass && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type)
				&& type.Assembly != typeof(object).Assembly)
			{
				object copy = Activator.CreateInstance(type);
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
					if (!f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(copy, CopyValue(f.GetValue(value), map));
				return copy;
			}
			return value;
		}

		sealed class ReferenceComparer : IEqualityComparer<Object>
		{
			public static readonly ReferenceComparer Instance = new ReferenceComparer();
			public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
		}
	}
}
