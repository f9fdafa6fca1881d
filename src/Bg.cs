using UnityEngine;

public class Bg : MonoBehaviour {

	// Use this for initialization
	void Start () {
		var tex = Global.mBgImage;
		// ないはずないけど
		if( tex != null ){
			guiTexture.texture = tex;
			// 背景サイズは非画像サイズに合わせておく？
			var sr = (float)Screen.width / Screen.height;
			var tr = (float)tex.width / tex.height;
			// 画面に収まるよう野良調整
			Vector3 vec;
			// 幅が狭い画像がくることはないかなー
			if( sr > tr ){
				vec = new Vector3( 1 , sr / tr , 1 );
			} else {
				vec = new Vector3( tr / sr , 1 , 1 );
			}
			transform.localScale = vec;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
