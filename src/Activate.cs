using UnityEngine;

public class Activate : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Shows the GUI texture at start; nothing here hides it again.
		guiTexture.enabled = true;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
