// The scene, as Unity would load it: the root objects that the game's code looks up by path, and one object
// for each of the game's controllers (every class reached through a static instance or inst), with the
// inspector values given as "Type.field=value" set before Awake.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public static class GameScene
	{
		// Controllers whose Awake others' Awake relies on wake first, as the scene's script execution order has it.
		static readonly string[] first = { "GameModes", "Res", "clickManager", "iUI", "Tutorial", "bgMusic" };
		// Controllers that live under another object of the scene, by that object's path.
		static readonly Dictionary<string, string> parents = new Dictionary<string, string>
		{
			{ "Dialogue", "iUI/root" },
			{ "Inventory", "iUI/root/inventory" },
			{ "CraftingPanel", "iUI/root" },
			{ "MultyItemPanel", "iUI/root" },
		};
		// Controllers that share another's object: the profile's save (UserSettings' object tree) holds the HUD's
		// difficulty, which a new game resets with the rest of the progress, and the tutorial's "don't show again";
		// the tutorial finds the HUD's parts under its own object.
		static readonly Dictionary<string, string> sharing = new Dictionary<string, string> { { "UserSettings", "iUI" }, { "Tutorial", "iUI" } };
		// Controllers on the main camera: they draw after it renders (OnPostRender) and take its shots.
		static readonly string[] onCamera = { "GLPath", "lines" };
		// The screens, whose first child SceneController shows and hides; they start hidden.
		static readonly string[] screens = { "MenuController", "MapController", "LoadingController", "IntroController", "VideoController",
			"LogoController", "CEController", "MoreGamesController", "ShopController", "SurveyController", "MGController" };
		// The screens whose code reaches that first child as "back" (the map's paths, the mini-game's parent).
		static readonly string[] backFirst = { "MapController", "MGController" };
		// The games that the more games screen lists, in the order of its entries.
		static readonly string[] games = { "https://example.com/games/1", "https://example.com/games/2" };
		// Inspector values of the scene itself (no difficulty is chosen yet).
		static readonly string[] sceneValues = { "iUI.Language=English", "iUI.Difficult=-1" };

		// The game's controllers, each on its own object named after its class.
		public static IEnumerable<Type> Controllers()
		{
			return typeof(SceneController).Assembly.GetTypes()
				.Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract
					&& t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
						.Any(f => (f.Name == "instance" || f.Name == "inst") && f.FieldType == t))
				.OrderBy(t => Array.IndexOf(first, t.Name) is int i && i >= 0 ? i : first.Length)
				.ThenBy(t => t.Name, StringComparer.Ordinal);
		}

		public static string FindAssets()
		{
			for (var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, "Assets"))) return Path.Combine(d.FullName, "Assets");
			return Path.Combine(Environment.CurrentDirectory, "Assets");
		}

		public static void Build(IEnumerable<string> settings)
		{
			Engine.Reset();
			Application.dataPath = FindAssets();
			PlayerPrefs.Reload();
			Engine.BeginLoad();
			try
			{
				var fader = new GameObject("Fader", typeof(RectTransform));
				Child(fader, "fade").AddComponent<UnityEngine.UI.Image>();
				Child(fader, "focusout");
				var twoD = new GameObject("2D");
				var cam = Child(twoD, "cam_main");
				cam.tag = "MainCamera";
				cam.AddComponent<Camera>();
				Child(twoD, "cam_ui").AddComponent<Camera>();
				Child(twoD, "cam_hl").AddComponent<Camera>();
				var level = new GameObject("Level");
				foreach (var n in new[] { "Background", "Map", "Units", "Foreground", "Env", "Buildings", "WayPoints" }) Child(level, n);
				level.transform.Find("Background").gameObject.AddComponent<clickable>();
				var made = new Dictionary<string, GameObject>();
				foreach (var type in Controllers())
				{
					string with;
					if (sharing.TryGetValue(type.Name, out with)) { Inspector(made[with].AddComponent(type)); continue; }
					if (onCamera.Contains(type.Name)) { Inspector(cam.AddComponent(type)); continue; }
					if (type == typeof(LayerMapController)) { Inspector(MapLayers(level).AddComponent(type)); continue; }
					var go = made[type.Name] = new GameObject(type.Name, typeof(RectTransform));
					string parent;
					if (parents.TryGetValue(type.Name, out parent))
						go.transform.SetParent(made[parent.Split('/')[0]].transform.Find(parent.Substring(parent.IndexOf('/') + 1)), false);
					// A window's first child is its frame, closed until the window shows.
					if (typeof(ui_window).IsAssignableFrom(type)) Child(go, "window").SetActive(false);
					else Child(go, backFirst.Contains(type.Name) ? "back" : "root").SetActive(!screens.Contains(type.Name));
					if (type == typeof(MapController)) Map(go);
					if (type == typeof(MGController)) Make(go, "back/game");
					if (type == typeof(MoreGamesController)) for (int g = 1; g <= games.Length; g++) Make(go, "root/game" + g);
					if (type == typeof(MenuController)) Logo(go);
					if (type == typeof(windowProfiles)) Make(go, "window/content/up/List").AddComponent<UnityEngine.UI.ToggleGroup>();
					if (type == typeof(windowAchivments)) Make(go, "window/content/List/ScrollPanel");
					if (type == typeof(windowExtras)) Extras(go);
					if (type == typeof(iUI)) { UIPanel(go); Make(go, "root/ceItems"); Bonuses(go); InventoryPanel(go); Objectives(go); Counters(go); TutorialHint(go); }
					if (type == typeof(windowTableOfRecords)) Make(go, "window/content/up/UserList");
					if (type == typeof(windowWinner)) WinnerStars(go);
					if (type == typeof(Dialogue)) DialogueFrame(go);
					Inspector(go.AddComponent(type));
					if (type == typeof(Players)) UserInfo(((Players)go.GetComponent(type)).UserInfo);
					if (type == typeof(MoreGamesController)) ((MoreGamesController)go.GetComponent(type)).messages = games;
				}
				// The designers' bake tool, on an object of its own (not a controller: nothing looks it up).
				new GameObject("BG2Tex").AddComponent<BG2Tex>();
				// The scene's language switch, which loads its language's texts at Start (English, as iUI's).
				new GameObject("LanguageController_js").AddComponent<LanguageController_js>();
				Manager((GameController)made["GameController"].GetComponent(typeof(GameController)));
				foreach (var s in sceneValues.Concat(settings)) Set(s);
			}
			finally { Engine.EndLoad(); }
		}

		// The level scripts of the chapter: the scene's EL8Manager, which GameController's inspector field gameManager holds.
		static void Manager(GameController gc)
		{
			gc.gameManager = new GameObject("EL8Manager").AddComponent<EL8Manager>();
		}

		// The level's map (Level/Map), where LayerMapController sits over the layers that a level's load turns on by its name:
		// el8level22's ground, which the drained canals fade in, level 44's field, which fades out once the generator runs,
		// and level 45's flares that the giant's throws play.
		static GameObject MapLayers(GameObject level)
		{
			var map = level.transform.Find("Map").gameObject;
			Make(map, "el8level22/img").AddComponent<SpriteRenderer>();
			Make(map, "el8level44/img").AddComponent<SpriteRenderer>();
			Make(map, "el8level45").AddComponent<Animator>();
			return map;
		}

		// The references a controller's inspector holds: its art (blank, as art is missing here; no movie is shipped) and its prefabs,
		// the blank prefabs shipped as Assets/Resources/<Type>/<field>.prefab.
		static void Inspector(Component c)
		{
			for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (c is MapController && f.Name == "locs") f.SetValue(c, mapPages);
					if (c is MapController && f.Name == "layers") f.SetValue(c, new Transform[1]);
					// The six resources' pictures (ResDropped's list: wood, food, crystal, water, alchemy, coin).
					if (c is Res && f.Name == "res") f.SetValue(c, Enumerable.Range(0, 6).Select(i => (Sprite)Resources.Load("Art/Res/res" + i, typeof(Sprite))).ToArray());
					if (f.GetValue(c) != null || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (f.FieldType == typeof(GameObject)) f.SetValue(c, Resources.Load(t.Name + "/" + f.Name, typeof(GameObject)));
					else if (art.Contains(f.FieldType)) f.SetValue(c, Resources.Load("Art/" + t.Name + "/" + f.Name, f.FieldType));
				}
		}
		static readonly Type[] art = { typeof(Texture2D), typeof(Texture), typeof(Sprite), typeof(AudioClip), typeof(Material), typeof(Font) };

		// The profile list's prefab: a player's toggle with its "Label" (the prefab stays loaded from one start to the next).
		static void UserInfo(GameObject prefab)
		{
			if (prefab.transform.childCount > 0) return;
			prefab.AddComponent<UnityEngine.UI.Toggle>();
			Child(prefab, "Label").AddComponent<UnityEngine.UI.Text>();
		}

		// The map: six pages of ten level buttons (a button carries an EventTrigger and its number "n"), and the
		// places a page moves to as it turns.
		static void Map(GameObject map)
		{
			var art = Make(map, "back/art");
			var locations = Child(art, "locations");
			foreach (var n in new[] { "locIn", "locOut", "buttons" }) Child(art, n);
			var pages = new Transform[6];
			for (int p = 0; p < pages.Length; p++)
			{
				var buttons = Child(pages[p] = Child(locations, "page" + p).transform, "buttons");
				for (int b = 0; b < 10; b++)
				{
					var button = Child(buttons, "btn");
					button.AddComponent<UnityEngine.EventSystems.EventTrigger>();
					Child(button, "n").AddComponent<TMPro.TextMeshPro>();
				}
			}
			mapPages = pages;
			// The two mini-game buttons, btn_1 and btn_2, each with its EventTrigger.
			for (int b = 1; b <= 2; b++) Make(art, "ScrollView/content/buttonsMG/btn_" + b).AddComponent<UnityEngine.EventSystems.EventTrigger>();
		}
		static Transform[] mapPages;

		// The menu's logo, a sprite of blank art (BG2Tex bakes it).
		static void Logo(GameObject menu)
		{
			Make(menu, "back/art/logo").AddComponent<SpriteRenderer>().sprite = (Sprite)Resources.Load("Art/MenuController/logo", typeof(Sprite));
		}

		// The extras window: the pages that its code fills with pictures, the frame of the full-size view, the guide's list.
		static void Extras(GameObject window)
		{
			foreach (var page in new[] { "wallpaper", "conceptart" }) Make(window, "window/content/up/content/" + page + "/root");
			Make(window, "window/big").SetActive(false);
			// The guide's page, where its picture goes.
			Make(window, "window/content/up/content/guide/content/i");
			// The guide's list: the general guide (0) and the 60 levels, each a button named by its number with its caption.
			for (int n = 0; n <= 60; n++) Make(window, "window/content/up/buttons/guideButtons/" + n + "/txt").AddComponent<UnityEngine.UI.Text>();
		}

		// The object at PATH under parent, made with the objects on its way that aren't there yet.
		static GameObject Make(GameObject parent, string path)
		{
			foreach (var name in path.Split('/'))
				parent = parent.transform.Cast<Transform>().FirstOrDefault(t => t.name == name)?.gameObject ?? Child(parent, name);
			return parent;
		}

		// The buttons of the building panels (build here, upgrade, demolish, items): each with its trigger, image and
		// collider, its highlight "hl" and its "inactive" cover.
		static void UIPanel(GameObject ui)
		{
			var panel = Child(ui.transform.Find("root"), "UIPanel");
			for (int b = 0; b < 3; b++)
			{
				var button = Child(panel, "btn" + b);
				button.AddComponent<UnityEngine.EventSystems.EventTrigger>();
				button.AddComponent<UnityEngine.UI.Image>();
				button.AddComponent<BoxCollider>();
				foreach (var n in new[] { "hl", "inactive" }) Child(button, n).AddComponent<UnityEngine.UI.Image>();
			}
		}

		// The bonus bar: the bar that fills (the bonus icons go on it) and the hint beside it with its text.
		static void Bonuses(GameObject ui)
		{
			Make(ui, "root/bonuses/fill");
			Make(ui, "root/bonuses/InfoBonus/txt").AddComponent<UnityEngine.UI.Text>();
		}

		// The inventory's panel, with the hints of an item and of a part to craft beside it.
		static void InventoryPanel(GameObject ui)
		{
			foreach (var hint in new[] { "InfoItem", "InfoItemCrafted" }) Make(ui, "root/inventory/" + hint + "/txt").AddComponent<UnityEngine.UI.Text>();
		}

		// The HUD's task bar, which holds the level's task lines, and its timer: the fill bar and the three stars on it.
		static void Objectives(GameObject ui)
		{
			Make(ui, "root/upperPanel/panel/tasksBar/tasks");
			Make(ui, "root/upperPanel/panel/panelsArt/time/fill");
			for (int s = 0; s < 3; s++) Make(ui, "root/upperPanel/panel/panelsArt/time/stars/star" + s);
		}

		// The HUD's counters (the five resources, in ResDropped's order, the coins, the workers), each with its hint, hidden until
		// the pointer is on the counter: the counter's trigger shows the hint as the pointer enters and hides it as it leaves.
		static void Counters(GameObject ui)
		{
			string[] counters = { "r1", "r2", "r3", "r4", "r5", "coins", "workers" }, hints = { "wood", "food", "crystal", "water", "alchemy", "coins", "workers" };
			for (int c = 0; c < counters.Length; c++)
			{
				var counter = Make(ui, "root/upperPanel/panel/" + counters[c]);
				counter.AddComponent<UnityEngine.UI.Text>();
				var hint = Child(counter, "hint");
				Child(hint, "txt").AddComponent<UnityEngine.UI.Text>().text = "UI.Hint." + hints[c];
				hint.SetActive(false);
				var trigger = counter.AddComponent<UnityEngine.EventSystems.EventTrigger>();
				var enter = new UnityEngine.EventSystems.EventTrigger.Entry { eventID = UnityEngine.EventSystems.EventTriggerType.PointerEnter };
				enter.callback.AddListener(d => UIAnim.instance.HintShow(counter.transform));
				var exit = new UnityEngine.EventSystems.EventTrigger.Entry { eventID = UnityEngine.EventSystems.EventTriggerType.PointerExit };
				exit.callback.AddListener(d => UIAnim.instance.HintHide(counter.transform));
				trigger.delegates.Add(enter);
				trigger.delegates.Add(exit);
			}
		}

		// The win window's three stars, hidden until won, on the object that receives their flight's animation events.
		static void WinnerStars(GameObject window)
		{
			var stars = Make(window, "window/content/up/Stars");
			stars.AddComponent<UIAnimEvents>();
			for (int s = 1; s <= 3; s++) Child(stars, "0" + s).SetActive(false);
		}

		// The tutorial's hint window: its text and its "click" line; hidden until a hint shows.
		static void TutorialHint(GameObject ui)
		{
			var hint = Make(ui, "root/Tutorial/root");
			Make(hint, "window/text").AddComponent<UnityEngine.UI.Text>();
			Make(hint, "window/click");
			hint.SetActive(false);
		}

		// The dialogue's frame: its text, the speakers' places, the cloud, the portrait's image and the background;
		// hidden until a dialogue shows.
		static void DialogueFrame(GameObject dialogue)
		{
			var frame = Make(dialogue, "root/frame");
			frame.AddComponent<CanvasGroup>();
			Make(frame, "text").AddComponent<UnityEngine.UI.Text>();
			foreach (var n in new[] { "avatar1", "avatar2", "cloud" }) Make(frame, n);
			Make(frame, "avatar_rt").AddComponent<UnityEngine.UI.RawImage>();
			Make(frame, "back/back").AddComponent<UnityEngine.UI.Image>();
			frame.SetActive(false);
			frame.transform.parent.gameObject.SetActive(false);
		}

		static GameObject Child(Transform parent, string name) { return Child(parent.gameObject, name); }
		static GameObject Child(GameObject parent, string name)
		{
			var g = new GameObject(name, typeof(RectTransform));
			g.transform.SetParent(parent.transform, false);
			return g;
		}

		// "Type.field=value": an inspector value of the live controller of that type.
		public static void Set(string setting)
		{
			int dot = setting.IndexOf('.'), eq = setting.IndexOf('=');
			if (dot < 0 || eq < dot) throw new ArgumentException("not Type.field=value: " + setting);
			var target = Find(setting.Substring(0, dot));
			string name = setting.Substring(dot + 1, eq - dot - 1);
			var f = target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f == null) throw new ArgumentException("no field " + setting.Substring(0, eq));
			f.SetValue(target, Convert(setting.Substring(eq + 1), f.FieldType));
		}

		public static object Convert(string value, Type type)
		{
			if (type.IsEnum) return Enum.Parse(type, value, true);
			// An object argument, as a scene button passes one: the object at that path.
			if (type == typeof(GameObject)) return At(value);
			if (type == typeof(Transform)) return At(value).transform;
			return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		// The object at PATH, where a part "name[n]" is the n-th of the siblings of that name ("Farm[2]", the second Farm).
		public static GameObject At(string path)
		{
			int open = path.IndexOf('[');
			if (open < 0) return GameObject.Find(path);
			int slash = path.LastIndexOf('/', open);
			var parent = At(path.Substring(0, slash));
			Transform t = parent ? parent.transform : null;
			foreach (var part in path.Substring(slash + 1).Split('/'))
			{
				int n = part.IndexOf('[');
				if (!t) return null;
				t = n < 0 ? t.Find(part) : t.Cast<Transform>().Where(c => c.name == part.Substring(0, n)).ElementAtOrDefault(int.Parse(part.Substring(n + 1).TrimEnd(']')) - 1);
			}
			return t ? t.gameObject : null;
		}

		// The live component of a type, found by its class name.
		public static Component Find(string typeName)
		{
			var type = typeof(SceneController).Assembly.GetType(typeName) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + typeName);
			if (type == null) throw new ArgumentException("no type " + typeName);
			var found = UnityEngine.Object.FindObjectsOfType(type).FirstOrDefault()
				?? Engine.AllComponents(type).FirstOrDefault();
			if (found == null) throw new ArgumentException("no live " + typeName);
			return (Component)found;
		}
	}
}
