/*
 * Loads a Sprite from Resources asynchronously. Callers call LoadTexture, poll isDone (true while
 * idle), then read texture, which stays null if the path held no Sprite.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PendingTextures : MonoBehaviour {

	public Sprite texture;
	public bool isDone;
	
	void Start ()
	{
		texture = null;
		isDone = true;
	}
	
	IEnumerator StartLoadingTexture (string path)
	{
		ResourceRequest req = Resources.LoadAsync<Sprite>(path);

		while(!req.isDone)
			yield return null;

		texture = req.asset as Sprite;

		isDone = true;
	}
	
	public void LoadTexture(string path)
	{
		texture = null;
		isDone = false;
		StartCoroutine(StartLoadingTexture(path));
	}

	// Update is called once per frame
	void Update () {
	}
}
