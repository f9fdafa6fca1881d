/*
 * Clears the loaded song and notes, then loads nextScene; a MusicSelect target is sent through
 * MusicLoading with playScene off.
 */
using UnityEngine;

public class Clear : MonoBehaviour
{
    public static string nextScene;
    
    void Start()
    {
        Global.mAudioClip = null;
        Global.mNotes = null;
        
        if (nextScene == "MusicSelect")
        {
            MusicLoading.playScene = false;
			nextScene = "MusicLoading";
        }
        Application.LoadLevel(nextScene);
    }	
}
