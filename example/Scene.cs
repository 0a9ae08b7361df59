// The scene that Unity would load for the scripts: every object they look up, with blank stand-ins for the art
// and the sounds; and the host's reach into it (objects by path, a button's call, the status line).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Scene
{
	public static GameUI UI;

	// Child paths that GameUI's scripts walk, per window ("1/0/3/5": child 1, its child 0, then 3, then 5)
	static Dictionary<string, string> Paths = new Dictionary<string, string>
	{
		["Hearts"] = "2", ["GameOver"] = "3", ["PauseUI"] = "0", ["Difficulty"] = "1", ["InventoryGun"] = "1", ["Tutorial"] = "11",
		["Ranking"] = "2/4 5/0", ["RankingList"] = "0/1 1/1 2/1 3/1 4/2", ["Stage"] = "2/0 3/1", ["PetRoomList"] = "0/3",
		["PetWindow"] = "0/3/0/5 0/5/0 1/10/0", ["MapWindow"] = "0/0/10 0/1/10 0/2/10 2/2 3/2",
		["ItemWindow"] = "0/4/0/4 0/5/1 0/9/0/4 0/9/1/4 0/9/2/4 1/0/0/5 1/0/1/5 1/0/2/5 1/0/3/5 1/8/1 1/10/1"
	};

	static string[] Hidden = { "GameOver", "PauseUI", "Ranking", "Shop", "GameClear", "PetWindow", "ItemWindow" };

	public static void Boot(bool tutorial, string dataDir, int seed)
	{
		Engine.Reset();
		if(dataDir != null)
			Engine.DataPath = dataDir;
		UnityEngine.Random.InitState(seed);
		Build(tutorial);
		// A new start makes the game's singleton anew, reading the saves of this start; then the scene's first frame
		typeof(GameManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Activator.CreateInstance(typeof(GameManager), true));
		Engine.Step(0);
	}

	public static void Build(bool tutorial)
	{
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();

		ResourceBank bank = new GameObject("ResourceBank").AddComponent<ResourceBank>();
		foreach(FieldInfo f in typeof(ResourceBank).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			f.SetValue(bank, f.FieldType.Name switch
			{
				"AudioClip" => new AudioClip { name = f.Name },
				"Font" => new Font { name = f.Name },
				"Sprite[]" => Sprites(f.Name, 3),
				"GameObject" => Engine.Prefab(f.Name),
				_ => null
			});
		}
		bank.FlaskObject = Body(Engine.Prefab("Flask"), "Flask");
		bank.FlaskObject.AddComponent<EnemyBlock>().Explosion = bank.ExplosionParticle;
		bank.EnemyBullet = Shot("EnemyBullet", "EnemyBullet");
		bank.BombItem = Item("BombItem", ItemType.Bomb, 0, 0);
		// The four items by ItemID, then the gold and the life pickups
		bank.Items = new[] { Item("Freeze", ItemType.Item, 0, 100), Item("Shield", ItemType.Item, 1, 150), Item("Frenzy", ItemType.Item, 2, 200),
			Item("Life", ItemType.Item, 3, 300), Item("Gold", ItemType.Gold, 0, 0), Item("ExtraLife", ItemType.Life, 0, 0) };
		bank.Pets = Enum.GetValues<PetEffect>().Select(e =>
		{
			GameObject pet = Body(Engine.Prefab("Pet_" + e), size: 0);
			pet.AddComponent<Pet>().Effect = e;
			return pet;
		}).ToArray();

		// Lanes 0..3 (start, end), 4, the bowling alley (5; it comes down to y 15, its spawn points to the lanes' starts)
		// and the legs 6..9 (they come down to the lanes' starts), each with a spawn point
		GameObject manager = new GameObject("EnemyManager");
		Transform t = manager.transform;
		for(int i = 0; i < 4; i++)
			Child(Child(t, "Lane" + i, X(i, 10), 10), "End", X(i, -10), -10);
		Child(t, "Idle", 0, 0);
		Transform alley = Child(t, "Bowling", 0, 40);
		for(int i = 0; i < 4; i++)
		{
			Child(alley, "Spawn" + i, X(i, 10), 35);
			Child(Child(t, "Leg" + i, X(i, 10), 40), "Spawn", X(i, 10), 40);
		}
		manager.AddComponent<AudioSource>().clip = bank.BGS_TickTock15;
		EnemyManager enemies = manager.AddComponent<EnemyManager>();
		enemies.BGM = manager.AddComponent<AudioSource>();
		enemies.BGS = manager.AddComponent<AudioSource>();
		enemies.BGM.clip = new AudioClip { name = "BGM" };
		enemies.BGM.Play();
		enemies.Enemies = new[] { Foe("Pumpkin"), Foe("Ghost"), Foe("Mummy"), Foe("Shooter", shooter: true), Foe("Alchemist", flask: true) };
		enemies.Bombkin = new[] { Foe("Bombkin", suicidal: true) };
		enemies.Bat = Foe("Bat");
		enemies.EndBomb = Engine.Prefab("EndBomb");
		enemies.FireWorks = new[] { Engine.Prefab("FireWork0"), Engine.Prefab("FireWork1") };

		Player player = Body(new GameObject("Player")).AddComponent<Player>();
		player.Bullets = new[] { Shot("Candy", "Bullet"), Shot("Platinum", "Bullet"), Shot("Golden", "Bullet") };
		player.FireRate = new[] { 0.25f, 0.1f, 0.15f };
		GameObject explosion = Shot("Explosion", "Bullet", 5);
		explosion.GetComponent<Bullet>().Explosive = true;
		player.Bomb = Shot("Bomb", "Bullet");
		player.Bomb.GetComponent<Bullet>().SpawnOnTrigger = explosion;
		player.AnimSprites = Sprites("Player", 3);

		for(int i = 0; i < 4; i++)
		{
			Barrier barrier = Body(new GameObject("Barrier"), "Barrier", 2).AddComponent<Barrier>();
			barrier.transform.position = new Vector3(X(i, -4), -4);
			barrier.Health = barrier.IntialHealth = 300;
			barrier.States = Sprites("Barrier", 3);
		}
		Child(Body(new GameObject("MainGameBG"), size: 0).transform, "Ground", 0, -28);

		// GameUI: child 0 the menu, child 1 the main game UI (child 6 the countdown), then a node per field
		UI = new GameObject("GameUI").AddComponent<GameUI>();
		UI.TutorialMode = tutorial;
		UI.Player = player;
		UI.Prefab_Notification = Engine.Prefab("Notification");
		UI.Prefab_Notification.AddComponent<UILabel>();
		UI.Sprite_Mute = new Sprite { name = "Mute" };
		UI.Sprite_UnMute = new Sprite { name = "UnMute" };
		UI.StageIntroBG = Sprites("StageIntroBG", 3);
		Node(UI.transform, "Menu");
		Node(UI.transform, "Game", "6");
		foreach(FieldInfo f in typeof(GameUI).GetFields())
		{
			if(f.GetValue(UI) != null)
				continue;
			GameObject n = Node(UI.transform, f.Name, Paths.GetValueOrDefault(f.Name, ""));
			n.SetActive(!Hidden.Contains(f.Name));
			if(f.FieldType == typeof(UILabel))
				n.AddComponent<LocalizeFont>();
			f.SetValue(UI, f.FieldType == typeof(GameObject) ? n : Get(n, f.FieldType));
		}
		UI.BombCount.GetComponent<AudioSource>().clip = bank.UIBuzzer;

		GameObject key = new GameObject("MelodicKey");
		key.AddComponent<AudioSource>().clip = new AudioClip { name = "Key" };
		key.AddComponent<MelodicKey>();
	}

	// The lanes draw closer towards their starts, far off at the top
	static float X(int lane, float y)
	{
		return (-6 + 4 * lane) * (30 - y) / 40;
	}

	static Sprite[] Sprites(string name, int count)
	{
		return Enumerable.Range(0, count).Select(i => new Sprite { name = name + i }).ToArray();
	}

	static Transform Child(Transform parent, string name, float x, float y)
	{
		Transform c = new GameObject(name).transform;
		c.parent = parent;
		c.position = new Vector3(x, y);
		return c;
	}

	// A sprite, and a box of that size unless 0
	static GameObject Body(GameObject go, string tag = "Untagged", float size = 1)
	{
		go.tag = tag;
		go.AddComponent<SpriteRenderer>().sprite = new Sprite { name = go.name };
		if(size > 0)
			go.AddComponent<Collider2D>().size = new Vector2(size, size);
		return go;
	}

	static GameObject Shot(string name, string tag, float size = 1)
	{
		GameObject go = Body(Engine.Prefab(name), tag, size);
		go.AddComponent<Bullet>().Candies = new Sprite[0];
		return go;
	}

	static GameObject Foe(string name, bool suicidal = false, bool shooter = false, bool flask = false)
	{
		GameObject go = Body(Engine.Prefab(name));
		go.AddComponent<Rigidbody2D>().gravityScale = 0;
		Enemy e = go.AddComponent<Enemy>();
		e.Walk = Sprites(name + "Walk", 2);
		e.Eat = Sprites(name + "Eat", 2);
		e.Suicidal = suicidal;
		e.Shooters = shooter;
		e.FlaskSpawner = flask;
		return go;
	}

	static GameObject Item(string name, ItemType type, int id, int price)
	{
		GameObject go = Body(Engine.Prefab(name));
		go.AddComponent<TweenScale>();
		Items item = go.AddComponent<Items>();
		item.Type = type;
		item.ItemID = id;
		item.Price = price;
		item.PCS = 10;	// the gold a pickup gives
		return go;
	}

	// A UI node: a widget with every NGUI part the scripts ask of one, and the children that the paths walk
	static GameObject Node(Transform parent, string name, string paths = "")
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.AddComponent<UILabel>(); go.AddComponent<UI2DSprite>(); go.AddComponent<UIButton>(); go.AddComponent<UIPanel>();
		go.AddComponent<UIProgressBar>(); go.AddComponent<BoxCollider>(); go.AddComponent<AudioSource>(); go.AddComponent<ParticleSystem>();
		go.AddComponent<TweenPosition>(); go.AddComponent<TweenScale>(); go.AddComponent<TweenRotation>(); go.AddComponent<TweenAlpha>(); go.AddComponent<TweenColor>();
		foreach(string path in paths.Split(' ', StringSplitOptions.RemoveEmptyEntries))
		{
			Transform t = go.transform;
			foreach(int i in path.Split('/').Select(int.Parse))
			{
				while(t.childCount <= i)
					Node(t, t.childCount.ToString());
				t = t.GetChild(i);
			}
		}
		return go;
	}

	static object Get(GameObject go, Type type)
	{
		return typeof(GameObject).GetMethod("GetComponent").MakeGenericMethod(type).Invoke(go, null);
	}

	// A scene object's name (or a GameUI field's object), then child indices: "ItemWindow/1/0/2"
	public static GameObject Find(string path)
	{
		string[] parts = path.Split('/');
		object o = GameObject.Find(parts[0]) ?? typeof(GameUI).GetField(parts[0])?.GetValue(UI);
		Transform t = (o as GameObject)?.transform ?? (o as Component)?.transform ?? throw new ArgumentException("no object " + path);
		foreach(string i in parts.Skip(1))
			t = t.GetChild(int.Parse(i));
		return t.gameObject;
	}

	// As an NGUI button does: the public method of that name on the object's script that has it
	public static void Call(string path, string method, params string[] args)
	{
		GameObject go = Find(path);
		object[] given = args.Select(Find).ToArray();
		foreach(Type t in typeof(GameUI).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Component))))
		{
			MethodInfo m = t.GetMethod(method);
			object c = m == null ? null : Get(go, t);
			if(c != null)
			{
				m.Invoke(c, m.GetParameters().Select((p, i) => i < given.Length ? given[i] : p.DefaultValue).ToArray());
				return;
			}
		}
		throw new ArgumentException("no " + method + " on " + path);
	}

	// The label, then what is set and differs from a widget's default: font, sprite, colour, panel alpha, the tweens played,
	// "locked" (BoxCollider off), the sounds playing and, outside GameUI, the position
	public static string Show(string path)
	{
		GameObject go = Find(path);
		Font font = go.GetComponent<UILabel>()?.trueTypeFont;
		Sprite sprite = go.GetComponent<UI2DSprite>()?.sprite2D ?? go.GetComponent<SpriteRenderer>()?.sprite;
		Color? c = go.GetComponent<UI2DSprite>()?.color ?? go.GetComponent<SpriteRenderer>()?.color;
		float alpha = go.GetComponent<UIPanel>()?.alpha ?? 1;
		List<string> seen = new List<string>();
		if(font != null)
			seen.Add("font " + font.name);
		if(sprite != null)
			seen.Add("sprite " + sprite.name);
		if(c != null && !c.Value.Equals(Color.white))
			seen.Add($"colour ({c.Value.r:0.##}, {c.Value.g:0.##}, {c.Value.b:0.##}, {c.Value.a:0.##})");
		if(alpha != 1)
			seen.Add("alpha " + alpha.ToString("0.##"));
		if(go.GetComponent<BoxCollider>()?.enabled == false)
			seen.Add("locked");
		foreach(Type t in new[] { typeof(TweenPosition), typeof(TweenScale), typeof(TweenRotation), typeof(TweenAlpha), typeof(TweenColor) })
		{
			if(Get(go, t) is UITweener tween && tween.State != "")
				seen.Add(t.Name + " " + tween.State);
		}
		foreach(AudioSource a in UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.gameObject == go && s.isPlaying))
			seen.Add("sound " + a.clip?.name + " pitch " + a.pitch.ToString("0.###"));
		Transform up = go.transform;
		while(up != null && up != UI.transform)
			up = up.parent;
		if(up == null)
			seen.Add("position " + go.transform.position);
		return path + ": " + go.GetComponent<UILabel>()?.text + (go.activeInHierarchy ? "" : " (hidden)") + (seen.Count > 0 ? " [" + string.Join(", ", seen) + "]" : "");
	}

	public static string Status()
	{
		GameManager g = GameManager.Instance;
		EnemyManager e = g.EnemyManager;
		return "mode=" + g.GameMode + " time=" + (int)Math.Round(e.PlayTime) + " score=" + g.Score + " best=" + g.BestScore + " lives=" + g.Life
			+ " bombs=" + g.Bombs + " gold=" + g.Gold + " fever=" + g.Fever + " enemies=" + (e.EnemyList?.Count ?? 0)
			+ " items=" + string.Join(",", Enumerable.Range(0, 4).Select(g.ItemPCS));
	}
}
