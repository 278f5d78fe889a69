/*
 * Plays a looping sprite animation on this object's SpriteRenderer. Start loads the first
 * maxLoadedFrames frames at once, and Update loads the rest from Resources in the background, one
 * at a time. Update shows the next frame only after frameInterval has passed and that frame has
 * loaded, so playback waits rather than showing a missing frame.
 */
using UnityEngine;
using System.Collections;

public class BGAController : MonoBehaviour {
	private class AnimationFrame{
		/// <summary>
		/// 0 means not requested, 1 means loading and 2 means the picture is ready; Update only
		/// shows, or builds on, frames at 2.
		/// </summary>
		public int status;
		public Sprite picture;
		public ResourceRequest request;

		public AnimationFrame(){
			status = 0;
			picture = null;
			request = null;
		}
		
		public IEnumerator LoadFrame(string folder,int frameNum){
			request = Resources.LoadAsync<Sprite>(folder+"/"+frameNum.ToString("000"));
			status = 1;

			while(!request.isDone){
				yield return null;
			}

			picture = request.asset as Sprite;
			request = null;
			status = 2;

			yield break;
		}
	}

	public string folderName;
	public int numFrames;
	public int maxLoadedFrames;

	private SpriteRenderer container;
	public int nowFrame;
	public float timer;
	public float frameInterval = 0.05f;

	private int loaded;
	private AnimationFrame[] frames;

	// Use this for initialization
	void Start () {
		container = gameObject.GetComponent<SpriteRenderer>();
		frames = new AnimationFrame[numFrames];
		for(int i=0;i<numFrames;i++){
			frames[i] = new AnimationFrame();
			if(i < maxLoadedFrames){
				frames[i].picture = Resources.Load<Sprite>(folderName+"/"+i.ToString("000"));
				frames[i].status = 2;
			}
		}
		loaded = maxLoadedFrames;

		nowFrame = 0;
		timer = frameInterval;
		container.sprite = frames[nowFrame].picture;
	}

	void Update () {
		timer -= Time.deltaTime;

		if(timer < 0.0f && frames[((nowFrame+1)%numFrames)].status == 2){
			container.sprite = frames[((nowFrame+1)%numFrames)].picture;

			nowFrame = (nowFrame+1)%numFrames;
			timer = frameInterval;
		}

		// Only one async load starts at a time: frame loaded begins only once frame loaded-1 is
		// ready, so frames arrive strictly in order.
		if(loaded < numFrames && frames[loaded-1].status == 2){
			StartCoroutine(frames[loaded].LoadFrame(folderName,loaded));
			loaded++;
		}
	}
}
