/*
 * Keeps a static table of 16 touch slots that other code polls through TouchDown, TouchHeld,
 * TouchUp and touchCount. Update fills the slots each frame from real touches on Android and iOS,
 * and from the three mouse buttons on other platforms. Phases follow the integer legend beside
 * Update, and 5 marks a mouse press and release within one frame. Start creates the slots, so
 * queries need it to have run. The class also holds static hit-test helpers for ranges and lines.
 */
using UnityEngine;

//for Unity Editor, the main input will be the mouse (touch emulated),
//while Android/iOS uses its actual touch inputs
public class CrossPlatformInput : MonoBehaviour {
	/// <summary>
	/// phase -1 marks an empty slot; the other values follow the legend beside Update.
	/// </summary>
	public class CrossPlatformTouch{
		public int phase;
		public Vector3 position;

		public CrossPlatformTouch(){
			phase = -1;
			position = Vector3.zero;
		}
	}
	public static CrossPlatformTouch[] touches = new CrossPlatformTouch[16];

	void Start () {
		for(int i=0;i<16;i++){touches[i] = new CrossPlatformTouch();}
		DontDestroyOnLoad(gameObject);
	}

	void Update () {
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){ //phasetype: -1-none,0-begin,1-moving,2-stationary,3-end,4-canceled, 5-was tapped, 6+-extend to middle
			for(int i=0;i<16;i++){
				if(touches[i].phase == 3 || touches[i].phase == 4){touches[i].phase = -1;}
			}
			for(int i=0;i<Input.touchCount;i++){
				// Slots are indexed by fingerId, and the phase is the TouchPhase value cast to
				// int, so Began is 0 and Canceled is 4.
				touches[Input.GetTouch(i).fingerId].phase = (int)Input.GetTouch(i).phase;
				touches[Input.GetTouch(i).fingerId].position = Input.GetTouch(i).position;
			}
		}else{
			for(int i=0;i<3;i++){
				if(touches[i].phase == 3 || touches[i].phase == 5){touches[i].phase = -1;}
			}
			for(int i=0;i<3;i++){
				if(Input.GetMouseButtonDown(i)){
					// A button that goes down and up in the same frame becomes 5, which TouchDown,
					// TouchHeld and TouchUp all report as true.
					if(Input.GetMouseButtonUp(i)){touches[i].phase = 5;}else{touches[i].phase = 0;}
					touches[i].position = Input.mousePosition;
				}else if(Input.GetMouseButton(i)){
					touches[i].phase = 1;
					touches[i].position = Input.mousePosition;
				}else if(Input.GetMouseButtonUp(i)){
					touches[i].phase = 3;
					touches[i].position = Input.mousePosition;
				}else{
					touches[i].phase = -1;
				}
			}
		}
	}

	/// <summary>
	/// Indexes outside 0 to 15 return false instead of throwing.
	/// </summary>
	public static bool TouchDown(int index){
		if(index < 0 || index > 15){return false;}
		return (touches[index].phase == 0 || touches[index].phase == 5);
	}

	public static bool TouchHeld(int index){
		if(index < 0 || index > 15){return false;}
		return (touches[index].phase == 1 || touches[index].phase == 2 || touches[index].phase == 5);
	}

	public static bool TouchUp(int index){
		if(index < 0 || index > 15){return false;}
		return (touches[index].phase == 3 || touches[index].phase == 4 || touches[index].phase == 5);
	}

	public static int touchCount{
		get{
			int ret = 0;
			for(int i=0;i<16;i++){
				if(touches[i].phase >= 0){ret++;}
			}
			return ret;
		}
	}

	public static bool Within1D(float a, float x1, float x2){
		if(x1 < x2){
			return (x1 <= a && a <= x2);
		}else{
			return (x2 <= a && a <= x1);
		}
	}

	public static bool Within2D(float ax, float ay, float x1, float y1, float x2, float y2){
		return (Within1D(ax,x1,x2) && Within1D(ay,y1,y2));
	}

	//return -1 means the point is below the line, +1 means it's above the line
	public static int CompareLine(float ax, float ay, float x1, float y1, float x2, float y2){
		// A vertical line compares x and a horizontal one compares y. Mathf.Sign returns 1 for 0,
		// so a point exactly on the line counts as +1.
		if(x1 == x2){
			return (int)Mathf.Sign(ax-x1);
		}else if(y1 == y2){
			return (int)Mathf.Sign(ay-y1);
		}else{
			// Example: for the line (0,0)-(2,2) and the point (1,3), slope is 1 and estYpos is 1,
			// so 3-1 gives +1.
			float slope = (y2-y1)/(x2-x1);
			float estYpos = (ax-x1)*(slope)+y1;
			return (int)Mathf.Sign(ay-estYpos);
		}
	}
}
