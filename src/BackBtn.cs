/*
 * Button whose press calls HndlBack on the MusicSelect component fetched from the main camera in
 * Start.
 */
using UnityEngine;

public class BackBtn : GuiBtn {

	MusicSelect musicSelect;

	// Use this for initialization
	void Start () {
		base.Start();
		musicSelect = Camera.main.GetComponent<MusicSelect>();
	}

	// ボタンは戻るだけ
	protected override void HndlPress(){
		musicSelect.HndlBack();
	}
}
