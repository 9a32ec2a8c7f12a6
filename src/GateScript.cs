/*
 * Lowers the king's grumpiness by one each time this object collides with an object tagged Gate.
 */
using UnityEngine;

public class GateScript : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	void OnCollisionEnter2D(Collision2D coll) {
		Debug.Log("Gate Enter");
	
		if(coll.gameObject.tag == "Gate") {
			GameManager.SetKingMood(-1);
		}
	}
}
