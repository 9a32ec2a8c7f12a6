/*
 * Drives one visitor. It takes its jobs from GameManager.GetTodo, reads one number key per job
 * while active, and acts when it touches triggers tagged Start, Gate and Door in turn. At Start it
 * turns on input and shows the job icons. At Gate it judges the answers, raises grumpiness on a
 * miss, and plays the tar, feather and arrow effects. At Door it leaves GameManager.manList and is
 * thrown. isActive and isOK are static and are reset by each new visitor's Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ManScript : MonoBehaviour {
	public AudioClip a_command_wrong;
	public AudioClip a_command_correct;
	
	public AudioClip a_boy_in;
	public AudioClip a_boy_out;
	public AudioClip a_boy_fall;
	
	public AudioClip a_girl_in;
	public AudioClip a_girl_out;
	public AudioClip a_girl_fall;

	private GameObject _gameManager;
	
	/// <summary>
	/// Job indices in order: the first is 0, 1 or 2, and any others are 3 or 4.
	/// </summary>
	public List<int> todoList = new List<int>();
	
	/// <summary>
	/// Static, so every visitor shares it; once set, all visitors not yet at the Door read input.
	/// This works because only one visitor walks at a time.
	/// </summary>
	public static bool isActive;
	private int inputKey;
	private bool keyWasDown;
	/// <summary>
	/// Set after the last job's key, or at the Door; once true, no more keys are judged.
	/// </summary>
	private bool jobIsDone;
	private int gender;
	
	/// <summary>
	/// True only while every key so far was right: the first key sets it either way, and later keys
	/// can only clear it.
	/// </summary>
	public static bool isOK;
	private int jobCount;
	
	public GameObject pic;
	public Sprite img_Normal01;
	public Sprite img_Normal02;
	public Sprite img_Tar01;
	public Sprite img_Tar02;
	public Sprite img_TF01;
	public Sprite img_TF02;
	
	public GameObject icon01;
	public GameObject icon02;
	public GameObject icon03;

	// Use this for initialization
	void Start () {
		// Found by name to reach the GameManager's clips and audio source.
		_gameManager = GameObject.Find("_GameManager");
		
		icon01.SetActive(false);
		icon02.SetActive(false);
		icon03.SetActive(false);
		
		// Clears the static flags left by the previous visitor.
		isActive = false;
		keyWasDown = false;
		jobIsDone = false;
		GameManager.GetTodo(todoList);
		jobCount = 0;
		isOK = false;
		
		// Either 0 or 1; it picks the sprite set and the fall, in and out sounds.
		gender = Random.Range(0, 2);
		if(gender == 0) {
			pic.GetComponent<SpriteRenderer>().sprite = img_Normal01;
		}
		if(gender == 1) {
			pic.GetComponent<SpriteRenderer>().sprite = img_Normal02;
		}
	}
	
	void OnTriggerEnter2D(Collider2D coll) {
		if(coll.gameObject.tag == "Start") {
			isActive = true;
			Debug.Log("Start Enter");
			
			// One icon per job, showing ImageManager's sprite for that job index.
			if(todoList.Count == 1) {
				icon01.SetActive(true);
				icon01.GetComponent<SpriteRenderer>().sprite = ImageManager.img_IconList[todoList[0]];
			}
			if(todoList.Count == 2) {
				icon01.SetActive(true);
				icon02.SetActive(true);
				icon01.GetComponent<SpriteRenderer>().sprite = ImageManager.img_IconList[todoList[0]];
				icon02.GetComponent<SpriteRenderer>().sprite = ImageManager.img_IconList[todoList[1]];
			}
			if(todoList.Count == 3) {
				icon01.SetActive(true);
				icon02.SetActive(true);
				icon03.SetActive(true);
				icon01.GetComponent<SpriteRenderer>().sprite = ImageManager.img_IconList[todoList[0]];
				icon02.GetComponent<SpriteRenderer>().sprite = ImageManager.img_IconList[todoList[1]];
				icon03.GetComponent<SpriteRenderer>().sprite = ImageManager.img_IconList[todoList[2]];
			}
		}
		
		if(coll.gameObject.tag == "Gate") {
			// Right only if every job got a key and none was wrong; for example, two jobs with one
			// key pressed give jobCount 1, which counts as wrong.
			if(isOK == true && (jobCount == todoList.Count)) {
				audio.PlayOneShot(a_command_correct);
			}
			else {
				// A job left without a key makes the visitor wrong for the effects and the Door too.
				isOK = false;
				GameManager.SetKingMood(1);
				audio.PlayOneShot(a_command_wrong);
			}
			
			// Tar and feather also switches this visitor to its tarred sprite; both effects play
			// only for a correct visitor.
			foreach(int job in todoList) {
				if(job == 3 && isOK == true) {
					GameManager.fx_Tar.Play();
					_gameManager.GetComponent<GameManager>().audio.PlayOneShot(_gameManager.GetComponent<GameManager>().a_tarFX);
					GameManager.fx_Feather.Play();
					audio.PlayOneShot(_gameManager.GetComponent<GameManager>().a_featherFX);
					if(gender == 0) {
						pic.GetComponent<SpriteRenderer>().sprite = img_TF01;
					}
					if(gender == 1) {
						pic.GetComponent<SpriteRenderer>().sprite = img_TF02;
					}
				}
				if(job == 4 && isOK == true) {
					GameManager.fx_Arrow.Play();
					_gameManager.GetComponent<GameManager>().audio.PlayOneShot(_gameManager.GetComponent<GameManager>().a_arrowFX);
				}
			}

			icon01.SetActive(false);
			icon02.SetActive(false);
			icon03.SetActive(false);
		}
		
		if(coll.gameObject.tag == "Door") {
			GameManager.manList.Remove(this.gameObject);
			// Stops this visitor from reading the next visitor's keys while it flies off.
			jobIsDone = true;
			
			// Only the first job (pass, moat or catapult) throws the visitor; tar and feather and
			// arrows were done at the Gate.
			foreach(int job in todoList) {
				if(job == 1 && isOK == true) {
					// The collider is turned off in every branch, so the thrown visitor no longer
					// touches the scene's colliders.
					gameObject.rigidbody2D.AddForce(new Vector2(10f, -5f), ForceMode2D.Impulse);
					gameObject.rigidbody2D.AddTorque(-25f, ForceMode2D.Impulse);
					gameObject.GetComponent<BoxCollider2D>().enabled = false;
							
					_gameManager.GetComponent<GameManager>().audio.PlayOneShot(_gameManager.GetComponent<GameManager>().a_water);
					if(gender == 0) {
						audio.PlayOneShot(a_boy_fall);
					}
					else {
						audio.PlayOneShot(a_girl_fall);
					}
					
					StartCoroutine(KillMan());
				}
				else if(job == 2 && isOK == true) {
					gameObject.rigidbody2D.AddForce(new Vector2(40f, 35f), ForceMode2D.Impulse);
					gameObject.rigidbody2D.AddTorque(-50f, ForceMode2D.Impulse);
					gameObject.GetComponent<BoxCollider2D>().enabled = false;

					_gameManager.GetComponent<GameManager>().audio.PlayOneShot(_gameManager.GetComponent<GameManager>().a_catapult);
					if(gender == 0) {
						audio.PlayOneShot(a_boy_out);
					}
					else {
						audio.PlayOneShot(a_girl_out);
					}
					
					StartCoroutine(KillMan());
				}
				else if(job < 3) {
					gameObject.rigidbody2D.AddForce(new Vector2(-10f, 10f), ForceMode2D.Impulse);
					gameObject.rigidbody2D.AddTorque(50f, ForceMode2D.Impulse);
					gameObject.GetComponent<BoxCollider2D>().enabled = false;

					_gameManager.GetComponent<GameManager>().audio.PlayOneShot(_gameManager.GetComponent<GameManager>().a_crash);
					if(gender == 0) {
						audio.PlayOneShot(a_boy_in);
					}
					else {
						audio.PlayOneShot(a_girl_in);
					}
					
					StartCoroutine(KillMan());
				}
			}
		}
	}
	
	/// <summary>
	/// Leaves four seconds for the throw before destroying; the visitor is already out of manList,
	/// so the next one may spawn meanwhile.
	/// </summary>
	IEnumerator KillMan() {
		yield return new WaitForSeconds(4f);
		Destroy(this.gameObject);
	}

	// Update is called once per frame
	void Update () {
		// keyWasDown latches the first key, so later presses are ignored until a job step clears
		// it.
		if(isActive == true && keyWasDown == false) {
			// Keys 1 to 5 give inputKey 0 to 4; if several go down in one frame, the last one
			// checked wins.
			if(Input.GetKeyDown(KeyCode.Alpha1)) {
				inputKey = 0;
				keyWasDown = true;
			}
			if(Input.GetKeyDown(KeyCode.Alpha2)) {
				inputKey = 1;
				keyWasDown = true;
			}
			if(Input.GetKeyDown(KeyCode.Alpha3)) {
				inputKey = 2;
				keyWasDown = true;
			}
			if(Input.GetKeyDown(KeyCode.Alpha4)) {
				inputKey = 3;
				keyWasDown = true;
			}
			if(Input.GetKeyDown(KeyCode.Alpha5)) {
				inputKey = 4;
				keyWasDown = true;
			}
			
			if(todoList.Count == 1 && keyWasDown == true && jobIsDone == false) {
				// Right when the key matches the one the preview showed for this job.
				if(inputKey == GameManager.keyList[todoList[0]]) {
					isOK = true;
					icon01.GetComponent<SpriteRenderer>().color = Color.green;
				}
				else {
					isOK = false;
					icon01.GetComponent<SpriteRenderer>().color = Color.red;
				}
				jobIsDone = true;
				jobCount++;
			}
			
			if(todoList.Count == 2) {
				if(jobCount == 0 && keyWasDown == true && jobIsDone == false) {
					if(inputKey == GameManager.keyList[todoList[0]]) {
						isOK = true;
						icon01.GetComponent<SpriteRenderer>().color = Color.green;
					}
					else {
						isOK = false;
						icon01.GetComponent<SpriteRenderer>().color = Color.red;
					}
					// Cleared so the next job waits for a fresh key; this frame's second check
					// sees false and does nothing.
					keyWasDown = false;
					jobCount++;
				}
				
				if(jobCount == 1 && keyWasDown == true && jobIsDone == false) {
					if(inputKey == GameManager.keyList[todoList[1]]) {
						icon02.GetComponent<SpriteRenderer>().color = Color.green;
					}
					else {
						isOK = false;
						icon02.GetComponent<SpriteRenderer>().color = Color.red;
					}
					// Last job: jobIsDone is set and keyWasDown stays true, so further keys are
					// ignored.
					jobIsDone = true;
					jobCount++;
				}
			}
			
			if(todoList.Count == 3) {
				if(jobCount == 0 && keyWasDown == true && jobIsDone == false) {
					if(inputKey == GameManager.keyList[todoList[0]]) {
						isOK = true;
						icon01.GetComponent<SpriteRenderer>().color = Color.green;
					}
					else {
						isOK = false;
						icon01.GetComponent<SpriteRenderer>().color = Color.red;
					}
					keyWasDown = false;
					jobCount++;
				}
				
				if(jobCount == 1 && keyWasDown == true && jobIsDone == false) {
					if(inputKey == GameManager.keyList[todoList[1]]) {
						icon02.GetComponent<SpriteRenderer>().color = Color.green;
					}
					else {
						isOK = false;
						icon02.GetComponent<SpriteRenderer>().color = Color.red;
					}
					keyWasDown = false;
					jobCount++;
				}
				
				// For example, keys right, wrong, right color the icons green, red, green and
				// leave isOK false.
				if(jobCount == 2 && keyWasDown == true && jobIsDone == false) {
					if(inputKey == GameManager.keyList[todoList[2]]) {
						icon03.GetComponent<SpriteRenderer>().color = Color.green;
					}
					else {
						isOK = false;
						icon03.GetComponent<SpriteRenderer>().color = Color.red;
					}
					jobIsDone = true;
					jobCount++;
				}
			}
		}
	}
}
