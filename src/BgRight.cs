/*
 * Awake scales the GUITexture's transform on one axis by the quotient of the screen and texture
 * aspect ratios; the other axis stays 1.
 */
using UnityEngine;

public class BgRight : MonoBehaviour {
	void Awake () {
		var tex = guiTexture.texture;
		var sr = (float)Screen.width / Screen.height;
		var tr = (float)tex.width / tex.height;
		Vector3 vec;
		if( sr > tr ){
			vec = new Vector3( 1 , sr / tr , 1 );
		} else {
			vec = new Vector3( tr / sr , 1 , 1 );
		}
		transform.localScale = vec;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
