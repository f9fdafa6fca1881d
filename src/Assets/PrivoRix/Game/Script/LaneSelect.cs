/*
 * Shows texLanes[mLane-4] on the GUITexture when Global.mLane is 4 or more and hides it otherwise,
 * refreshing only when the global value changes.
 */
using UnityEngine;

public class LaneSelect : MonoBehaviour 
{	
	public Texture2D[] texLanes;
	
	int mLane = 1;
	
	void Start () 
	{
	    Refresh();
	}
	
	void Update()
	{
		if (mLane != Global.mLane) {
			mLane = Global.mLane;
			Refresh();
		} 
	}

    void Refresh()
	{
		if (mLane >= 4) {
			guiTexture.texture = texLanes[mLane - 4];
			guiTexture.enabled = true;
		}
		else {
			guiTexture.enabled = false;
		}
	}
}
