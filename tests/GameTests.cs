using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game keeps static state, so tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the example's scene and plays it through the stand-in engine's frames.
/// </summary>
public class GameTests {
	/// <summary>
	/// Tests take this buffer's length before an action and pass it to Printed, so that only the
	/// lines printed after it are searched.
	/// </summary>
	private StringWriter output = new StringWriter();
	// The Door's throw for pass (and any wrong visitor), moat and catapult.
	private static Vector2[] throws = { new Vector2(-10f, 10f), new Vector2(10f, -5f), new Vector2(40f, 35f) };
	private GameManager game;

	/// <summary>
	/// These static lists would otherwise keep the entries of the previous test's scene.
	/// </summary>
	public GameTests() {
		GameManager.keyList.Clear();
		GameManager.manList.Clear();
		ImageManager.img_IconList.Clear();
		// The output is redirected before BuildScene, so the lines printed while the scene is
		// built also land in the buffer.
		Console.SetOut(output);
		game = Program.BuildScene();
		// This one frame calls Start on the scene's behaviours before any test reads the game's
		// state.
		Engine.Frame();
	}

	private static void Frames(int count) {
		for(int i = 0; i < count; i++) {
			Engine.Frame();
		}
	}

	private static void Until(Func<bool> done) {
		// The loop stops after 5000 frames, about 83 s of game time at 1/60 s a frame. The assert
		// after it then fails the test instead of letting it hang on a state it never reaches.
		for(int i = 0; i < 5000 && !done(); i++) {
			Engine.Frame();
		}
		Assert.True(done());
	}

	private void Play(int level) {
		// The level is set before StartNewGame so that the round is built for it. gameState 2
		// follows the key previews of state 1.
		GameManager.level = level;
		game.StartNewGame();
		Until(() => GameManager.gameState == 2);
	}

	private string Printed(int from) {
		return output.ToString().Substring(from);
	}

	/// <summary>
	/// Waits for the next visitor to reach the Start zone.
	/// </summary>
	private static ManScript Arrive() {
		Until(() => GameManager.manList.Count == 1);
		ManScript man = GameManager.manList[0].GetComponent<ManScript>();
		// A visitor can be in manList before it has jobs or a shown icon, so this waits for both
		// before any key is pressed.
		Until(() => man.todoList.Count > 0 && man.icon01.activeSelf);
		return man;
	}

	/// <summary>
	/// Presses the right key for each job but the one at wrongAt, which gets the next key after it.
	/// </summary>
	private static void Answer(ManScript man, int wrongAt) {
		for(int i = 0; i < man.todoList.Count; i++) {
			// keyList maps a job to a key index from 0 to 4, and Alpha1 plus that index is its
			// key. At wrongAt the index is raised by one, and % 5 wraps it: index 4 becomes 0, so
			// Alpha1 is pressed instead of Alpha5. Each press gets its own frame because a pressed
			// key reads as down in the next frame only.
			Engine.Press(KeyCode.Alpha1 + (GameManager.keyList[man.todoList[i]] + (i == wrongAt ? 1 : 0)) % 5);
			Engine.Frame();
		}
	}

	private static void ToDoor(ManScript man) {
		// The ManScript stays referenced after its object leaves manList, so tests can still read
		// its velocity and sprites.
		Until(() => !GameManager.manList.Contains(man.gameObject));
	}

	private static ManScript Serve(int wrongAt) {
		ManScript man = Arrive();
		Answer(man, wrongAt);
		ToDoor(man);
		return man;
	}

	/// <summary>
	/// Five wrong visitors: the fifth ends the game before it reaches the Door.
	/// </summary>
	private static void Lose() {
		for(int i = 0; i < 4; i++) {
			// wrongAt 0 makes the first job's key wrong for each of these four visitors.
			Serve(0);
		}
		Answer(Arrive(), 0);
		Until(() => GameManager.gameState == 3);
	}

	/// <summary>
	/// Ten right visitors, then the frame that ends the round.
	/// </summary>
	private static void PassRound() {
		for(int i = 0; i < 10; i++) {
			Serve(-1);
		}
		Engine.Frame();
	}

	private static Color Colour(GameObject icon) {
		return icon.GetComponent<SpriteRenderer>().color;
	}

	[Fact]
	public void SceneStartShowsTheStartScreen() {
		Assert.True(GameManager.ui_StartScreen.activeSelf);
		Assert.False(GameManager.ui_IconKeyPanel.activeSelf);
		Assert.False(GameManager.ui_GameOver.activeSelf);
		Assert.False(GameManager.ui_NextLevel.activeSelf);
		Assert.False(GameManager.ui_MenuBar.activeSelf);
		Assert.Equal(5, ImageManager.img_IconList.Count);
	}

	[Fact]
	public void StartPreviewsThreeIconsWithTheirKeysThenPlays() {
		game.StartNewGame();
		Assert.Equal("1", GameManager.ui_Stage.GetComponent<UnityEngine.UI.Text>().text);
		Assert.Equal("10", GameManager.ui_ManToGo.GetComponent<UnityEngine.UI.Text>().text);
		for(int i = 0; i < 3; i++) {
			Assert.Equal(1, GameManager.gameState);
			Assert.Same(ImageManager.img_IconList[i], GameManager.ui_IconIMG.GetComponent<UnityEngine.UI.Image>().sprite);
			Assert.Equal(GameManager.keyPool[GameManager.keyList[i]], GameManager.ui_KeyText.GetComponent<UnityEngine.UI.Text>().text);
			Frames(120);
		}
		Assert.Equal(2, GameManager.gameState);
		Assert.False(GameManager.ui_IconKeyPanel.activeSelf);
	}

	[Fact]
	public void VisitorsWalkOneAtATimeAndManToGoCountsDown() {
		Play(1);
		ManScript first = Arrive();
		Assert.Equal("9", GameManager.ui_ManToGo.GetComponent<UnityEngine.UI.Text>().text);
		float x = first.transform.position.x;
		Engine.Frame();
		// At level 1, one frame moves the visitor left by movementSpeed (0.15). The comparison
		// uses four decimal places because of float rounding.
		Assert.Equal(x - GameManager.movementSpeed, first.transform.position.x, 4);
		Until(() => {
			// This runs on every frame while the first visitor walks, so a second visitor
			// appearing before the first leaves fails the test.
			Assert.True(GameManager.manList.Count <= 1);
			return !GameManager.manList.Contains(first.gameObject);
		});
		Arrive();
		Assert.Equal("8", GameManager.ui_ManToGo.GetComponent<UnityEngine.UI.Text>().text);
	}

	[Fact]
	public void JobIconsShowAtStartAsGetTodoHandedThem() {
		Play(3);
		ManScript man = Arrive();
		GameObject[] icons = { man.icon01, man.icon02, man.icon03 };
		for(int i = 0; i < 3; i++) {
			Assert.Equal(i < man.todoList.Count, icons[i].activeSelf);
			if(i < man.todoList.Count) {
				Assert.Same(ImageManager.img_IconList[man.todoList[i]], icons[i].GetComponent<SpriteRenderer>().sprite);
			}
		}
	}

	[Fact]
	public void RightKeysTurnGreenPlayCorrectAndThrowByTheJob() {
		string[] sounds = { "a_crash", "a_water", "a_catapult" };
		Play(1);
		for(int i = 0; i < 10; i++) {
			int from = output.ToString().Length;
			ManScript man = Serve(-1);
			int job = man.todoList[0];
			Assert.Same(ImageManager.img_IconList[job], man.icon01.GetComponent<SpriteRenderer>().sprite);
			Assert.Equal(Color.green, Colour(man.icon01));
			Assert.Contains("man(Clone): sound a_command_correct", Printed(from));
			Assert.Contains("_GameManager: sound " + sounds[job], Printed(from));
			Assert.Equal(throws[job], man.gameObject.rigidbody2D.velocity);
		}
		Assert.Equal(0, GameManager.grumpiness);
	}

	[Fact]
	public void AWrongKeyTurnsRedAngersTheKingAndRoarsForASecond() {
		Play(1);
		ManScript man = Arrive();
		int from = output.ToString().Length;
		Answer(man, 0);
		Assert.Equal(Color.red, Colour(man.icon01));
		Until(() => GameManager.grumpiness == 1);
		Assert.Equal("1 / 5", GameManager.ui_Grumpiness.GetComponent<UnityEngine.UI.Text>().text);
		Assert.Contains("man(Clone): sound a_command_wrong", Printed(from));
		Assert.True(GameManager.fx_Rawr.activeSelf);
		// Counted from the frame in which grumpiness reaches 1, the roar stays for 59 more frames
		// and hides on the 60th, one second at 1/60 s a frame.
		Frames(59);
		Assert.True(GameManager.fx_Rawr.activeSelf);
		Engine.Frame();
		Assert.False(GameManager.fx_Rawr.activeSelf);
	}

	[Fact]
	public void TarAndFeatherAndArrowsPlayOnlyWhenEveryKeyWasRight() {
		Play(3);
		// Raising both limits to 100 keeps the round and the game from ending while visitors
		// alternate between right and wrong.
		GameManager.manToSpawn = 100;
		GameManager.grumpinessLimit = 100;
		HashSet<string> seen = new HashSet<string>();
		// The loop ends once jobs 3 and 4 have each been seen with a right answer and with a wrong
		// one, four entries such as "True 3".
		for(int i = 0; seen.Count < 4; i++) {
			bool right = i % 2 == 0;
			int from = output.ToString().Length;
			ManScript man = Arrive();
			// -1 marks no job as wrong; otherwise only the last job's key is wrong.
			Answer(man, right ? -1 : man.todoList.Count - 1);
			ToDoor(man);
			Sprite pic = man.pic.GetComponent<SpriteRenderer>().sprite;
			string printed = Printed(from);
			bool tar = man.todoList.Contains(3), arrows = man.todoList.Contains(4);
			Assert.Equal(right && tar, printed.Contains("TarFX: particles played") && printed.Contains("FeatherFX: particles played"));
			Assert.Equal(right && tar, printed.Contains("sound a_tarFX") && printed.Contains("sound a_featherFX"));
			Assert.Equal(right && tar, pic == man.img_TF01 || pic == man.img_TF02);
			Assert.Equal(right && arrows, printed.Contains("ArrowFX: particles played") && printed.Contains("sound a_arrowFX"));
			// A wrong visitor gets the first throw, whatever its first job is.
			Assert.Equal(throws[right ? man.todoList[0] : 0], man.gameObject.rigidbody2D.velocity);
			seen.UnionWith(man.todoList.Where(job => job > 2).Select(job => right + " " + job));
		}
	}

	[Fact]
	public void AJobLeftWithoutAKeyIsWrong() {
		Play(3);
		ManScript man = Arrive();
		int from = output.ToString().Length;
		// Only the first job's key is pressed. At level 3 each visitor has at least two jobs, so
		// at least one job is left without a key.
		Engine.Press(KeyCode.Alpha1 + GameManager.keyList[man.todoList[0]]);
		ToDoor(man);
		Assert.Equal(1, GameManager.grumpiness);
		Assert.DoesNotContain("particles played", Printed(from));
		Assert.Equal(throws[0], man.gameObject.rigidbody2D.velocity);
	}

	[Fact]
	public void TheFifthWrongVisitorEndsTheGame() {
		Play(1);
		Lose();
		Assert.Equal(5, GameManager.grumpiness);
		Assert.True(GameManager.ui_GameOver.activeSelf);
		Assert.Equal("I am not amused!", GameManager.ui_GameOverText.GetComponent<UnityEngine.UI.Text>().text);
		Assert.Contains("_GameManager: sound a_fail", output.ToString());
	}

	[Fact]
	public void TenVisitorsEndTheRoundAndNextLevelIsSlowerWithFourIcons() {
		Play(1);
		PassRound();
		Assert.True(GameManager.ui_NextLevel.activeSelf);
		game.NextLevel();
		Assert.Equal(2, GameManager.level);
		// Level 2 moves visitors at 0.125 a frame, slower than level 1's 0.15.
		Assert.Equal(0.125f, GameManager.movementSpeed, 4);
		Assert.Equal("10", GameManager.ui_ManToGo.GetComponent<UnityEngine.UI.Text>().text);
		// The three earlier previews take 120 frames each, so after 360 frames the fourth icon is
		// showing and another 120 frames start play.
		Frames(360);
		Assert.Same(ImageManager.img_IconList[3], GameManager.ui_IconIMG.GetComponent<UnityEngine.UI.Image>().sprite);
		Assert.Equal(1, GameManager.gameState);
		Frames(120);
		Assert.Equal(2, GameManager.gameState);
	}

	[Fact]
	public void PassingLevelThreeWins() {
		Play(3);
		PassRound();
		Assert.True(GameManager.ui_GameOver.activeSelf);
		Assert.Equal("HA HA HA HA ... funny!", GameManager.ui_GameOverText.GetComponent<UnityEngine.UI.Text>().text);
		Assert.Contains("_GameManager: sound a_win", output.ToString());
	}

	[Fact]
	public void MenuAfterGameOverStartsAnew() {
		Play(2);
		Lose();
		game.OpenStartScreen();
		Assert.Equal(1, GameManager.level);
		Assert.Equal(0, GameManager.grumpiness);
		Assert.Equal(10, GameManager.manToSpawn);
		Assert.True(GameManager.ui_StartScreen.activeSelf);
		Assert.False(GameManager.ui_GameOver.activeSelf);
	}

	[Fact]
	public void GateScriptCalmsTheKingOnlyForAGateTaggedBody() {
		Play(1);
		ManScript man = Arrive();
		foreach(string tag in new string[] { "Untagged", "Gate" }) {
			GameObject body = new GameObject("body");
			body.tag = tag;
			body.AddComponent<BoxCollider2D>();
			// Placed on the visitor, the body's box overlaps the visitor's box in the next frame.
			// The Untagged body must leave grumpiness at 0, and the Gate body lowers it to -1.
			body.transform.position = man.transform.position;
			Engine.Frame();
			UnityEngine.Object.Destroy(body);
		}
		Assert.Equal(-1, GameManager.grumpiness);
	}

	[Fact]
	public void GetTodoHandsOutJobsByLevel() {
		// The fewest and the most jobs at levels 1, 2 and 3.
		int[][] jobCounts = { new[] { 1, 1 }, new[] { 1, 2 }, new[] { 2, 3 } };
		for(int level = 1; level <= 3; level++) {
			GameManager.level = level;
			HashSet<int> counts = new HashSet<int>();
			for(int i = 0; i < 200; i++) {
				List<int> todo = new List<int>();
				// GetTodo fills the list it is given.
				GameManager.GetTodo(todo);
				counts.Add(todo.Count);
				Assert.InRange(todo[0], 0, 2);
				if(todo.Count > 1) {
					Assert.InRange(todo[1], 3, level == 2 ? 3 : 4);
				}
				if(todo.Count > 2) {
					// With the second job at 3 or 4, a sum of 7 means the third job is the other
					// one of the two.
					Assert.Equal(7, todo[1] + todo[2]);
				}
			}
			Assert.Equal(jobCounts[level-1], new[] { counts.Min(), counts.Max() });
		}
	}

	[Fact]
	public void EveryRoundKeepsEachKeyOnce() {
		for(int level = 1; level <= 3; level++) {
			GameManager.level = level;
			game.StartNewGame();
			// Sorting the keys lets the test check that StartNewGame at each level uses each key
			// index from 0 to 4 exactly once.
			Assert.Equal(new[] { 0, 1, 2, 3, 4 }, GameManager.keyList.OrderBy(k => k));
		}
	}
}
