// The Google Play box of MusicSelect.
using System;
using UnityEngine;

public static partial class Scenes {
	/// <summary>
	/// After Base, the box gets a 1×1 background and five 240×45 buttons. boxBg is left without a
	/// texture.
	/// </summary>
	static void GooglePlayBox(googlePlayBox box) {
		box.texBg = Tex("texBg", 1, 1);
		box.btnLeaderboard = Style("btnLeaderboard", 240, 45);
		box.btnAchievement = Style("btnAchievement", 240, 45);
		box.btnSignout = Style("btnSignout", 240, 45);
		box.btnQuickMatch = Style("btnQuickMatch", 240, 45);
		box.btnInvite = Style("btnInvite", 240, 45);
		box.boxBg = new GUIStyle("boxBg");
	}
}
