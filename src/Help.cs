/*
 * Shows help pages that can be swiped sideways, with indicator dots below them. The Korean or the
 * default page set is chosen by Global.mLanguage. The back button or Escape leaves through the
 * Clear scene, which is told to open MusicSelect next.
 */
using UnityEngine;

public class Help : BgBase {
	
	public Texture2D[] pages;
	public Texture2D[] pages_kr;
	public Texture2D[] pageIndis;
	
	public GUIStyle btnBack;
	
	float pageOffset;
	int page;
	/// <summary>
	/// -1 means no finger is tracked; only the first finger that goes down drives the swipe.
	/// </summary>
	int fingerId = -1;
	Vector2 touchPos;
	bool transition;
	
	void Start () {
		base.Start();
		
		Global.mMusicId = 0;
		Global.mLane = 1;
	}
	
	void Update () {
		
		if(Input.GetKey(KeyCode.Escape)) {
			if (!transition)
				HndlBack();
		}
		
		foreach (Touch touch in Input.touches) {
			if (touch.phase == TouchPhase.Began) {
				if (fingerId < 0) {
					fingerId = touch.fingerId;
					touchPos = touch.position;
				}
			} else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
				if (fingerId == touch.fingerId) {
					fingerId = -1;
					// A swipe turns the page only when the drag is longer than a fifth of the
					// screen width, for example more than 200 px on a 1000 px screen.
					if (Mathf.Abs(pageOffset) > scrWidth / 5f) {
						if (pageOffset < 0f) {
							if (page < pages.Length-1) {
								page++;
								// Shifting the offset by a full screen width keeps the drawn
								// position continuous, so the new page slides into place instead
								// of jumping.
								pageOffset += scrWidth;
							}
						} else if (page > 0) {
							page--;
							pageOffset -= scrWidth;
						}
					}
				}
			} else if (fingerId == touch.fingerId) {
				pageOffset = touch.position.x - touchPos.x;
			}
		}
		// Eases the offset back toward zero at a rate of 9 per second. The factor is clamped to 1,
		// so a very long frame snaps the page into place rather than overshooting.
		float mul = Time.deltaTime * 9f;

		if (mul > 1f)
			mul = 1f;
		if (fingerId < 0)
			pageOffset -= pageOffset * mul;
	}
	
	void OnGUI() {
		
		float x = 0f, y = 0f;
		float dx = 0f, dy = 0f;
		int p = page;
		
		Vector2 scale;
		Rect r;
		scale.x = scrWidth;
		scale.y = scrHeight;
		r = new Rect((scrWidth - scale.x) / 2f, (scrHeight - scale.y) / 2f, scale.x, scale.y);
		r.x += pageOffset;
		if (Global.mLanguage == (int)Global.ELangType.KR){
			// pages_kr is indexed with page bounds taken from pages, so it needs at least as many
			// entries as pages.
			GUI.DrawTexture(r, pages_kr[p], ScaleMode.ScaleAndCrop);
		}else{
			GUI.DrawTexture(r, pages[p], ScaleMode.ScaleAndCrop);
		}
		if (page > 0) {
			float rx = r.x;
			p = page-1;
			r.x -= scrWidth;
			if (Global.mLanguage == (int)Global.ELangType.KR){
				GUI.DrawTexture(r, pages_kr[p], ScaleMode.ScaleAndCrop);
			}else{
				GUI.DrawTexture(r, pages[p], ScaleMode.ScaleAndCrop);
			}
			r.x = rx;
		}
		if (page < pages.Length-1) {
			p = page+1;
			r.x += scrWidth;
			if (Global.mLanguage == (int)Global.ELangType.KR){
				GUI.DrawTexture(r, pages_kr[p], ScaleMode.ScaleAndCrop);
			}else{
				GUI.DrawTexture(r, pages[p], ScaleMode.ScaleAndCrop);
			}
		}
		
		scale.x = pageIndis[0].width * scrRatio;
		scale.y = pageIndis[0].height * scrRatio;
		// Dots are spaced one dot-width apart and centred, so n pages take (2n − 1) widths; 3
		// pages, for example, span 5 widths.
		x = (scrWidth - (pages.Length * 2f - 1f) * scale.x) / 2f;
		dy = scrHeight / 9f * 8f;
		for(int cnt=0;cnt<pages.Length;cnt++){
			r = new Rect(x, dy, scale.x, scale.y);
			GUI.DrawTexture(r, (cnt==page)?pageIndis[1]:pageIndis[0]);
			x += scale.x * 2f;
		}		

		Texture2D btnTex = btnBack.normal.background;
		scale.x = btnTex.width * scrRatio;
		scale.y = btnTex.height * scrRatio;
		if (!transition && GUI.Button(new Rect(16f, 16f, scale.x, scale.y), "", btnBack)) {
			HndlBack();
		}
		
		if (transition) {
			DisplayLoading();
		}
	}
	
	/// <summary>
	/// Setting transition blocks further back input and makes OnGUI show the loading display until
	/// the scene changes.
	/// </summary>
	void HndlBack() {
		PlayUiBack();
		transition = true;
		Clear.nextScene = "MusicSelect";
		Application.LoadLevel("Clear");
	}
}
