/*
 * Draws a modal message box with IMGUI, sized from BgBase's screen ratios. Callers set its content
 * either as text or as a numeric id, which setText maps to an English or Korean string by
 * Global.mLanguage. They also choose a close-only box, Yes and No buttons, or a single OK button.
 * OnGUI draws the box while isShow is true. Pressing any button invokes the stored callback with
 * that button and then calls hide. Other scripts poll getIsShow to block their own input while the
 * box is open.
 */
using UnityEngine;

using JsonFx.Json;

public class DialogBox : BgBase
{
	#region CONST PRETEXT
	const string CSTR_NOLIFE = "You are out of play gems!\nPlease select a hero with gems.";
    const string CSTR_NEEDRUN = "In order to proceed, please clear the RUNNER mode first.";
    const string CSTR_NEEDEASY = "In order to proceed, please clear the EASY mode first.";
    const string CSTR_NEEDNORMAL = "In order to proceed, please clear the HARD mode first.";
    const string CSTR_BUYCOMPLETE = "Success Purchase item";
    const string CSTR_BUYALREADY = "Purchased item is recovered!\n(No extra charges)";
	
	const string CSTR_INLOGIN	= "Sign-in Google Play now";
	const string CSTR_LOGINFAIL	= "Sign-in failed";
	const string CSTR_LOGIN		= "Sign-in completed";
	const string CSTR_LOGOUT	= "Sign-out completed";
	const string CSTR_MULTIPLAY_WAIT	= "Getting ready for multi-play...";
	const string CSTR_MULTIPLAY_INIT	= "Getting ready for multi-play...";
	const string CSTR_MULTIPLAY_FIND	= "Finding opponent...";
	const string CSTR_MULTIPLAY_INVITE	= "Inviting Friend...";
	const string CSTR_MULTIPLAY_START	= "Starting multi-play...";
	const string CSTR_MULTIPLAY_RERROR	= "Sorry, we couldn’t get you on multi-play.\nPlease try again.";
	const string CSTR_MULTIPLAY_TIMEOUT	= "Exceeds the waiting time!\nThe session ends. Try again next time!";
	const string CSTR_MULTIPLAY_DECLINE	= "Rejected invite by friend";
	const string CSTR_COMING_SOON	= "Coming Soon!";

	
	#region PRETEXT_KOR
	const string CSTR_EXITGAME = "Are you sure you want to quit the game?";
	const string CSTR_NOWEXIT = "Quit the game Now...";
	const string CSTR_NOLIFE_KR = "활동 구슬이 없습니다.\n구슬이 있는 영웅을 선택해주세요.";
	const string CSTR_NEEDRUN_KR = "RUNNER모드를 우선 클리어\n해야 할 수 있습니다.";
    const string CSTR_NEEDEASY_KR = "EASY모드를 우선 클리어\n해야 할 수 있습니다.";
    const string CSTR_NEEDNORMAL_KR = "HARD모드를 우선 클리어\n해야 할 수 있습니다.";
	const string CSTR_BUYCOMPLETE_KR = "정상 구매했습니다.";
    const string CSTR_BUYALREADY_KR = "구매 내용을\n복원했습니다!\n(추가과금이 되지 않습니다.)";
	const string CSTR_INLOGIN_KR = "구글플레이에 로그인중입니다.";
	const string CSTR_LOGINFAIL_KR = "로그인에 실패했습니다.";
	const string CSTR_LOGIN_KR = "구글플레이에 로그인 했습니다.";
	const string CSTR_LOGOUT_KR = "로그아웃 했습니다.";
	const string CSTR_MULTIPLAY_WAIT_KR	= "멀티플레이 준비중입니다.";
	const string CSTR_MULTIPLAY_INIT_KR	= "멀티플레이 게임을 준비중입니다.";
	const string CSTR_MULTIPLAY_FIND_KR	= "상대방을 찾는중입니다..";
	const string CSTR_MULTIPLAY_INVITE_KR	= "상대방을 초대중입니다..";
	const string CSTR_MULTIPLAY_START_KR	= "멀티플레이 게임을 시작합니다.";
	const string CSTR_MULTIPLAY_RERROR_KR	= "멀티플레이 게임을 준비하는데 실패했습니다.\n다시 시도해주세요.";
	const string CSTR_MULTIPLAY_TIMEOUT_KR	= "대기시간을 초과했습니다.\n세션을 종료합니다. 다음에 다시 시도해주세요.";
	const string CSTR_MULTIPLAY_DECLINE_KR	= "상대방이 초대를 거절했습니다.";
	const string CSTR_COMING_SOON_KR	= "Coming Soon!";
	const string CSTR_EXITGAME_KR = "게임을 종료하시겠습니까?";
	const string CSTR_NOWEXIT_KR = "게임을 종료합니다.";
	#endregion
	#endregion
	
	/// <summary>
	/// These values double as indexes into buttons, with Yes at 1 and No at 2. ButtonClose is drawn
	/// with dialogClose instead, so buttons needs at least three entries.
	/// </summary>
	public enum DialogButton
	{
		ButtonClose,
		ButtonYes,
		ButtonNo
	}
	
	public delegate void onDialogResultCallback(DialogButton buttonId);
	
	/// <summary>
	/// Every show overload either replaces this callback or clears it, so a callback never carries
	/// over to the next message.
	/// </summary>
	onDialogResultCallback rescb;
	public Texture2D dialogBg;
	public GUIStyle dialogClose;
	public GUIStyle[] buttons;
	public string title;
	public string content;
	/// <summary>
	/// OnGUI reads this flag each frame and draws nothing while it is false.
	/// </summary>
	public bool isShow = false;
	/// <summary>
	/// When this is false, hide does nothing and only hideForce can close the box. Every show
	/// overload sets it back to true.
	/// </summary>
	public bool showCloseButton = true;
	public bool showOKCancelButton = false;
	public bool showYesNoButton = false;
	private Rect windowRect = new Rect(20, 20, 120, 50);
	
	public void show(string text)
	{
		content = text;
		isShow = true;
		rescb = null;
		showCloseButton = true;
		showOKCancelButton = false;
		showYesNoButton = false;
		Debug.Log ("DialogBox:" + content);
	}

	public void show(int pretext_id)
	{
		showCloseButton = true;
		showOKCancelButton = false;
		showYesNoButton = false;
		rescb = null;
        setText(pretext_id);
		isShow	= true;
		
		Debug.Log ("DialogBox:" + content);
	}
	
	/// <summary>
	/// Sets up the buttons and callback through the string overload with empty text, then replaces
	/// content by the id. An id with no case leaves content empty.
	/// </summary>
	public void show(int pretext_id, onDialogResultCallback funccb, bool isYesNo = true)
	{
		show(string.Empty, funccb, isYesNo);

        setText(pretext_id);
	}

	/// <summary>
	/// If isYesNo is true, the box gets Yes and No buttons. If it is false, the box gets a single
	/// OK button, which reports ButtonYes.
	/// </summary>
	public void show(string text, onDialogResultCallback funccb, bool isYesNo = true)
	{
		showCloseButton = true;
		if( isYesNo == true ){
			showYesNoButton		= true;
			showOKCancelButton	= false;
		}else{
			showYesNoButton		= false;
			showOKCancelButton	= true;
		}
		
		rescb = funccb;
		content = text;
		isShow = true;
		showYesNoButton = isYesNo;
		
		Debug.Log ("DialogBox:" + content);
	}
	
	public void hide()
	{
		if (showCloseButton == false)
			return;
		
		isShow = false;
	}
	
	/// <summary>
	/// Closes the box whatever showCloseButton is set to.
	/// </summary>
	public void hideForce()
	{
		isShow = false;
	}
	
	/// <summary>
	/// CharSelect and Failure poll this to ignore their own touches and buttons while the box is
	/// open.
	/// </summary>
	public bool getIsShow()
	{
		return isShow;
	}
	
	public void setResultCallback(onDialogResultCallback cbfunc) 
	{
		rescb = cbfunc;
	}
	
	/// <summary>
	/// Ids map to fixed strings in groups: 0-3, 10-11, 110-120, 200-222 and 990-999. An id with no
	/// case leaves content as it was, so show(int) would then display the previous message.
	/// </summary>
	public void setText(int pretext_id)
	{
        // Korean strings are used only when Global.mLanguage is KR; every other language gets the
        // English table.
        if(Global.mLanguage == (int)Global.ELangType.KR)
		{
			switch(pretext_id)
			{
			case 0:
				content = CSTR_NOLIFE_KR;
				break;
			case 1:
				content = CSTR_NEEDRUN_KR;
				break;
			case 2:
				content = CSTR_NEEDEASY_KR;
				break;
			case 3:
				content = CSTR_NEEDNORMAL_KR;
				break;
			case 10:
                content = CSTR_BUYCOMPLETE_KR;
                break;
            case 11:
                content = CSTR_BUYALREADY_KR;
                break;
			case 110:
				content = CSTR_INLOGIN_KR;
				break;
			case 111:
				content = CSTR_LOGINFAIL_KR;
				break;
			case 119:
				content = CSTR_LOGIN_KR;
				break;
			case 120:
				content = CSTR_LOGOUT_KR;
				break;
			case 200:
				content = CSTR_MULTIPLAY_WAIT_KR;
				break;
			case 201:
				content = CSTR_MULTIPLAY_INIT_KR;
				break;
			case 202:
				content = CSTR_MULTIPLAY_FIND_KR;
				break;
			case 203:
				content = CSTR_MULTIPLAY_START_KR;
				break;
			case 204:
				content = CSTR_MULTIPLAY_INVITE_KR;
				break;
			case 220:
				content = CSTR_MULTIPLAY_RERROR_KR;
				break;
			case 221:
				content = CSTR_MULTIPLAY_DECLINE_KR;
				break;
			case 222:
				content = CSTR_MULTIPLAY_TIMEOUT_KR;
				break;
			case 990:
				content = CSTR_COMING_SOON;
				break;
			case 998:
				content = CSTR_NOWEXIT_KR;
				break;
			case 999:
				content = CSTR_EXITGAME_KR;
				break;
			}
		}
		else
		{
	        switch (pretext_id)
	        {
	        case 0:
	            content = CSTR_NOLIFE;
	            break;
			case 1:
				content = CSTR_NEEDRUN;
				break;
			case 2:
				content = CSTR_NEEDEASY;
				break;
			case 3:
				content = CSTR_NEEDNORMAL;
				break;
	        case 10:
	            content = CSTR_BUYCOMPLETE;
	            break;
	        case 11:
	            content = CSTR_BUYALREADY;
	            break;
			case 110:
				content = CSTR_INLOGIN;
				break;
			case 111:
				content = CSTR_LOGINFAIL;
				break;
			case 119:
				content = CSTR_LOGIN;
				break;
			case 120:
				content = CSTR_LOGOUT;
				break;
			case 200:
				content = CSTR_MULTIPLAY_WAIT;
				break;
			case 201:
				content = CSTR_MULTIPLAY_INIT;
				break;
			case 202:
				content = CSTR_MULTIPLAY_FIND;
				break;
			case 203:
				content = CSTR_MULTIPLAY_START;
				break;
			case 204:
				content = CSTR_MULTIPLAY_INVITE;
				break;
			case 220:
				content = CSTR_MULTIPLAY_RERROR;
				break;
			case 221:
				content = CSTR_MULTIPLAY_DECLINE;
				break;
			case 222:
				content = CSTR_MULTIPLAY_TIMEOUT;
				break;
			case 990:
				content = "Coming Soon!";
				break;
			case 998:
				content = CSTR_NOWEXIT;
				break;
			case 999:
				content = CSTR_EXITGAME;
				break;
			}
		}
	}
	
	void OnGUI()
	{
    	if(isShow)
		{
			// A lower GUI.depth draws in front, so the box appears above scripts that use a larger
			// depth, such as Failure's 20.
			GUI.depth = 10;

			Texture2D t = dialogBg;
			Vector2 size;
			// The box takes its size from its texture, scaled 1.5 in width by scrRatio and 1.1 in
			// height by scrHeightRatio. For example, a 400x200 texture at ratio 1 gives 600x220.
			size.x = t.width*1.5f*scrRatio;
			size.y = t.height*1.1f*scrHeightRatio;

			Vector2 scrSize;
			// This is the top-left corner that centres the box: with a screen width of 1280 and a
			// box width of 600, x = 640 - 300 = 340.
			scrSize.x = scrWidth / 2f - size.x/2;
			scrSize.y = scrHeight / 2f - size.y/2;
			
			GUI.DrawTexture(new Rect(scrSize.x, scrSize.y, size.x, size.y), t);
			
			GUIStyle label = GUI.skin.GetStyle("Label");
			label.alignment = TextAnchor.MiddleCenter;
			label.normal.textColor = Color.white;
 			// GetStyle returns the skin's shared Label style, so this alignment, colour, font and
 			// size also apply to other labels drawn with the default skin.
 			label.font = (Font)Resources.Load("Fonts/basic_kor");
			label.fontSize = (int)(20*scrRatio);
			
			// The text fills the middle 70 percent of the box, with a 15 percent margin on each
			// side.
			GUI.Label( new Rect(scrSize.x + size.x*0.15f, scrSize.y + size.y*0.15f, 
				                      size.x*0.7f, size.y*0.7f), 
				       content, label);
			
			Vector2 subsize;
			if (showCloseButton == true)
			{
				t		= dialogClose.normal.background;
				subsize.x	= t.width*scrRatio;
				subsize.y	= t.height*scrRatio;
				
				// The close button sits flush with the box's top-right corner.
				Rect subRect = new Rect(scrSize.x + size.x - subsize.x*1, scrSize.y, 
				                      subsize.x, subsize.y);
				// GUI.Button returns true on the frame of the click. The callback is told which
				// button was pressed before hide runs.
				if (GUI.Button(subRect, string.Empty, dialogClose)) 
				{
					if (rescb != null){
						rescb.Invoke(DialogButton.ButtonClose);
					}
					hide();
				}
			}
			
			if (showYesNoButton == true)
			{
				// The button row is centred at 80 percent of the box's height.
				float y = size.y*0.8f;

				t		= buttons[(int)DialogButton.ButtonYes].normal.background;
				subsize.x	= t.width*scrRatio*0.8f;
				subsize.y	= t.height*scrRatio*0.8f;

				// Yes sits right of centre and No sits left, each 10 scaled pixels from the
				// middle. No is drawn at 0.9 of its texture size, against 0.8 for Yes.
				Rect subRect = new Rect(scrSize.x + size.x/2 + 10f*scrRatio, scrSize.y + y - subsize.y/2, 
				                      subsize.x, subsize.y);
				if (GUI.Button(subRect, string.Empty, buttons[(int)DialogButton.ButtonYes])) 
				{
					if (rescb != null){
						rescb.Invoke(DialogButton.ButtonYes);
					}
					hide();
				}

				t		= buttons[(int)DialogButton.ButtonNo].normal.background;
				subsize.x	= t.width*scrRatio*0.9f;
				subsize.y	= t.height*scrRatio*0.9f;

				subRect = new Rect(scrSize.x + size.x/2 - 10f*scrRatio - subsize.x, scrSize.y + y - subsize.y/2, 
				                      subsize.x, subsize.y);
				if (GUI.Button(subRect, string.Empty, buttons[(int)DialogButton.ButtonNo])) 
				{
					if (rescb != null){
						rescb.Invoke(DialogButton.ButtonNo);
					}
					hide();
				}
			}
			else if (showOKCancelButton == true)
			{
				float y = size.y*0.8f;

				// ok
				t		= buttons[(int)DialogButton.ButtonYes].normal.background;
				subsize.x	= t.width*scrRatio*0.8f;
				subsize.y	= t.height*scrRatio*0.8f;

				// The single OK button reuses the Yes style and reports ButtonYes. Its right edge
				// sits at 96 percent of the box width.
				Rect subRect = new Rect(scrSize.x + size.x*0.96f - subsize.x, scrSize.y + y - subsize.y/2, 
				                      subsize.x, subsize.y);
				if (GUI.Button(subRect, string.Empty, buttons[(int)DialogButton.ButtonYes])) 
				{
					if (rescb != null){
						rescb.Invoke(DialogButton.ButtonYes);
					}
					hide();
				}
			}
		}
	}

	void WindowFunction(int windowID)
	{
	}
}
