/*
 * When pressed, calls HndlBack on the MusicSelect component of the main camera, which is looked up
 * at Start.
 */
using UnityEngine;

public class HomeBtn : MeshBtn {
	
	MusicSelect musicSelect;

	// Use this for initialization
	void Start () {
		base.Start();
		musicSelect = Camera.main.GetComponent<MusicSelect>();
	}
	
	protected override void HndlPress() {
		musicSelect.HndlBack();
	}
}
