/*
 * Scrolls a text horizontally when its preferred width exceeds 240 units. It pauses for haltTime,
 * then moves left at speed until shifted by the full width, resets and pauses again. Any change in
 * width restarts the cycle.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProductMarquee : MonoBehaviour {

    public Text text;
    public float speed;
    public float haltTime;

    float width;
    float oldWidth;
    float offset;
    float counter;

	// Use this for initialization
	void Start () {
        width = Mathf.Max(text.preferredWidth, 240f);
        oldWidth = width;
        offset = 0f;
        counter = haltTime;
	}
	
	// Update is called once per frame
	void Update () {
        if (width > 240f) {
            if (counter > 0f) {
                counter -= Time.deltaTime;
            } else {
                offset -= speed * Time.deltaTime;

                if (offset < -width) {
                    offset = 0f;
                    counter = haltTime;
                }
            }
        }

        width = Mathf.Max(text.preferredWidth, 240f);
        if (width != oldWidth) {
            oldWidth = width;
            offset = 0f;
            counter = haltTime;
        }

        // The (width-240)/2 term shifts wider text right. For width 400, the base x is 80 before
        // the offset applies.
        text.rectTransform.localPosition = new Vector3((width - 240f) / 2f + offset, 0f);
        text.rectTransform.sizeDelta = new Vector2(width, 50);


    }
}
