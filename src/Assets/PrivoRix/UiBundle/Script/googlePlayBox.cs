/*
 * A full-screen IMGUI menu for Google Play features. show opens the leaderboard, achievement and
 * sign-out buttons, and showMulti opens the quick-match and invite buttons. Each button's size
 * comes from its style's normal background texture scaled by scrRatio. Menu clicks go to the
 * GooglePlayScript singleton or, for a match, to startRoom. startRoom points gpRtpListener's room
 * delegates at the main camera's MusicSelect and then starts matchmaking. A click anywhere else on
 * the backdrop hides the menu.
 */
using UnityEngine;

public class googlePlayBox : BgBase
{
	private const float ROOM_WAIT_TIME = 30f;

	public Texture2D texBg;
	public GUIStyle btnLeaderboard;
	public GUIStyle btnAchievement;
	public GUIStyle btnSignout;
	public GUIStyle btnQuickMatch;
	public GUIStyle btnInvite;
	public GUIStyle boxBg;

	public bool isShow = false;
	public bool isMulti = false;

	private MusicSelect musicselect;

	public void show()
	{
		isMulti = false;
		isShow = true;
	}

	public void showMulti()
	{
		isMulti = true;
		isShow = true;
	}

	public void hide()
	{
		isShow = false;
	}

	public bool getIsShow()
	{
		return isShow;
	}

	void OnGUI()
	{
		if (isShow == false)
			return;

		GUI.depth = 10;

		Rect rectBgBox = new Rect(0, 0, scrWidth, scrHeight);
		GUI.DrawTexture(rectBgBox, texBg);

		GUIStyle[] btns;
		if (isMulti) {
			btns = new GUIStyle[] { btnQuickMatch, btnInvite };
		} else {
			btns = new GUIStyle[] { btnLeaderboard, btnAchievement, btnSignout };
		}

		// This is fetched again on every GUI pass, and the sign-out branch and startRoom rely on
		// it being set earlier in that same pass.
		musicselect = Camera.main.GetComponent<MusicSelect>();
		GooglePlayScript gpScript = GooglePlayScript.getInstance();

		for (int tmp=0 ; tmp < btns.Length; ++tmp) {
			Texture2D tex = btns[tmp].normal.background;
			Vector2 vItem;
			vItem.x = tex.width * scrRatio;
			vItem.y = tex.height * scrRatio;

			// Buttons are stacked from 20% of the screen height, with a gap of 5 scaled pixels
			// between them. For example, with scrRatio 1 and 100-pixel-high textures, the second
			// button's top is at 0.2 × height + 105.
			float y2 = scrHeight*0.2f + (vItem.y * tmp) + 5*tmp*scrRatio;
			Rect rect = new Rect(scrWidth*0.5f - vItem.x*0.5f, y2, vItem.x, vItem.y);
			if (GUI.Button(rect, "", btns[tmp])) {
				if (btns[tmp] == btnLeaderboard) {
					gpScript.openLeaderBoard();
				} else if (btns[tmp] == btnAchievement) {
					gpScript.openAchivement();
				} else if (btns[tmp] == btnSignout) {
					gpScript.Signout();
					hide();
					musicselect.dialogbox.show(120);
				} else {
					// Any button other than the three single-player ones is a match button, and
					// only btnInvite asks for an invitation room.
					hide();
					startRoom(btns[tmp] == btnInvite);
				}
			}
		}

		// This is drawn after the menu buttons, so a click a menu button has already taken does
		// not also reach this full-screen button.
		if (GUI.Button(rectBgBox, "", boxBg)) {
			hide();
		}
	}

	private void startRoom(bool invite)
	{
		// MusicSelect registers them at start only when signed in already
		gpRtpListener gp = gpRtpListener.getInstance();
		gp.setInvitationReceive(musicselect.gprtmp_accepted, musicselect.gprtmp_invited);
		gp.setRoomWaitCallback(musicselect.gprtmp_roomwait);
		gp.setRoomInitCallback(musicselect.gprtmp_roomjoin);
		gp.setRoomConnectCallback(musicselect.gprtmp_roommaked);

		// The cancel result goes to gprtmp_cancelmake, and the 30-second wait is set before the
		// platform is asked for a room.
		musicselect.dialogbox.show(invite ? 204 : 202);
		musicselect.dialogbox.setResultCallback(musicselect.gprtmp_cancelmake);
		musicselect.setRtmpWaitTime(ROOM_WAIT_TIME);
		if (invite) {
			gp.startInvitation();
		} else {
			gp.startQuickMatch();
		}
	}
}
