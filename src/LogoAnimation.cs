/*
 * Runs the opening logo sequence. SoundEffect plays a clip, and AnimationFinished spawns a title
 * gate and starts it in state 1. Once the gate reports shut, a loading logo is shown and the Title
 * scene loads asynchronously.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class LogoAnimation : MonoBehaviour {

	public AudioClip soundEffect;
	public GameObject loadingLogo;
	public GameObject gatePrefab;

	private TitleGateController gate;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	void SoundEffect()
	{
		AudioSource.PlayClipAtPoint(soundEffect, Vector3.zero);
	}
	
	void AnimationFinished ()
	{
		gate = ((GameObject)Instantiate(gatePrefab, Vector3.zero, Quaternion.identity)).GetComponent<TitleGateController>();
		gate.StartState(1);
		StartCoroutine(WaitForGateShut());
	}

	IEnumerator WaitForGateShut()
	{
		// Checked once per frame, so the scene load starts only after the gate has closed.
		while(!gate.shut)
			yield return null;
		
		Instantiate(loadingLogo, new Vector3(3.6f, -2f), Quaternion.identity);
		SceneManager.LoadSceneAsync("Title");
	}
}
