// Engine stand-in: the runtime (object registry, lifecycle, SendMessage, coroutines, Invoke, frames, scene loads).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_Name;
		internal bool m_Done;
		internal int m_ResumeFrame;
		internal double m_ResumeTime;
		internal Coroutine m_WaitFor;
	}

	public sealed class AsyncOperation : YieldInstruction
	{
		public float progress { get; internal set; }
	}

	internal static class Runtime
	{
		/// <summary>
		/// Every frame advances time by exactly this step, unlike Unity, which measures real
		/// elapsed time.
		/// </summary>
		internal const float FrameTime = 0.02f;
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<Component> s_Components = new List<Component>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<MonoBehaviour, KeyValuePair<string, double>>> s_Invokes = new List<KeyValuePair<MonoBehaviour, KeyValuePair<string, double>>>();
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

		internal static bool s_CreatingAsset;
		internal static bool s_Building;
		internal static int s_Frame;
		internal static double s_Time;
		internal static string s_SceneName = string.Empty;
		internal static string s_PendingScene;
		internal static AsyncOperation s_PendingOperation;
		internal static bool s_QuitRequested;
		internal static int s_ErrorCount;

		internal static void Register(GameObject go)
		{
			if (!go.m_IsAsset) s_Objects.Add(go);
		}

		internal static void ComponentAdded(Component c)
		{
			if (c.m_GameObject.m_IsAsset) return;
			s_Components.Add(c);
			if (!s_Building && c.m_GameObject.m_Active) Awake(c);
		}

		internal static void Awake(Component c)
		{
			if (c.m_Awoken || c.m_Destroyed) return;
			c.m_Awoken = true;
			c.EngineAwake();
			// Only Awake is sent; this stub never sends OnEnable, which Unity calls right after
			// Awake for enabled behaviours.
			if (c is MonoBehaviour) Call((MonoBehaviour)c, "Awake");
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.m_Active == value) return;
			go.m_Active = value;
			if (go.m_IsAsset) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (value && !s_Building) Awake(c);
				else if (!value && c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, null);
			}
		}

		internal static GameObject Find(string name)
		{
			foreach (GameObject go in s_Objects)
			{
				// Matches the plain name only; Unity's GameObject.Find also accepts a
				// slash-separated path through the hierarchy.
				if (go.m_Active && go.name == name) return go;
			}
			return null;
		}

		internal static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			if (go == null) return;
			Transform root = go.transform;
			while (root.parent != null) root = root.parent;
			root.gameObject.m_Kept = true;
		}

		/// <summary>
		/// Removes the tree at once and sends no OnDisable or OnDestroy, messages that Unity sends
		/// to destroyed behaviours.
		/// </summary>
		internal static void Destroy(GameObject go)
		{
			foreach (Transform child in go.transform.m_Children.ToArray()) Destroy(child.gameObject);
			if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
			foreach (Component c in go.m_Components)
			{
				if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, null);
				c.m_Destroyed = true;
			}
			s_Components.RemoveAll(c => c.m_GameObject == go);
			s_Objects.Remove(go);
			go.m_Destroyed = true;
		}

		internal static Object Instantiate(GameObject source, Vector3 position, Quaternion rotation)
		{
			Dictionary<object, object> map = new Dictionary<object, object>();
			List<Component> copies = new List<Component>();
			GameObject clone = CloneTree(source, null, map, copies);
			foreach (Component c in copies)
			{
				if (c is MonoBehaviour) Remap(c, map);
			}
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			s_Components.AddRange(copies);
			foreach (Component c in copies)
			{
				if (c.m_GameObject.m_Active) Awake(c);
			}
			return clone;
		}

		/// <summary>Copies the object and its children; the copy's own Transform takes the source's local values.</summary>
		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map, List<Component> copies)
		{
			bool asset = s_CreatingAsset;
			s_CreatingAsset = false;
			// Unity adds "(Clone)" to the name of every root clone; here the suffix is added only
			// when the source is an asset, so copies of scene objects keep the source's name.
			GameObject go = new GameObject(source.m_IsAsset ? source.name + "(Clone)" : source.name);
			s_CreatingAsset = asset;
			go.m_Active = source.m_Active;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (Component c in source.m_Components)
			{
				if (c is Transform) continue;
				Component copy = c.CloneComponent();
				copy.m_GameObject = go;
				copy.m_Awoken = false;
				copy.m_Started = false;
				copy.m_Destroyed = false;
				go.m_Components.Add(copy);
				map[c] = copy;
				copies.Add(copy);
			}
			if (parent != null) { go.transform.m_Parent = parent; parent.m_Children.Add(go.transform); }
			foreach (Transform child in source.transform.m_Children) CloneTree(child.gameObject, go.transform, map, copies);
			return go;
		}

		static void Remap(Component c, Dictionary<object, object> map)
		{
			for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			{
				// Only a field that directly holds a copied object, component or transform is
				// redirected to its copy; references inside arrays or lists still point at the
				// source, whereas Unity remaps those as well.
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					object v = f.GetValue(c);
					if (v != null && map.ContainsKey(v)) f.SetValue(c, map[v]);
				}
			}
		}

		// ---- messages -------------------------------------------------------------------

		static MethodInfo FindLifecycle(Type type, string name)
		{
			string key = type.FullName + "::" + name;
			MethodInfo found;
			if (s_Methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethod(name, Declared, null, Type.EmptyTypes, null);
				if (found != null) break;
			}
			s_Methods[key] = found;
			return found;
		}

		/// <summary>Calls a parameterless method; an IEnumerator result runs as a coroutine.</summary>
		internal static void Call(MonoBehaviour b, string name)
		{
			MethodInfo m = FindLifecycle(b.GetType(), name);
			if (m != null) Invoke(b, m, new object[0], name);
		}

		static void Invoke(MonoBehaviour b, MethodInfo m, object[] args, string name)
		{
			try
			{
				object result = m.Invoke(b, args);
				if (result is IEnumerator) StartCoroutine(b, (IEnumerator)result, name);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException);
			}
		}

		internal static void LogException(Exception e)
		{
			s_ErrorCount++;
			Console.Error.WriteLine("Exception: " + e);
		}

		internal static void SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = false;
			if (go.m_Active)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b == null || b.m_Destroyed) continue;
					MethodInfo m = FindReceiver(b.GetType(), name, value, hasValue);
					if (m == null) continue;
					received = true;
					Invoke(b, m, m.GetParameters().Length == 0 ? new object[0] : new object[] { value }, name);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + name + " has no receiver! (" + go.name + ")");
			}
		}

		static MethodInfo FindReceiver(Type type, string name, object value, bool hasValue)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo none = null, one = null;
				foreach (MethodInfo m in t.GetMethods(Declared))
				{
					if (m.Name != name) continue;
					ParameterInfo[] p = m.GetParameters();
					if (p.Length == 0) none = m;
					else if (p.Length == 1 && hasValue && (value == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(value))) one = m;
				}
				if (one != null) return one;
				if (none != null) return none;
			}
			return null;
		}

		// ---- coroutines and Invoke -------------------------------------------------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, string methodName)
		{
			MethodInfo m = FindLifecycle(owner.GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return StartCoroutine(owner, (IEnumerator)m.Invoke(owner, new object[0]), methodName);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Coroutine c = new Coroutine();
			c.m_Owner = owner;
			c.m_Routine = routine;
			c.m_Name = name;
			Step(c);
			if (!c.m_Done) s_Coroutines.Add(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			bool more;
			try
			{
				more = c.m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				LogException(e);
				more = false;
			}
			if (!more || c.m_Done)
			{
				c.m_Done = true;
				return;
			}
			object current = c.m_Routine.Current;
			// Any other yielded value, WaitForEndOfFrame included, resumes on the next frame;
			// Unity resumes WaitForEndOfFrame at the end of the same frame.
			c.m_ResumeFrame = s_Frame + 1;
			c.m_ResumeTime = 0.0;
			c.m_WaitFor = current as Coroutine;
			if (current is WaitForSeconds) c.m_ResumeTime = s_Time + ((WaitForSeconds)current).m_Seconds;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (Coroutine c in s_Coroutines)
			{
				if (c.m_Owner == owner && (name == null || c.m_Name == name)) c.m_Done = true;
			}
		}

		internal static void Invoke(MonoBehaviour owner, string name, float time)
		{
			s_Invokes.Add(new KeyValuePair<MonoBehaviour, KeyValuePair<string, double>>(owner, new KeyValuePair<string, double>(name, s_Time + time)));
		}

		static void RunInvokesAndCoroutines()
		{
			foreach (var inv in s_Invokes.ToArray())
			{
				if (inv.Value.Value > s_Time + 1e-6) continue;
				s_Invokes.Remove(inv);
				if (inv.Key && inv.Key.gameObject.m_Active) Call(inv.Key, inv.Value.Key);
			}
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done) continue;
				if (!c.m_Owner || !c.m_Owner.gameObject.m_Active) { c.m_Done = true; continue; }
				if (s_Frame < c.m_ResumeFrame || s_Time + 1e-6 < c.m_ResumeTime) continue;
				if (c.m_WaitFor != null && !c.m_WaitFor.m_Done) continue;
				Step(c);
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		// ---- scenes and frames -----------------------------------------------------------

		internal static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }

		internal static AsyncOperation RequestLoad(string name)
		{
			s_PendingScene = name;
			s_PendingOperation = new AsyncOperation();
			return s_PendingOperation;
		}

		internal static void LoadScene(string name, AsyncOperation op)
		{
			Action build;
			if (!s_Scenes.TryGetValue(name, out build))
			{
				Console.WriteLine("no builder for scene " + name);
				return;
			}
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (!go.m_Destroyed && go.transform.parent == null && !go.m_Kept) Destroy(go);
			}
			s_SceneName = name;
			s_Building = true;
			int first = s_Components.Count;
			try
			{
				build();
			}
			finally
			{
				s_Building = false;
			}
			foreach (Component c in s_Components.GetRange(first, s_Components.Count - first))
			{
				if (c.m_GameObject.m_Active) Awake(c);
			}
			if (op != null) op.progress = 1f;
		}

		static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (Component c in s_Components)
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.m_Awoken) list.Add(b);
			}
			return list;
		}

		static bool Runs(MonoBehaviour b) { return !b.m_Destroyed && b.m_GameObject.m_Active && b.enabled && b.m_Awoken; }

		static void StartIfNeeded(MonoBehaviour b)
		{
			if (b.m_Started) return;
			b.m_Started = true;
			Call(b, "Start");
		}

		internal static void RunFrame()
		{
			s_Frame++;
			s_Time = s_Frame * (double)FrameTime;
			Input.BeginFrame();

			foreach (MonoBehaviour b in LiveBehaviours()) { if (Runs(b)) StartIfNeeded(b); }
			// FixedUpdate and the physics step run exactly once per frame here; Unity runs them
			// zero or more times per frame to keep a fixed timestep.
			foreach (MonoBehaviour b in LiveBehaviours()) { if (Runs(b)) Call(b, "FixedUpdate"); }
			Physics.Step(FrameTime);
			foreach (MonoBehaviour b in LiveBehaviours())
			{
				if (!Runs(b)) continue;
				StartIfNeeded(b);
				Call(b, "Update");
			}
			RunInvokesAndCoroutines();
			foreach (Component c in s_Components.ToArray())
			{
				if (!c.m_Destroyed && c.m_GameObject.m_Active) c.EngineTick(FrameTime);
			}
			// OnGUI is called once per frame; Unity calls it once per GUI event, so usually
			// several times.
			foreach (MonoBehaviour b in LiveBehaviours()) { if (Runs(b) && b.m_Started) Call(b, "OnGUI"); }
			GUI.EndFrame();

			if (s_PendingScene != null)
			{
				string name = s_PendingScene;
				AsyncOperation op = s_PendingOperation;
				s_PendingScene = null;
				s_PendingOperation = null;
				LoadScene(name, op);
			}
		}

		internal static void Quit()
		{
			foreach (MonoBehaviour b in LiveBehaviours()) Call(b, "OnApplicationQuit");
		}

		internal static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray()) { if (!go.m_Destroyed) Destroy(go); }
			s_Objects.Clear();
			s_Components.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_Frame = 0;
			s_Time = 0.0;
			s_SceneName = string.Empty;
			s_PendingScene = null;
			s_PendingOperation = null;
			s_QuitRequested = false;
			s_ErrorCount = 0;
			Input.Reset();
			GUI.EndFrame();
		}
	}
}
