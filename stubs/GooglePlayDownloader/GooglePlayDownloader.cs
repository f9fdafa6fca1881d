// Stand-in of the GooglePlayDownloader plug-in (the expansion-file downloader). This build ships no expansion files.
using UnityEngine;

public class GooglePlayDownloader {
	public static bool RunningOnAndroid() {
		return Application.platform == RuntimePlatform.Android;
	}

	public static string GetExpansionFilePath() {
		return Application.persistentDataPath + "/obb";
	}

	public static string GetMainOBBPath(string expansionFilePath) {
		return null;
	}

	public static string GetPatchOBBPath(string expansionFilePath) {
		return null;
	}

	public static void FetchOBB() {
		Debug.Log("GooglePlayDownloader: no expansion files to fetch");
	}
}
