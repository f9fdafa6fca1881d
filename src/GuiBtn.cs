/*
 * Makes a GUITexture act as a touch button. While a touch is held over it, texs[1] is shown,
 * otherwise texs[0]. When a touch over it ends or is cancelled, the virtual HndlPress is called,
 * and subclasses can block all of this by overriding IsEnabled.
 */
using UnityEngine;

public class GuiBtn : MonoBehaviour {

	public Texture2D[] texs;
	
	GUITexture theGui;
	Camera theCamera;
	
	bool fOn;
	
	// Use this for initialization
	protected void Start () {
		theGui = guiTexture;
		theCamera = Camera.main;
	}
	
	// Update is called once per frame
	void Update () {
		if(!IsEnabled())
			return;
		
		bool fOnNew = false;
		foreach (Touch touch in Input.touches) {
			if (theGui.HitTest(touch.position, theCamera)) {
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
					HndlPress();
				} else {
					fOnNew = true;
					break;
				}
			}
		}
		// Swaps the texture only when the held state changes, not on every frame.
		if (fOnNew != fOn) {
			fOn = fOnNew;
			theGui.texture = texs[fOn ? 1 : 0];
		}
	}
	
	protected virtual void HndlPress() {
	}
	
	protected virtual bool IsEnabled() {
		return true;
	}
}
