/*
 * Collects the five icon sprites into a shared static list at Start, so job j's icon is
 * img_IconList[j].
 */
using UnityEngine;
using System.Collections.Generic;

public class ImageManager : MonoBehaviour {
	public Sprite img_Icon01;
	public Sprite img_Icon02;
	public Sprite img_Icon03;
	public Sprite img_Icon04;
	public Sprite img_Icon05;
	
	public static List<Sprite> img_IconList = new List<Sprite>();

	// Use this for initialization
	void Start () {
		img_IconList.Add(img_Icon01);
		img_IconList.Add(img_Icon02);
		img_IconList.Add(img_Icon03);
		img_IconList.Add(img_Icon04);
		img_IconList.Add(img_Icon05);
		
		Debug.Log("IMAGES INIT: " + img_IconList.Count);
	}
}
