/*
 * Runs the rounds of a key-matching game. Each round goes from a start screen to an icon preview,
 * then to play, where visitors spawn one at a time and walk left, and ends on a win, loss or
 * next-level screen. Most state is static, so the visitor scripts can read keyList and manList and
 * call GetTodo and SetKingMood without a reference. gameState goes from 0 (start screen) to 1
 * (preview), 2 (play) and 3 (ended): StartNewGame sets 1, ShowIcon sets 2, and Update sets 3.
 * Start must run first, because it finds every effect and interface object by name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameManager : MonoBehaviour {
	public AudioClip a_win;
	public AudioClip a_fail;
	public AudioClip a_arrowFX;
	public AudioClip a_tarFX;
	public AudioClip a_featherFX;
	public AudioClip a_water;
	public AudioClip a_catapult;
	public AudioClip a_crash;


	/// <summary>
	/// Display text for each key; entry k is what is shown for the key that ManScript reads as
	/// inputKey k.
	/// </summary>
	public static string[] keyPool = {
		"1",
		"2",
		"3",
		"4",
		"5"
	};
	
	public static string[] iconList = {
		"PASS",
		"MOAT",
		"CATAPULT",
		"TAR & FEATHER",
		"ARROWS"
	};
	
	public static float movementSpeed;
	public static float spawnDelay;
	public static int level;
	public static int manToSpawn;
	public static int grumpiness;
	public static int grumpinessLimit;
	
	/// <summary>
	/// Maps a job index to an index into keyPool, so job j is answered by key keyList[j].
	/// </summary>
	public static List<int> keyList = new List<int>();
	/// <summary>
	/// Visitors on screen; SpawnNewMan adds to it, ManScript removes a visitor at the Door, and a
	/// new visitor spawns only while it is empty.
	/// </summary>
	public static List<GameObject> manList = new List<GameObject>();
	
	public static ParticleSystem fx_Tar;
	public static ParticleSystem fx_Feather;
	public static ParticleSystem fx_Arrow;
	public static GameObject fx_Rawr;
	public static bool showKingFX;

	public static float spawnTimer;
	public static float spawnTime;

	public static int gameState;
	
	public GameObject man;
	
	public static GameObject ui_StartScreen;
	public static GameObject ui_IconKeyPanel;
	public static GameObject ui_IconIMG;
	public static GameObject ui_KeyText;
	public static GameObject ui_ManToGo;
	public static GameObject ui_Grumpiness;
	public static GameObject ui_Stage;
	public static GameObject ui_GameOver;
	public static GameObject ui_GameOverText;
	public static GameObject ui_DeadText;
	public static GameObject ui_MenuBar;
	public static GameObject ui_GrumpinessGameOver;
	public static GameObject ui_NextLevel;

	// Use this for initialization
	void Start () {
		// Identity mapping at first: job j is answered by key j+1 until InitNewRound reorders it.
		keyList.Add(0);
		keyList.Add(1);
		keyList.Add(2);
		keyList.Add(3);
		keyList.Add(4);
		
		fx_Tar = GameObject.Find("TarFX").GetComponent<ParticleSystem>();
		fx_Feather = GameObject.Find("FeatherFX").GetComponent<ParticleSystem>();
		fx_Arrow = GameObject.Find("ArrowFX").GetComponent<ParticleSystem>();
		fx_Rawr = GameObject.Find("rawr");
		fx_Rawr.SetActive(false);
		
		// GameObject.Find only sees active objects, so every object is looked up before any of
		// them is hidden below.
		ui_StartScreen = GameObject.Find("StartScreen");
		ui_StartScreen.SetActive(true);
		ui_IconKeyPanel = GameObject.Find("IconKeyPanel");
		ui_IconIMG = GameObject.Find("IconImage");
		ui_KeyText = GameObject.Find("KeyText");
		ui_ManToGo = GameObject.Find("ManToGo");
		ui_Grumpiness = GameObject.Find("Grumpiness");
		ui_Stage = GameObject.Find("Stage");
		ui_MenuBar = GameObject.Find("MenuBar");
		ui_GameOver = GameObject.Find("GameOver");
		ui_GameOverText = GameObject.Find("GameOverText");
		ui_DeadText = GameObject.Find("DeadText");
		ui_NextLevel = GameObject.Find("NextLevelScreen");
		ui_GrumpinessGameOver = GameObject.Find("GrumpinessGameOver");
		
		ui_IconKeyPanel.SetActive(false);
		ui_GameOver.SetActive(false);
		ui_NextLevel.SetActive(false);
		
		showKingFX = false;
		
		OpenStartScreen();
		
		Debug.Log("INIT DONE");
	}
	
	public void OpenStartScreen() {
		// Resets a whole run: level 1, ten visitors, and a loss at five grumpiness points.
		level = 1;
		grumpiness = 0;
		manToSpawn = 10;
		grumpinessLimit = 5;
		ui_Grumpiness.GetComponent<UnityEngine.UI.Text>().text = "" + grumpiness + " / " + grumpinessLimit;
		gameState = 0;
		spawnTimer = 0;
		spawnTime = 2;
		movementSpeed = 0.15f;
		// spawnDelay is not reset here and keeps its last random value.
		
		ui_StartScreen.SetActive(true);
		ui_IconKeyPanel.SetActive(false);
		ui_GameOver.SetActive(false);
		ui_MenuBar.SetActive(false);
	}

	public void StartNewGame() {
		gameState = 1;
		InitNewRound();
		ui_StartScreen.SetActive(false);
		ui_IconKeyPanel.SetActive(true);
		ui_GameOver.SetActive(false);

		// The preview sets gameState to 2 only when it finishes, so no visitor spawns during it.
		StartCoroutine(ShowIcon());

		ui_MenuBar.SetActive(true);
	
		// Visitors left from an earlier round are destroyed so the round starts with an empty
		// manList.
		for(int i = 0; i < manList.Count; i++) {
			Destroy(manList[i]);
		}
		manList.Clear();
	}
	
	private void InitNewRound() {
		// Eighteen times, an entry from the first level+1 positions is moved to the end. At level
		// 1 only positions 0 or 1 are picked; for example, picking 0 from 0,1,2,3,4 gives
		// 1,2,3,4,0.
		for(int i = 0; i < 18; i++) {
			int randomIndex = Random.Range(0, level+1);
			int val = keyList[randomIndex];
			
			keyList.RemoveAt(randomIndex);
			keyList.Add(val);
		}
		
		ui_ManToGo.GetComponent<UnityEngine.UI.Text>().text = "" + manToSpawn;
		ui_Stage.GetComponent<UnityEngine.UI.Text>().text = "" + level;
	}
	
	public void NextLevel() {
		ui_NextLevel.SetActive(false);
		// Grumpiness carries over, and visitors get slower by 0.025 per frame: 0.15 at level 1,
		// 0.125 at level 2 and 0.1 at level 3.
		level++;
		manToSpawn = 10;
		movementSpeed -= 0.025f;
		
		StartNewGame();
	}
	
	/// <summary>
	/// Appends one visitor's jobs. The first job is always 0, 1 or 2, and 3 and 4 are extras. Level
	/// 1 gives one job; level 2 adds job 3 half the time; level 3 always adds 3 or 4 and, half the
	/// time, the other as well. Any other level adds nothing.
	/// </summary>
	public static void GetTodo(List<int> todos) {
		if(level == 1) {
			todos.Add(Random.Range(0, 3));
		}
		if(level == 2) {
			todos.Add(Random.Range(0, 3));
			if(Random.Range(0, 2) == 0) {
				todos.Add(3);
			}
		}
		if(level == 3) {
			todos.Add(Random.Range(0,3));
			int val = Random.Range(3, 5);
			todos.Add(val);
			if(Random.Range(0, 2) == 0) {
				if(val == 3) {
					todos.Add(4);
				}
				else {
					todos.Add(3);
				}
			}
		}
	}

	// Update is called once per frame
	void Update () {
		if(gameState == 2) {
			
			if(manList.Count == 0) {
				// spawnTimer grows by 0.03 per frame only while no visitor is out, so a spawnDelay
				// of 0.9 waits just over 30 frames.
				if(spawnTimer > spawnDelay) {
					SpawnNewMan();
					spawnTimer = 0;
				}
				else {
					spawnTimer += 0.03f;
				}
			}
			
			MoveMan();
			
			if(grumpiness >= grumpinessLimit) {
				gameState = 3;
				GameOver();
				ui_GameOverText.GetComponent<UnityEngine.UI.Text>().text = "I am not amused!";
				ui_DeadText.GetComponent<UnityEngine.UI.Text>().text = "You will be dieded until death!";
				audio.PlayOneShot(a_fail);
			}
		}
		
		// After the last visitor leaves, spawnTimer is still 0 from its spawn, so the first empty
		// frame cannot spawn and this check ends the level; level 3 is the last.
		if(gameState == 2 && manToSpawn <= 0 && manList.Count == 0) {
			gameState = 3;
			
			if(level == 3) {
				GameOver();
				ui_GameOverText.GetComponent<UnityEngine.UI.Text>().text = "HA HA HA HA ... funny!";
				ui_DeadText.GetComponent<UnityEngine.UI.Text>().text = "You will marry my doughter!";
				audio.PlayOneShot(a_win);
			}
			else {
				ShowNextLevelScreen();
			}
		}
		
		if(showKingFX == true) {
			// Stops the running roar, so the sprite shows a full second after the latest mood change.
			StopCoroutine("Rawr");
			// Both calls use the name, since StopCoroutine by name only stops coroutines started
			// by name.
			StartCoroutine("Rawr");
			showKingFX = false;
		}
	}
	
	/// <summary>
	/// Shows level+2 icons for two seconds each: three at level 1, up to all five at level 3,
	/// matching the jobs GetTodo can give at that level. Icon i is paired with keyPool[keyList[i]].
	/// </summary>
	IEnumerator ShowIcon() {
		for(int i = 0; i < level+2; i++) {
			ui_IconIMG.GetComponent<UnityEngine.UI.Image>().sprite = ImageManager.img_IconList[i];
			ui_KeyText.GetComponent<UnityEngine.UI.Text>().text = "" + keyPool[keyList[i]];
			yield return new WaitForSeconds(2f);
		}
		ui_IconKeyPanel.SetActive(false);
		gameState = 2;
	}
	
	IEnumerator Rawr() {
		fx_Rawr.SetActive(true);
		yield return new WaitForSeconds(1f);
		fx_Rawr.SetActive(false);
	}
	
	public void ShowNextLevelScreen() {
		ui_NextLevel.SetActive(true);
	}
	
	public void GameOver() {
		ui_GameOver.SetActive(true);
	}
	
	/// <summary>
	/// Positive values come from a wrong visitor and negative ones from a gate collision, and each
	/// call asks Update to show the roar.
	/// </summary>
	public static void SetKingMood(int value) {
		grumpiness += value;
		ui_Grumpiness.GetComponent<UnityEngine.UI.Text>().text = "" + grumpiness + " / " + grumpinessLimit;
		
		showKingFX = true;
	}
	
	public void SpawnNewMan() {
		// Visitors appear at x 18 and MoveMan walks them left by movementSpeed every frame.
		GameObject manInst = (GameObject)Instantiate(man, new Vector2(18f, -6f), man.transform.rotation);
		manList.Add(manInst);
		
		manToSpawn--;
		
		ui_ManToGo.GetComponent<UnityEngine.UI.Text>().text = "" + manToSpawn;
		
		// A value from 0 to 1.5, used as the wait before the next visitor once this one is gone.
		spawnDelay = Random.Range(0f, 1.5f);
	}
	
	private void MoveMan() {
		foreach(GameObject man in manList) {
			man.transform.position = new Vector2(man.transform.position.x-movementSpeed, man.transform.position.y);
		}
	}
}
