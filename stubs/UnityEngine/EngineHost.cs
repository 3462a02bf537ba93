// Stand-in for what Unity's player does around the scripts (frame loop, message calls, scenes, prefabs), written for this project's start program and tests.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		// Folder that Resources.Load reads; found by walking up to "src/Assets/Resources" when not set.
		public static string ResourcesRoot = FindResourcesRoot();
		// Folder of the PlayerPrefs file: $PLAYERPREFS_DIR, else "playerprefs" beside the program.
		public static string PlayerPrefsFolder = Environment.GetEnvironmentVariable("PLAYERPREFS_DIR") is string d && d.Length > 0
			? d : System.IO.Path.Combine(AppContext.BaseDirectory, "playerprefs");
		// Scene name -> builder that creates the scene's root objects.
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		// Prefab name -> component class name when it differs from the name; "" = a prefab with no component.
		public static readonly Dictionary<string, string> PrefabComponents = new Dictionary<string, string>();
		// prefab name -> the values its prefab file sets beyond wired fields, applied before Awake
		public static readonly Dictionary<string, Action<GameObject>> PrefabValues = new Dictionary<string, Action<GameObject>>();
		// Set by Application.Quit.
		public static bool QuitRequested;

		internal static readonly List<GameObject> s_Objects = new List<GameObject>();   // scene objects, creation order
		internal static readonly List<GameObject> s_Assets = new List<GameObject>();    // prefab assets (not in the scene)
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Object> s_PendingDestroy = new List<Object>();
		static readonly HashSet<Object> s_PendingDestroySet = new HashSet<Object>();
		internal static readonly List<KeyValuePair<string, KeyValuePair<string, string>>> s_UnityMessages = new List<KeyValuePair<string, KeyValuePair<string, string>>>();
		internal static int s_AssetDepth;
		internal static string s_PendingLevel;
		internal static string s_LoadedLevel = "";

		// Time (Time.* reads these).
		static readonly Stopwatch s_Clock = Stopwatch.StartNew();
		static double s_LastFrameReal = -1;
		internal static float s_Time, s_DeltaTime, s_TimeScale = 1f;
		internal static int s_FrameCount;

		// Input (Input.* reads these).
		static readonly HashSet<KeyCode> s_PressedKeys = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();
		// The screen point of the host's last tap (Input.mousePosition).
		public static Vector3 PointerPosition;

		public static IEnumerable<GameObject> RootObjects
		{
			get
			{
				foreach (GameObject go in s_Objects.ToArray())
					if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null) yield return go;
			}
		}

		// The key is released (Input.GetKeyUp true) during the next frame.
		public static void PressKey(KeyCode key) { s_PressedKeys.Add(key); }

		// One frame: pending LoadLevel, pending Start, Update, coroutines, LateUpdate, end-of-frame coroutines, destroys.
		public static void RunFrame()
		{
			double now = s_Clock.Elapsed.TotalSeconds;
			float dt = s_LastFrameReal < 0 ? 0f : (float)(now - s_LastFrameReal);
			s_LastFrameReal = now;
			s_FrameCount++;
			s_DeltaTime = dt * s_TimeScale;
			s_Time += s_DeltaTime;
			s_KeysUp.Clear();
			s_KeysUp.UnionWith(s_PressedKeys);
			s_PressedKeys.Clear();

			DeliverUnityMessages();
			if (s_PendingLevel != null) LoadPendingLevel();
			StartPass();
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Started && IsRunning(mb)) Call(mb, "Update");
			RunCoroutines(false);
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Started && IsRunning(mb)) Call(mb, "LateUpdate");
			RunCoroutines(true);
			ProcessDestroys();
			s_KeysUp.Clear();
		}

		// Runs frames about 60 times a second until that much real time has passed or the game quits.
		public static void RunFor(float seconds)
		{
			Stopwatch sw = Stopwatch.StartNew();
			while (!QuitRequested)
			{
				RunFrame();
				if (sw.Elapsed.TotalSeconds >= seconds) break;
				Thread.Sleep(16);
			}
		}

		// Destroys everything and forgets scenes, prefab names, time and pending work.
		public static void Reset()
		{
			foreach (GameObject go in RootObjects) DestroyNow(go);
			foreach (GameObject go in s_Assets.ToArray()) DestroyNow(go);
			s_Objects.Clear();
			s_Assets.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_PendingDestroy.Clear();
			s_PendingDestroySet.Clear();
			s_UnityMessages.Clear();
			s_PendingLevel = null;
			s_LoadedLevel = "";
			Scenes.Clear();
			PrefabComponents.Clear();
			PrefabValues.Clear();
			QuitRequested = false;
			s_Clock.Restart();
			s_LastFrameReal = -1;
			s_Time = s_DeltaTime = 0f;
			s_TimeScale = 1f;
			s_FrameCount = 0;
			s_PressedKeys.Clear();
			s_KeysUp.Clear();
			PointerPosition = Vector3.zero;
			Resources.ClearCache();
			PlayerPrefs.ClearCache();
			Social.ResetForHost();
			GooglePlayGames.PlayGamesPlatform.ResetForHost();
			FB.ResetForHost();
		}

		// ---- objects and lifecycle ----

		internal static void Register(GameObject go)
		{
			if (go.m_IsAsset) s_Assets.Add(go); else s_Objects.Add(go);
		}

		static bool Live(GameObject go) { return !go.m_IsAsset && !go.m_Destroyed && go.activeInHierarchy; }
		static bool IsRunning(MonoBehaviour mb) { return !mb.m_Destroyed && mb.m_Enabled && mb.m_Awoken && Live(mb.m_GameObject); }

		internal static void ComponentAdded(Component c)
		{
			if (!(c is MonoBehaviour mb) || c.m_GameObject.m_IsAsset) return;
			s_Behaviours.Add(mb);
			if (Live(c.m_GameObject)) Wake(mb);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || !Live(mb.m_GameObject)) return;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Call(mb, "Awake");
			}
			if (mb.m_Enabled && !mb.m_EnableCalled && !mb.m_Destroyed && Live(mb.m_GameObject))
			{
				mb.m_EnableCalled = true;
				Call(mb, "OnEnable");
			}
		}

		static void Sleep(MonoBehaviour mb)
		{
			mb.m_CoroutineGeneration++;
			if (!mb.m_EnableCalled) return;
			mb.m_EnableCalled = false;
			Call(mb, "OnDisable");
		}

		// go became active (Awake/OnEnable down the tree) or inactive (OnDisable, coroutines stop).
		internal static void ActiveChanged(GameObject go, bool now)
		{
			if (go.m_IsAsset || go.m_Destroyed) return;
			if (now) Activate(go.m_Transform, true); else Deactivate(go.m_Transform, true);
		}

		static void Activate(Transform t, bool top)
		{
			GameObject go = t.m_GameObject;
			if (go.m_Destroyed || (!top && !go.m_ActiveSelf)) return;
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour mb) Wake(mb);
			foreach (Transform child in t.m_Children.ToArray()) Activate(child, false);
		}

		static void Deactivate(Transform t, bool top)
		{
			GameObject go = t.m_GameObject;
			if (go.m_Destroyed || (!top && !go.m_ActiveSelf)) return;
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour mb) Sleep(mb);
			foreach (Transform child in t.m_Children.ToArray()) Deactivate(child, false);
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || !mb.m_Awoken || !Live(mb.m_GameObject)) return;
			if (mb.m_Enabled && !mb.m_EnableCalled)
			{
				mb.m_EnableCalled = true;
				Call(mb, "OnEnable");
			}
			else if (!mb.m_Enabled && mb.m_EnableCalled)
			{
				mb.m_EnableCalled = false;
				Call(mb, "OnDisable");
			}
		}

		static void StartPass()
		{
			for (int round = 0; round < 8; round++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				{
					if (mb.m_Started || !IsRunning(mb)) continue;
					mb.m_Started = true;
					any = true;
					Call(mb, "Start");
				}
				if (!any) break;
			}
		}

		internal static void ScheduleDestroy(Object obj)
		{
			if ((object)obj == null || obj.m_Destroyed || !s_PendingDestroySet.Add(obj)) return;
			s_PendingDestroy.Add(obj);
		}

		static void ProcessDestroys()
		{
			while (s_PendingDestroy.Count > 0)
			{
				Object[] list = s_PendingDestroy.ToArray();
				s_PendingDestroy.Clear();
				s_PendingDestroySet.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
			s_Objects.RemoveAll(g => g.m_Destroyed);
			s_Assets.RemoveAll(g => g.m_Destroyed);
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.m_Destroyed) return;
			if (obj is GameObject go)
			{
				List<MonoBehaviour> mbs = new List<MonoBehaviour>();
				foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true)) mbs.Add(mb);
				foreach (MonoBehaviour mb in mbs) Sleep(mb);
				foreach (MonoBehaviour mb in mbs)
					if (mb.m_Awoken && !mb.m_Destroyed) Call(mb, "OnDestroy");
				if (go.m_Destroyed) return;
				Transform t = go.m_Transform;
				if ((object)t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
				t.m_Parent = null;
				MarkDestroyed(t);
			}
			else if (obj is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'; destroy the GameObject instead.");
			}
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					Sleep(mb);
					if (mb.m_Awoken) Call(mb, "OnDestroy");
				}
				if ((object)c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
				c.m_Destroyed = true;
			}
			else obj.m_Destroyed = true;
		}

		static void MarkDestroyed(Transform t)
		{
			GameObject go = t.m_GameObject;
			go.m_Destroyed = true;
			foreach (Component c in go.m_Components)
			{
				c.m_Destroyed = true;
				if (c is MonoBehaviour mb) mb.m_CoroutineGeneration++;
			}
			foreach (Transform child in t.m_Children) MarkDestroyed(child);
		}

		// ---- message calls by reflection ----

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		// A parameterless method of that name declared on the type or a base (any access level).
		static MethodInfo FindMessage(Type type, string name)
		{
			if (!s_Messages.TryGetValue(type, out Dictionary<string, MethodInfo> byName))
				s_Messages[type] = byName = new Dictionary<string, MethodInfo>();
			if (byName.TryGetValue(name, out MethodInfo m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null) break;
			}
			byName[name] = m;
			return m;
		}

		static void Call(MonoBehaviour mb, string message)
		{
			MethodInfo m = FindMessage(mb.GetType(), message);
			if (m == null) return;
			object result = Invoke(mb, m, null);
			if (message == "Start" && result is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
		}

		// Game code's exceptions are printed and the loop goes on.
		static object Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
		}

		// Calls the method on every MonoBehaviour of an active object (0 or 1 parameter, any access level).
		internal static void SendMessage(GameObject go, string methodName, object value, bool hasValue)
		{
			if (go.m_Destroyed || !go.activeInHierarchy || go.m_IsAsset)
			{
				Debug.Log("SendMessage " + methodName + " not delivered: '" + go.m_Name + "' is not active");
				return;
			}
			bool found = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
				MethodInfo m = FindTarget(c.GetType(), methodName, value, hasValue);
				if (m == null) continue;
				found = true;
				ParameterInfo[] ps = m.GetParameters();
				object[] args = null;
				if (ps.Length == 1)
				{
					Type pt = ps[0].ParameterType;
					args = new object[] { hasValue ? value : (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
				}
				Invoke(c, m, args);
			}
			if (!found) Debug.Log("SendMessage " + methodName + " has no receiver! (" + go.m_Name + ")");
		}

		static MethodInfo FindTarget(Type type, string name, object value, bool hasValue)
		{
			MethodInfo none = null, one = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.ContainsGenericParameters) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0) { if (none == null) none = m; }
					else if (ps.Length == 1 && one == null)
					{
						Type pt = ps[0].ParameterType;
						if (!hasValue || (value == null ? !pt.IsValueType : pt.IsInstanceOfType(value))) one = m;
					}
				}
			}
			if (hasValue) return one ?? none;
			return none ?? one;
		}

		// ---- scenes ----

		internal static void LoadLevel(string name) { s_PendingLevel = name; }

		static void LoadPendingLevel()
		{
			string name = s_PendingLevel;
			s_PendingLevel = null;
			if (name == null || !Scenes.TryGetValue(name, out Action builder))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded: no scene of that name is registered.");
				return;
			}
			foreach (GameObject root in RootObjects)
				if (!root.m_DontDestroyOnLoad) DestroyNow(root);
			s_Objects.RemoveAll(g => g.m_Destroyed);
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			s_LoadedLevel = name;
			try
			{
				if (builder != null) builder();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		// UnitySendMessage from the Java side (the billing stand-in): delivered at the start of the next frame.
		internal static void QueueUnityMessage(string objectName, string methodName, string message)
		{
			s_UnityMessages.Add(new KeyValuePair<string, KeyValuePair<string, string>>(objectName, new KeyValuePair<string, string>(methodName, message)));
		}

		static void DeliverUnityMessages()
		{
			if (s_UnityMessages.Count == 0) return;
			var list = s_UnityMessages.ToArray();
			s_UnityMessages.Clear();
			foreach (var m in list)
			{
				GameObject go = GameObject.Find(m.Key);
				if (go == null) Debug.Log("UnitySendMessage: no object '" + m.Key + "'");
				else go.SendMessage(m.Value.Key, m.Value.Value);
			}
		}

		// ---- prefabs ----

		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
		static int s_TypesAssemblyCount;

		// A component class by name (or full name), searched in every loaded assembly, the game's first.
		internal static Type FindComponentType(string name)
		{
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			if (assemblies.Length != s_TypesAssemblyCount)
			{
				s_Types.Clear();
				s_TypesAssemblyCount = assemblies.Length;
			}
			if (s_Types.TryGetValue(name, out Type found)) return found;
			Assembly own = typeof(Component).Assembly;
			for (int pass = 0; pass < 2 && found == null; pass++)
			{
				foreach (Assembly a in assemblies)
				{
					if ((a == own) != (pass == 1) || a.IsDynamic) continue;
					string an = a.GetName().Name;
					if (an.StartsWith("System") || an.StartsWith("Microsoft") || an == "netstandard" || an == "mscorlib") continue;
					Type[] types;
					try { types = a.GetTypes(); }
					catch (ReflectionTypeLoadException e) { types = e.Types; }
					foreach (Type t in types)
					{
						if (t == null || (t.Name != name && t.FullName != name)) continue;
						if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters) { found = t; break; }
					}
					if (found != null) break;
				}
			}
			s_Types[name] = found;
			return found;
		}

		static bool ResolvePrefab(string name, out Type type)
		{
			type = null;
			string cls = name;
			if (PrefabComponents.TryGetValue(name, out string named))
			{
				if (string.IsNullOrEmpty(named)) return true;
				cls = named;
			}
			type = FindComponentType(cls);
			if (type == null && cls != name) Debug.LogError("Prefab '" + name + "': no component class '" + cls + "'");
			return type != null;
		}

		// A prefab named name: a GameObject of that name with its component (see PrefabComponents) and wired fields;
		// null when there is no such component class. An asset is not in the scene and runs no lifecycle.
		public static GameObject BuildPrefab(string name, bool asAsset)
		{
			if (string.IsNullOrEmpty(name) || !ResolvePrefab(name, out Type type)) return null;
			return Build(name, type, asAsset, true);
		}

		internal static GameObject Build(string name, Type type, bool asset, bool active)
		{
			if (asset) s_AssetDepth++;
			try
			{
				GameObject go = new GameObject(name, asset);
				go.m_ActiveSelf = false;   // wired before Awake, as a prefab's fields are
				go.m_PrefabName = name;
				go.m_PrefabType = type;
				if (type != null)
				{
					Component c = go.AddComponent(type);
					if (c != null) FillWiredFields(c, 3);
				}
				if (PrefabValues.TryGetValue(name, out Action<GameObject> values)) values(go);
				if (active) go.SetActive(true);
				return go;
			}
			finally
			{
				if (asset) s_AssetDepth--;
			}
		}

		// Instantiate: a prefab (or an object built from one) is built anew; any other object gets a new object with
		// the same name, component types and children.
		internal static GameObject Clone(GameObject src)
		{
			GameObject copy = src.m_PrefabName != null ? Build(src.m_PrefabName, src.m_PrefabType, false, false) : CopyTree(src, null);
			copy.m_Name = src.m_Name + "(Clone)";
			copy.layer = src.layer;
			Transform ct = copy.m_Transform, st = src.m_Transform;
			ct.localPosition = st.position;
			ct.localRotation = st.rotation;
			ct.localScale = st.localScale;
			if (src.m_ActiveSelf) copy.SetActive(true);
			return copy;
		}

		static GameObject CopyTree(GameObject src, Transform parent)
		{
			GameObject go = new GameObject(src.m_Name, false);
			go.m_ActiveSelf = parent != null && src.m_ActiveSelf;
			go.layer = src.layer;
			if (parent != null)
			{
				go.m_Transform.SetParent(parent, false);
				go.m_Transform.localPosition = src.m_Transform.localPosition;
				go.m_Transform.localRotation = src.m_Transform.localRotation;
				go.m_Transform.localScale = src.m_Transform.localScale;
			}
			foreach (Component c in src.m_Components.ToArray())
				if (!(c is Transform)) go.AddComponent(c.GetType());
			foreach (Transform child in src.m_Transform.m_Children.ToArray())
				if (!child.m_Destroyed) CopyTree(child.m_GameObject, go.m_Transform);
			return go;
		}

		// Fills the component's public fields of type GameObject / Transform / a component class (declared on the
		// game's classes, left empty) with a child object named after the field carrying that type, as a prefab or
		// scene would have wired them; recursively for the components it adds, to depth levels.
		public static void FillWiredFields(Component c, int depth)
		{
			if ((object)c == null || c.m_Destroyed || depth <= 0) return;
			Assembly own = typeof(Component).Assembly;
			for (Type t = c.GetType(); t != null && t.Assembly != own; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType;
					if (f.IsInitOnly || !Wireable(ft)) continue;
					if (f.GetValue(c) is Object current && current != null) continue;
					Transform existing = c.m_GameObject.m_Transform.Find(f.Name);
					GameObject child = existing != null ? existing.m_GameObject : MakeChild(c.m_GameObject, f.Name);
					if (ft == typeof(GameObject)) f.SetValue(c, child);
					else if (ft == typeof(Transform)) f.SetValue(c, child.m_Transform);
					else
					{
						Component k = child.GetComponent(ft);
						bool added = k == null;
						if (added) k = child.AddComponent(ft);
						if (k == null) continue;
						f.SetValue(c, k);
						if (added) FillWiredFields(k, depth - 1);
					}
				}
			}
		}

		static GameObject MakeChild(GameObject parent, string name)
		{
			GameObject child = new GameObject(name, parent.m_IsAsset);
			child.layer = parent.layer;
			child.m_Transform.SetParent(parent.m_Transform, false);
			return child;
		}

		static readonly Dictionary<Type, bool> s_Wireable = new Dictionary<Type, bool>();

		// GameObject, Transform, or a concrete component class that a prefab could own: not a scene's own script
		// (SceneBase) and not a singleton manager (a class holding a static reference of its own type).
		static bool Wireable(Type ft)
		{
			if (ft == typeof(GameObject) || ft == typeof(Transform)) return true;
			if (s_Wireable.TryGetValue(ft, out bool ok)) return ok;
			ok = typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !ft.ContainsGenericParameters
				&& ft != typeof(Component) && ft != typeof(Behaviour) && ft != typeof(MonoBehaviour) && !typeof(Transform).IsAssignableFrom(ft);
			for (Type b = ft; ok && b != null && b != typeof(MonoBehaviour); b = b.BaseType)
			{
				if (b.Name == "SceneBase") ok = false;
				foreach (FieldInfo sf in b.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (sf.FieldType == ft) ok = false;
			}
			s_Wireable[ft] = ok;
			return ok;
		}

		internal static string FindResourcesRoot()
		{
			foreach (string start in new[] { System.IO.Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(start); d != null; d = d.Parent)
				{
					string candidate = System.IO.Path.Combine(d.FullName, "src", "Assets", "Resources");
					if (System.IO.Directory.Exists(candidate)) return candidate;
				}
			}
			return null;
		}
	}
}
