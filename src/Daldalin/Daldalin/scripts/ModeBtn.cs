/*
 * Lane choice button. Pressing it stores its lane in Global.mLane, switches each sibling to its
 * selected or normal look, and notifies MusicSelect.
 */
using UnityEngine;

public class ModeBtn : MeshBtn
{
	public int mLane;
	
	private MusicSelect musicSelect;
		
	// Use this for initialization
	private void Start () {
		base.Start();
		musicSelect = Camera.main.GetComponent<MusicSelect>();
	}
	
	public override void SetNormalTex() {
		// texs[2] marks the currently selected lane.
		if (Global.mLane == mLane)
			texNormal = texs[2];
		else
			texNormal = texs[0];
		ShowTex();
	}
	
	protected override void HndlPress() {
		Global.mLane = mLane;
		// Each sibling, this button included, must carry a ModeBtn.
		foreach (Transform obj in transform.parent)
			obj.GetComponent<ModeBtn>().SetNormalTex();
		Camera.main.GetComponent<MusicSelect>().HndlLaneSelect();
	}
	
	protected override bool IsEnabled() {
		return musicSelect.CanUi();
	}
}
