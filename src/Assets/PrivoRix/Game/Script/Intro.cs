/*
 * A title screen with two scaled buttons: one loads the MusicSelect scene and one opens a
 * swipeable tutorial made of page textures. Update follows one touch at a time. Dragging sets
 * pageOffset, releasing past a threshold changes page and rebases the offset, and with no finger
 * down the offset eases back to zero. OnGUI draws the current page shifted by pageOffset, its
 * neighbours one screen width away, and a row of page dots.
 */
using UnityEngine;

public class Intro : MonoBehaviour {
	public GUIStyle[] btns;
	public Texture2D[] pages;
	public Texture2D[] pageIndis;
	
	private float scrWidth, scrHeight, scrRatio;
	private bool tutorialMode;
	private float pageOffset;
	private int page;
	
	private Vector2 touchPos;
	private int fingerId = -1;
	
	void Start()
	{
		scrWidth = Screen.width;
		scrHeight = Screen.height;
		// Art is sized for an 800-pixel-wide screen, so on a 1600-pixel screen the ratio is 2 and
		// a 300-pixel texture draws 600 pixels wide.
		scrRatio = scrWidth / 800f;
	}
	
	void Update()
	{
		if (tutorialMode) {
			foreach(Touch t in Input.touches) {
                // A fingerId of -1 means no finger is tracked; once one is set, touches from other
                // fingers are ignored.
                if (fingerId < 0 || fingerId == t.fingerId) {
                    if (t.phase == TouchPhase.Began) {
						fingerId = t.fingerId;
						touchPos = t.position;
					}
					else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
						// Touch positions start at the bottom-left, so releasing in the right
						// sixth and top fifth of the screen closes the tutorial.
						if (t.position.x > scrWidth / 6f * 5f && t.position.y > scrHeight / 5f * 4f) {
							tutorialMode = false;
							return;
						}
						
						fingerId = -1;
						if (Mathf.Abs(pageOffset) > scrWidth / 5f) {
							if (pageOffset < 0) {
								if (page < pages.Length - 1) {
									page++;
									// Rebasing keeps the picture still: with width 800 and offset
									// -200, page++ makes the offset 600, which is where the new
									// page already sat as the right neighbour.
									pageOffset += scrWidth;
								}
							}
							else {
								if (page > 0) {
									page--;
									pageOffset -= scrWidth;
								}
							}
						}
					} 
					else {
						pageOffset = t.position.x - touchPos.x;
					}
				}
			}
			if (fingerId < 0) {
				// The offset shrinks toward zero exponentially; at 60 frames per second each frame
				// removes about 12 percent of it.
				pageOffset -= pageOffset * Time.deltaTime * 7f;				
			}
        }
	}
	
	void OnGUI()
	{
		if (tutorialMode) {
			Rect rect;
			Vector2 size;
			float x, y;
			
			size.x = pages[page].width * scrRatio;
			size.y = pages[page].height * scrRatio;
			x = (scrWidth - size.x) / 2f;
			y = (scrHeight - size.y) / 2f;
			rect = new Rect(x, y, size.x, size.y);
			rect.x += pageOffset;
			GUI.DrawTexture(rect, pages[page]);
			if (page > 0) {
				float bufX = rect.x;
				int i = page - 1;
				rect.x -= scrWidth;
				GUI.DrawTexture(rect, pages[i]);
				rect.x = bufX;
			}
			if (page < pages.Length - 1) {
				int i = page + 1;
				rect.x += scrWidth;
				GUI.DrawTexture(rect, pages[i]);
			}

			size.x = pageIndis[0].width * scrRatio;
			size.y = pageIndis[0].height * scrRatio;
			// Dots are spaced two dot widths apart, so n dots span (2n-1) widths; 3 dots of width
			// 10 span 50 and start at (W-50)/2.
			x = (scrWidth - (pages.Length * 2f - 1f) * size.x) / 2f;
			y = (scrHeight) / 7f * 6f; 
			for (int i = 0; i < pages.Length; i++) {
				rect = new Rect(x, y, size.x, size.y);
				GUI.DrawTexture(rect, i == page ? pageIndis[1] : pageIndis[0]);
				x += size.x * 2f;
			}
		} 
		else {
			float x, y;
			Rect rect;
			Vector2 size;
			Texture2D tex;
			
			y = (scrHeight) / 4f * 3f;
			
			tex = btns[0].normal.background;
			size.x = tex.width * scrRatio;
			size.y = tex.height * scrRatio;
			x = (scrWidth) / 3f - size.x / 2f;
			rect = new Rect(x, y, size.x, size.y);
			if (GUI.Button(rect, "", btns[0])) {
	          	Application.LoadLevel("MusicSelect");
        	}
			
			tex = btns[1].normal.background;
			size.x = tex.width * scrRatio;
			size.y = tex.height * scrRatio;
			x = scrWidth / 3f * 2f - size.x / 2f;
			rect = new Rect(x, y, size.x, size.y);
			if (GUI.Button(rect, "", btns[1])) {
	          	tutorialMode = true;
        	}
		}
	}
}
