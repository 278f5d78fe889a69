/*
 * Shows a given sprite on this object's SpriteRenderer for a set number of seconds (0.25 by
 * default), then clears it.
 */
using UnityEngine;
using System.Collections;

public class ButtonHighlightAnimation : MonoBehaviour {

	Coroutine coroutine;

	// Use this for initialization
	void Start () {
		GetComponent<SpriteRenderer>().sprite = null;
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void StartAnimation(Sprite sprite, float time = 0.25f)
	{
		GetComponent<SpriteRenderer>().sprite = sprite;
		// Stopping the old timer first lets each new call restart the full duration, so an earlier
		// timer cannot clear the new sprite early.
		if(coroutine != null)
		{
			StopCoroutine(coroutine);
			coroutine = null;
		}
		coroutine = StartCoroutine(WaitForAnimationEnd(time));
	}

	IEnumerator WaitForAnimationEnd(float time)
	{
		float counter = time;
		while(counter > 0.0f)
		{
			counter -= Time.deltaTime;
			yield return null;
		}
		GetComponent<SpriteRenderer>().sprite = null;
		coroutine = null;
	}
}
