// The start: does the host's part (what Unity's player, scenes and prefabs do) and no more.
// It registers the scene table and the prefab table with the engine stand-in, loads Splash,
// runs the frame loop and turns typed commands into what a user's taps would deliver.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace GamePlayer
{
	// Each area's prefab values live in its own file: static readonly bool x = Values(new Dictionary<...> { ... });
	public static partial class Boot
	{
		static Dictionary<string, Action<GameObject>> prefabValues;

		static bool Values(Dictionary<string, Action<GameObject>> values)
		{
			prefabValues ??= new Dictionary<string, Action<GameObject>>();
			foreach (var kv in values) prefabValues[kv.Key] = kv.Value;
			return true;
		}

		// values that the start's prefab files set beyond wired fields
		static readonly bool start = Values(new Dictionary<string, Action<GameObject>>
		{
			{ "DefenseArea", go => Child(go, "OuterZone") },
			{ "IntroNicknamePopup", go => go.GetComponent<IntroNicknamePopup>().inputLabel.submitEventName = "SetNickname" },
		});

		// Prefabs whose component is not the class of their own name ("" = a prefab with no component).
		static readonly Dictionary<string, string> prefabs = new Dictionary<string, string>
		{
			{ "Camera_for_particle", "Camera" }, { "BlackCover", "" }, { "LoadingCircle1", "" }, { "FadeOutCover", "Fade" },
			{ "ConfirmPopupSystem", "ConfirmPopup" }, { "OKCancelPopup", "OkCancelPopup" }, { "OKCancelPopupExit", "OkCancelPopup" },
			{ "SoundPackLoading", "SoundPack" }, { "SoundPackBgm", "SoundPack" }, { "SoundPackUI", "SoundPack" }, { "SoundPackEffect", "SoundPack" },
			{ "SoundPackVoiceAdjutant", "SoundPack" }, { "SoundPackVoiceShip", "SoundPack" },
			{ "AdviceWindowBottom", "AdviceWindow" }, { "DefenseArea", "ScrollRelative" }, { "ExploreStageSelector", "" }, { "PlaySkill", "PlayUISkill" },
			{ "RankPopupPlayerAccumItem", "RankPopupPlayerItem" }, { "ShopItemEventAdjutantPackS5FixedA1", "" }, { "ShopItemEventFixedA1", "" },
			{ "ShopItemEventFixedA3", "" }, { "ShopItemEventFixedS3", "" },
			{ "TutorialArrowBottom", "TutorialWindow" }, { "TutorialArrowLeft", "TutorialWindow" }, { "TutorialArrowRight", "TutorialWindow" },
			{ "TutorialArrowUp", "TutorialWindow" }, { "TutorialWindowBottom", "TutorialWindow" }, { "TutorialWindowLeft", "TutorialWindow" },
			{ "TutorialWindowRight", "TutorialWindow" }, { "TutorialWindowUp", "TutorialWindow" },
			{ "NoticeEventPopupBannerPack", "NoticeEventPopupLink" }, { "ExploreSpace", "PopupExploreSpace" }, { "SpaceSkillIconSet", "SpriteHolder" },
			{ "ExploreSpaceDust01", "" }, { "ExploreSpaceDust02", "" }, { "ExploreSpaceDust03", "" }, { "ExploreSpaceStar01", "" },
			{ "ExploreSpaceStar02", "" }, { "ExploreSpaceStar03", "" }, { "ExploreSpaceStar04", "" }, { "SpaceBgDust01", "" }, { "SpaceBgDust02", "" },
			{ "SpaceBgDust03", "" }, { "SpaceBgStar01", "" }, { "SpaceBgStar02", "" }, { "SpaceBgStar03", "" }, { "SpaceBgStar04", "" },
			{ "DefenseBuilderUnitBig", "DefenseBuilderUnit" }, { "DefenseSpaceObjectEtcForceField", "DefenseSpaceObjectForceField" },
			{ "PlaySpaceObjectEtcForceField", "PlaySpaceObjectForceField" },
			{ "Boom", "ExplosionBoom" }, { "BoomBig", "ExplosionBoom" }, { "BoomNats", "ExplosionBoom" }, { "BoomShield", "ExplosionBoom" },
			{ "BoomLaserPierceHit", "BuffEffectBoom" }, { "BoomShieldEmergency", "BuffEffectBoom" }, { "EmergencyShieldEffect", "BuffEffect" },
			{ "NatsBuffEffect", "BuffEffect" }, { "ExplosionParticles", "ExplosionParticle" }, { "ForceFieldResistanceAdjutant", "ForceFieldResistance" },
			{ "ForceFieldResistanceBig", "ForceFieldResistance" }, { "ForceFieldResistanceBigAdjutant", "ForceFieldResistance" },
			{ "HackingEffect", "CamouflageEffect" }, { "HologramEffect", "CamouflageEffect" }, { "MultiMissileRocket", "MissileRocket" },
			{ "SkillBuffAggra", "" }, { "SkillBuffECMField", "SkillBuffECM" }, { "SkillBuffShieldCannon", "SkillBuffShield" },
			{ "SkillBuffShieldLaser", "SkillBuffShield" }, { "SkillObjectEmpCruiser", "SkillObjectEmp" }, { "SkillObjectEmpSatellite", "SkillObjectEmp" },
		};

		// Prefabs named after a unit or explore id.
		static void AddNumberedPrefabs()
		{
			for (int id = 100; id < 1100; id++)
			{
				string n = id.ToString();
				foreach (string p in new[] { "SpriteUnitShip", "SpriteUnitSatellite", "SpriteUnitEtcTradeCenter", "SpriteUnitCoreBuilding" })
					EngineHost.PrefabComponents[p + n] = p;
				EngineHost.PrefabComponents["SpriteUnitShip" + n + "_hired"] = "SpriteUnitShip";
				EngineHost.PrefabComponents["SpriteUnitShip" + n + "_lora"] = "SpriteUnitShip";
				EngineHost.PrefabComponents["DefenseBuilderUnitCoreBuilding" + n] = "DefenseBuilderUnit";
			}
			for (int id = 1000; id <= 9000; id += 1000)
			{
				EngineHost.PrefabComponents["ExplorePlanets" + id] = "";
				EngineHost.PrefabComponents["ExploreStages" + id] = "ExploreStage";
			}
		}

		public static bool Quit { get { return EngineHost.QuitRequested; } }

		public static void Start()
		{
			EngineHost.Reset();
			foreach (var kv in prefabs) EngineHost.PrefabComponents[kv.Key] = kv.Value;
			AddNumberedPrefabs();
			foreach (var kv in prefabValues) EngineHost.PrefabValues[kv.Key] = kv.Value;
			AddNests();
			EngineHost.Scenes["Splash"] = () => Activate(Root(typeof(SplashScript)));
			EngineHost.Scenes["Loading"] = () => Activate(Root(typeof(LoadingScript)));
			EngineHost.Scenes["Intro"] = () => Activate(Root(typeof(IntroScript)));
			EngineHost.Scenes["SelectAdjutant"] = () => Activate(Root(typeof(SelectAdjutantScript)));
			EngineHost.Scenes["Defense"] = () => Space(Root(typeof(DefenseScript)), typeof(DefenseFloatingDragController), typeof(DefenseFloatingDragControllerForPatrolPoint), typeof(DefenseDummyCollider)).SetActive(true);
			EngineHost.Scenes["Play"] = () => Space(Root(typeof(PlayScript)), typeof(PlayFloatingDragController), null, typeof(PlayDummyCollider)).SetActive(true);
			EngineHost.Scenes["Test"] = () => Activate(Root(typeof(TestScript)));
			Application.LoadLevel("Splash");
			EngineHost.RunFrame();
		}

		// A scene's "UI Root" with UIRoot, a Camera child and the scene's script; built inactive so
		// that its fields are wired before Awake, as a scene file would have them.
		static GameObject Root(Type script)
		{
			GameObject root = new GameObject("UI Root");
			root.SetActive(false);
			root.AddComponent<UIRoot>();
			GameObject camera = Child(root, "Camera");
			camera.AddComponent<Camera>();
			camera.AddComponent<UICamera>();
			root.AddComponent(script);
			return root;
		}

		// The battle and home base scenes: Space with its trail panel and drag controllers, the scroll panel and zoom, and
		// the collider of empty space behind everything (two levels under the scene's script, as PlayDummyCollider finds it).
		static GameObject Space(GameObject root, Type dragController, Type patrolDragController, Type dummyCollider)
		{
			GameObject space = Child(root, "Space");
			Child(space, "TrailPanel");
			Child(space, "FloatingDragController").AddComponent(dragController); // its controller is given at run time (Init)
			if (patrolDragController != null) EngineHost.FillWiredFields(Child(space, "FloatingDragControllerForPatrolPoint").AddComponent(patrolDragController), 3);
			GameObject scrollSpace = Child(root, "ScrollSpace");
			scrollSpace.AddComponent<UIPanel>();
			scrollSpace.AddComponent<UIScrollView>();
			root.AddComponent<TouchZoom>().scrollPanel = scrollSpace.GetComponent<UIPanel>();
			root.GetComponent<SceneBase>().GetType().GetField("space").SetValue(root.GetComponent<SceneBase>(), space);
			Component dummy = Child(root.transform.Find("Camera").gameObject, "DummyCollider").AddComponent(dummyCollider);
			dummyCollider.GetField("space").SetValue(dummy, space);
			return root;
		}

		internal static GameObject Child(GameObject parent, string name)
		{
			GameObject child = new GameObject(name);
			child.transform.parent = parent.transform;
			return child;
		}

		// A scene whose script's public fields the scene file wires.
		static void Activate(GameObject root)
		{
			foreach (Component c in root.GetComponentsInChildren<Component>(true)) EngineHost.FillWiredFields(c, 3);
			root.SetActive(true);
		}

		// One typed command: show [path] | send <path> <Method> [argument] | input <path> <text> | key <KeyCode> | wait <seconds> | quit
		public static string Execute(string line)
		{
			string[] words = line.Trim().Split(' ', 2);
			string rest = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0])
			{
				case "": return "";
				case "show": return Show(rest.Length > 0 ? rest : "UI Root");
				case "wait":
					if (!float.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float seconds)) return "wait <seconds>: not a number " + rest + "\n";
					EngineHost.RunFor(seconds); return "";
				case "quit": EngineHost.QuitRequested = true; return "";
				case "send": return Send(rest);
				case "input": return Input(rest);
				case "key":
					if (!Enum.TryParse(rest, out KeyCode key)) return "no key " + rest + "\n";
					EngineHost.PressKey(key); EngineHost.RunFrame(); EngineHost.RunFrame(); return "";
			}
			return "unknown command: " + words[0] + "\n";
		}

		static string Send(string rest)
		{
			// the game's clock catches up with the moment of the tap, as Unity's frames run all the while
			EngineHost.RunFrame();
			string[] p = SplitPath(rest, 3);
			GameObject go = Find(p[0]);
			if (go == null) return "no object " + p[0] + "\n";
			if (p.Length < 2) return "send <path> <Method> [argument]\n";
			// the Java side's message (the store's answer) is not a tap
			if (p[1] == "JavaCallback") return "JavaCallback is the store's answer, not a tap\n";
			if (!go.GetComponents<Component>().Any(c => Methods(c.GetType()).Any(m => m.Name == p[1]))) return "no method " + p[1] + " on " + p[0] + "\n";
			// the pointer is where a finger on that object would be, or the screen point typed after a method that takes no argument
			if (UICamera.currentCamera != null) EngineHost.PointerPosition = UICamera.currentCamera.WorldToScreenPoint(go.transform.position);
			object arg = null;
			if (p.Length > 2)
			{
				try { arg = Argument(go, p[1], p[2]); }
				catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException) { return "cannot convert " + p[2] + ": " + e.Message + "\n"; }
			}
			if (arg == null) go.SendMessage(p[1]); else go.SendMessage(p[1], arg);
			EngineHost.RunFrame();
			return "";
		}

		static string Input(string rest)
		{
			string[] p = SplitPath(rest, 2);
			GameObject go = Find(p[0]);
			if (go == null) return "no object " + p[0] + "\n";
			UIInput input = go.GetComponent<UIInput>();
			if (input == null) return "no input " + p[0] + "\n";
			input.value = p.Length > 1 ? p[1] : "";
			EngineHost.RunFrame();
			return "";
		}

		// A path may hold spaces ("UI Root/..."): it is the longest run of words that names an object, and never shorter
		// than its first run of words that hold a '/'.
		static string[] SplitPath(string rest, int parts)
		{
			string[] words = rest.Split(' ');
			int n = words.Length, shortest = 1, first = Array.FindIndex(words, w => w.Contains('/'));
			if (first >= 0)
				for (shortest = first + 1; shortest < n && words[shortest].Contains('/'); shortest++) { }
			for (int i = n; i >= shortest; i--)
			{
				string path = string.Join(" ", words, 0, i);
				if (Find(path) != null)
				{
					var result = new List<string> { path };
					if (i < n)
					{
						if (parts == 2) result.Add(string.Join(" ", words, i, n - i));
						else
						{
							result.Add(words[i]);
							if (i + 1 < n) result.Add(string.Join(" ", words, i + 1, n - i - 1));
						}
					}
					return result.ToArray();
				}
			}
			return new[] { string.Join(" ", words, 0, Math.Min(shortest, n)) };
		}

		// An active object by path, as GameObject.Find; a step "name#n" is the n-th of the active siblings of that name.
		public static GameObject Find(string path)
		{
			int numbered = path.IndexOf('#');
			if (numbered < 0) return GameObject.Find(path);
			int cut = path.LastIndexOf('/', numbered);
			GameObject go = cut < 0 ? null : GameObject.Find(path.Substring(0, cut));
			if (cut >= 0 && go == null) return null;
			foreach (string step in path.Substring(cut + 1).Split('/'))
			{
				string[] nameAndNumber = step.Split('#');
				int number = 1;
				if (nameAndNumber.Length > 1 && !int.TryParse(nameAndNumber[1], out number)) return null;
				IEnumerable<GameObject> siblings = go == null ? EngineHost.RootObjects : Children(go);
				go = null;
				foreach (GameObject sibling in siblings)
					if (sibling.activeSelf && sibling.name == nameAndNumber[0] && --number == 0) { go = sibling; break; }
				if (go == null) return null;
			}
			return go;
		}

		static IEnumerable<GameObject> Children(GameObject go)
		{
			foreach (Transform child in go.transform) yield return child.gameObject;
		}

		static IEnumerable<MethodInfo> Methods(Type type)
		{
			for (Type t = type; t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) yield return m;
		}

		// The argument as the receiving method takes it; a Vector2/Vector3 is typed x,y or x,y,z. After a method that takes
		// no argument, x,y is the screen point that the finger touches (an empty space's collider).
		static object Argument(GameObject go, string method, string text)
		{
			MethodInfo m = go.GetComponents<Component>().SelectMany(c => Methods(c.GetType())).FirstOrDefault(x => x.Name == method && x.GetParameters().Length == 1);
			Type type = m == null ? typeof(Vector2) : m.GetParameters()[0].ParameterType;
			if (type != typeof(Vector2) && type != typeof(Vector3))
				return Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
			string[] xyz = text.Split(',');
			if (xyz.Length != (type == typeof(Vector2) ? 2 : 3)) throw new FormatException("a " + (m == null ? "screen point" : type.Name) + " is typed " + (type == typeof(Vector2) ? "x,y" : "x,y,z"));
			float[] v = Array.ConvertAll(xyz, x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture));
			if (m == null) EngineHost.PointerPosition = new Vector3(v[0], v[1], 0f);
			return m == null ? null : type == typeof(Vector2) ? new Vector2(v[0], v[1]) : (object)new Vector3(v[0], v[1], v[2]);
		}

		// The screen: active objects under the path with each label's text, sprite's name and input's value.
		public static string Show(string path)
		{
			GameObject go = Find(path);
			if (go == null) return "no object " + path + "\n";
			var sb = new StringBuilder();
			Show(go.transform, 0, sb);
			return sb.ToString();
		}

		// The 2nd, 3rd... of active siblings that share a name are printed name#2, name#3..., as they are typed back.
		static void Show(Transform t, int depth, StringBuilder sb, int number = 1)
		{
			if (!t.gameObject.activeSelf) return;
			sb.Append(' ', depth * 2).Append(t.name);
			if (number > 1) sb.Append('#').Append(number);
			UILabel label = t.GetComponent<UILabel>();
			// a label that the game has made fully transparent shows no text
			if (label != null) sb.Append(" [label] ").Append(label.alpha > 0f ? (label.text ?? "").Replace("\n", "\\n") : "");
			UISprite sprite = t.GetComponent<UISprite>();
			if (sprite != null) sb.Append(" [sprite] ").Append(sprite.spriteName);
			UIInput input = t.GetComponent<UIInput>();
			if (input != null) sb.Append(" [input] ").Append(input.value);
			sb.Append('\n');
			var seen = new Dictionary<string, int>();
			foreach (Transform child in t)
			{
				if (!child.gameObject.activeSelf) continue;
				seen[child.name] = seen.TryGetValue(child.name, out int n) ? n + 1 : 1;
				Show(child, depth + 1, sb, seen[child.name]);
			}
		}
	}
}
