// The Google Play box of MusicSelect.
using System;
using UnityEngine;

public static partial class Scenes {
	static void GooglePlayBox(googlePlayBox box) {
	}
}
