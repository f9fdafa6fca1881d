/*
 * Moves a rising, coloured GUITexture bubble of random size. Each frame it eases upward toward a
 * target that climbs at the bubble's own speed, and it is destroyed once it passes 1.5 in viewport
 * height. When the shared BgBase allows bubble touch, one tracked finger pulls it toward the touch
 * point instead. Alpha starts at zero and rises with elapsed time until opaque.
 */
using UnityEngine;

public class Bubble : MonoBehaviour 
{
    private BgBase scriptBase;
	private float speed;
    private Color color;
	private Transform form;
    private GUITexture gt;
    private Vector3 pos;
    private int fingerId;
    private int scrWidth;
    private int scrHeight;
	
	// Use this for initialization
	void Start () 
	{
        scrWidth = Screen.width;
        scrHeight = Screen.height;
		
		form = transform;
        gt = GetComponent<GUITexture>();
        pos = form.localPosition;
        scriptBase = (BgBase)FindObjectOfType(typeof(BgBase));
		float size = Random.Range(0.3f, 1.5f);
		// Smaller bubbles move faster: size 0.3 gives a speed of 0.17 and size 1.5 gives 0.05
		// viewport units per second.
		speed = (2.0f - size) / 10f;
		Rect rect = gt.pixelInset;
		rect.width *= size;
		rect.x *= size;
		rect.height *= size;
		rect.y *= size;
		gt.pixelInset = rect;
		
        float alpha = 0;
		// The integer Random.Range excludes its upper bound, so ran is 0 to 3 and picks one of
		// four colour families.
		int ran = Random.Range(0, 4);
        switch(ran)
		{
        case 0:
			color = new Color(Random.Range (170 / 255.0f, 250 / 255.0f), Random.Range(70 / 255.0f, 100 / 255.0f), Random.Range(70 / 255.0f, 100 / 255.0f), alpha);
            break;
        case 1:
			color = new Color(Random.Range (70 / 255.0f, 100 / 255.0f), Random.Range(70 / 255.0f, 100 / 255.0f), Random.Range(170 / 255.0f, 250 / 255.0f), alpha);
            break;
        case 2:
			color = new Color(Random.Range (170 / 255.0f, 200 / 255.0f), Random.Range(170 / 255.0f, 200 / 255.0f), Random.Range(70 / 255.0f, 100 / 255.0f), alpha);
            break;
        case 3:
			color = new Color(Random.Range (70 / 255.0f, 100 / 255.0f), Random.Range(170 / 255.0f, 250 / 255.0f), Random.Range(70 / 255.0f, 100 / 255.0f), alpha);
            break;
        }
        gt.color = color;
	}
	
	// Update is called once per frame
	void Update () 
	{
        bool bMove = false;
		Vector3 newpos = form.localPosition;
        if (scriptBase.enableBubbleTouch)
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    // The last touch to begin becomes the tracked finger, and only that finger
                    // moves the bubble, at seven times its rising speed.
                    fingerId = touch.fingerId;
                }
                if (touch.fingerId == fingerId)
                {
                    // Touch pixels are divided by screen size to get the 0 to 1 viewport
                    // coordinates that a GUITexture's position uses.
                    Vector3 goalpos = new Vector3(touch.position.x / scrWidth, touch.position.y / scrHeight, 0);
                    newpos = GoTo(newpos, goalpos, speed * 7.0f);
                    form.localPosition = newpos;
                    bMove = true;
                }
            }
        }
        if (!bMove)
        {
		    // The rising target pos only advances while the bubble is not dragged, so after
		    // release the bubble eases back toward its own path.
		    pos.y += speed * Time.deltaTime;
		    newpos = GoTo(newpos, pos, speed);
		    if (newpos.y >= 1.5f)
		    {
			    DestroyObject(gameObject);
			    return;
		    }
		
		    form.localPosition = newpos;
        }
		
		if (color.a < 1)
		{
			color.a += Time.deltaTime;
			gt.color = color;
		}
	}
	
	/// <summary>
	/// Steps pos1 toward pos2 by speed times frame time, and returns pos2 itself when it is closer
	/// than one step, so it never overshoots.
	/// </summary>
	Vector3 GoTo(Vector3 pos1, Vector3 pos2, float speed)
	{
		Vector3 pos = pos2 - pos1;
		float spd = Time.deltaTime * speed;

		if (pos.magnitude < spd)
		{
			return pos2;
		}
		
		return pos1 + pos.normalized * spd;
	}
}
