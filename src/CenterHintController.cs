/*
 * Fades a hint sprite by multiplying a base and a hint opacity each frame, and plays one of three
 * Animator clips on request. The Animator is held at speed 0 except between StartAnimation and
 * AnimationEnd.
 */
using UnityEngine;

public class CenterHintController : MonoBehaviour
{
	public float knobBaseOpacity;
	public float knobHintOpacity;
	float oldKnobOpacity, knobOpacity;

	// Use this for initialization
	void Start ()
	{
		GetComponent<Animator>().speed = 0;

		knobHintOpacity = 1;

		// -1 differs from any non-negative product, so the first Update writes the color.
		oldKnobOpacity = -1;
	}
	
	// Update is called once per frame
	void Update ()
	{
		knobOpacity = knobBaseOpacity * knobHintOpacity;
		
		// The color is rewritten only when the product changes, e.g. base 0.5 times hint 1 sets
		// alpha 0.5 once and later frames skip it.
		if(oldKnobOpacity != knobOpacity)
		{
			gameObject.GetComponent<SpriteRenderer>().color = new Color(1,1,1,knobOpacity);
			
			oldKnobOpacity = knobOpacity;
		}
	}

	void AnimationEnd()
	{
		GetComponent<Animator>().speed = 0;
	}
	
	public void StartAnimation(int knob)
	{
		// A knob other than 0, 1 or 2 plays no clip but still sets speed to 1, resuming whatever
		// state the Animator is in.
		switch(knob)
		{
			case 0:
				GetComponent<Animator>().Play("CenterHintAnimation0", -1, 0f);
				break;
			case 1:
				GetComponent<Animator>().Play("CenterHintAnimation1", -1, 0f);
				break;
			case 2:
				GetComponent<Animator>().Play("CenterHintAnimation2", -1, 0f);
				break;
		}
		
		GetComponent<Animator>().speed = 1f;
	}
}
