using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine;

/// <summary>
/// Plays the host's part on the stand-in engine: builds the scene that Unity would load, runs it in
/// real time and turns the keys typed into key presses and the clicks of the scene's buttons.
/// </summary>
public static class Program {
	public static void Main() {
		GameManager game = BuildScene();
		Console.WriteLine("1-5: jobs   s: start   n: next level   m: menu   q: quit");
		Engine.Frame();
		Stopwatch clock = Stopwatch.StartNew();
		while(true) {
			while(Console.KeyAvailable) {
				char key = Console.ReadKey(true).KeyChar;
				if(key == 'q') {
					return;
				}
				if(key >= '1' && key <= '5') {
					Engine.Press(KeyCode.Alpha1 + (key - '1'));
				}
				if(key == 's' && GameManager.ui_StartScreen.activeSelf) {
					game.StartNewGame();
				}
				if(key == 'n' && GameManager.ui_NextLevel.activeSelf) {
					game.NextLevel();
				}
				if(key == 'm' && GameManager.ui_GameOver.activeSelf) {
					game.OpenStartScreen();
				}
			}
			if(clock.Elapsed.TotalSeconds > Engine.frame * Engine.step) {
				Engine.Frame();
			}
			else {
				Thread.Sleep(1);
			}
		}
	}

	/// <summary>
	/// Empties the scene and builds the game's: the manager and the UI that it finds by name, the
	/// icons, the visitor prefab, and the Start, Gate and Door zones on the visitors' path.
	/// </summary>
	public static GameManager BuildScene() {
		Engine.Clear();
		GameObject manager = new GameObject("_GameManager");
		GameManager game = Assets(manager.AddComponent<GameManager>());
		manager.AddComponent<AudioSource>();
		foreach(string name in new string[] { "TarFX", "FeatherFX", "ArrowFX" }) {
			new GameObject(name).AddComponent<ParticleSystem>();
		}
		new GameObject("rawr").AddComponent<SpriteRenderer>().sprite = new Sprite { name = "rawr" };
		foreach(string name in new string[] { "StartScreen", "IconKeyPanel", "MenuBar", "GameOver", "NextLevelScreen", "GrumpinessGameOver" }) {
			new GameObject(name);
		}
		new GameObject("IconImage").AddComponent<UnityEngine.UI.Image>();
		foreach(string name in new string[] { "KeyText", "ManToGo", "Grumpiness", "Stage", "GameOverText", "DeadText" }) {
			new GameObject(name).AddComponent<UnityEngine.UI.Text>();
		}
		
		ImageManager images = new GameObject("ImageManager").AddComponent<ImageManager>();
		for(int i = 0; i < 5; i++) {
			typeof(ImageManager).GetField("img_Icon0" + (i+1)).SetValue(images, new Sprite { name = GameManager.iconList[i] });
		}
		
		GameObject man = new GameObject("man");
		ManScript visitor = Assets(man.AddComponent<ManScript>());
		man.AddComponent<GateScript>();
		man.AddComponent<AudioSource>();
		man.AddComponent<Rigidbody2D>();
		man.AddComponent<BoxCollider2D>().size = new Vector2(1, 2);
		visitor.pic = Child(man, "pic");
		visitor.icon01 = Child(man, "icon01");
		visitor.icon02 = Child(man, "icon02");
		visitor.icon03 = Child(man, "icon03");
		game.man = Engine.Prefab(man);
		
		// Visitors enter at x 18 and walk left: Start 5 units on, the Gate 18 further (two seconds at
		// level 1's 0.15 a frame), then the Door.
		Zone("Start", 12);
		Zone("Gate", -6);
		Zone("Door", -10);
		return game;
	}

	/// <summary>
	/// Gives each empty clip and sprite field a blank placeholder named after the field.
	/// </summary>
	private static T Assets<T>(T script) where T : Component {
		foreach(FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public)) {
			if(f.GetValue(script) == null && (f.FieldType == typeof(AudioClip) || f.FieldType == typeof(Sprite))) {
				UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(f.FieldType);
				asset.name = f.Name;
				f.SetValue(script, asset);
			}
		}
		return script;
	}

	private static GameObject Child(GameObject parent, string name) {
		GameObject child = new GameObject(name);
		child.AddComponent<SpriteRenderer>();
		child.transform.parent = parent.transform;
		return child;
	}

	private static void Zone(string tag, float x) {
		GameObject zone = new GameObject(tag);
		zone.tag = tag;
		zone.transform.position = new Vector2(x, -6f);
		BoxCollider2D box = zone.AddComponent<BoxCollider2D>();
		box.isTrigger = true;
		box.size = new Vector2(1, 4);
	}
}
