/*
 * Scrolls a Text label leftward at speed units per second when its preferred width exceeds mWidth,
 * pausing haltTime seconds before each pass and snapping back once it has moved its full width;
 * any width change restarts the cycle.
 */
using UnityEngine;
using UnityEngine.UI;

public class SongNameMarquee : MonoBehaviour
{
    public Text text;
    public float speed;
    public float haltTime;
    private float width;
    private float oldWidth;
    private float offset;
    private float counter;

    public float mWidth;
    public float mHeight;

    void Start()
    {
        width = Mathf.Max(text.preferredWidth, mWidth);
        oldWidth = width;

        offset = 0;
        counter = haltTime;
    }
    
    void Update()
    {
        if(width > mWidth)
        {
            if(counter > 0)
                counter -= Time.deltaTime;
            else
            {
                offset -= speed * Time.deltaTime;
                if(offset < -width)
                {
                    offset = 0;
                    counter = haltTime;
                }
            }
        }

        width = Mathf.Max(text.preferredWidth, mWidth);
            
        if(width != oldWidth)
        {
            oldWidth = width;
            offset = 0;
            counter = haltTime;
        }

        // The rest x is half the overflow: width 300 and mWidth 200 give 50 at offset 0.
        text.rectTransform.localPosition = new Vector3((width - mWidth) / 2 + offset, 0);
        text.rectTransform.sizeDelta = new Vector2(width, mHeight);
    }
}
