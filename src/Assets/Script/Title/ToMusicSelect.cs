using UnityEngine;

public class ToMusicSelect : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Starts loading the MusicSelect scene in the background as soon as this object starts.
        Application.LoadLevelAsync("MusicSelect");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
