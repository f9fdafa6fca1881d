/*
 * Common base for screen scripts. Start derives landscape screen sizes and scale factors, then
 * spawns preBg if one is set. DisplayLoading reads scrRatio, scrWidth and scrHeight, so Start must
 * run before it is used. The PlayUi helpers play their clips through the attached AudioSource and
 * do nothing when no clip is assigned.
 */
using UnityEngine;

public class BgBase : MonoBehaviour {

	public Transform preBg;
	public Transform[] preBubbles;

	protected float scrWidth;
	protected float scrHeight;
	protected float scrRatio; // 800baseのゲーム
	protected float scrHeightRatio; // 高さ 480 画面準拠のゲーム

	float delay = 0;

	public bool enableBubbleTouch = true;
	public bool quitOnEsc = true;

	public Texture2D[] texLoadings;
	int idxLoading;

	public AudioClip acUi;
	public AudioClip acUiBack;

	// 大きいと画素荒れする内容
	protected float txtRatio = 1; // 初期化が 1 ならオール 1 なのが楽だね
	
	// Use this for initialization
	protected void Start () {
		// The longer side always counts as width, whatever the orientation. Example: 1280x720
		// gives scrRatio 1.6; 720 is below 480*1.6 = 768, so scrHeightRatio becomes 720/480 = 1.5.
		scrWidth = Mathf.Max( Screen.width , Screen.height );
		scrHeight = Mathf.Min( Screen.width , Screen.height );
		scrRatio = scrWidth / 800;
		if( scrHeight >= 480 * scrRatio ){
			scrHeightRatio = scrRatio;
		} else {
			scrHeightRatio = scrHeight / 480;
		}

		// エフェクト
		if( preBg != null ){
			Instantiate( preBg );
		}
	}
	
	// Update is called once per frame
	protected void Update () {
	}

	// くるくる回る系が欲しいよね
	protected void DisplayLoading(){
		// Each call draws one frame, centered and scaled by scrRatio, then advances idxLoading and
		// wraps it to 0, so texLoadings must not be empty.
		var tex = texLoadings[ idxLoading ];
		var scr = scrRatio; // 個別に拡大するやー
		var sz = new Vector2( tex.width * scr , tex.height * scr );
		GUI.DrawTexture( new Rect( scrWidth / 2 - sz.x / 2 ,
		                          scrHeight / 2 - sz.y / 2 , // 位置が違うとやりづらそう
		                          sz.x , // 画像調整で実サイズでもいい状態になったはず
		                          sz.y ) , tex );
		++ idxLoading;
		if( idxLoading >= texLoadings.Length ){
			idxLoading = 0;
		}
	}

	protected void PlayUi(){
		if( acUi != null ){
			audio.PlayOneShot( acUi );
		}
	}
	protected void PlayUiBack(){
		if( acUiBack != null ){
			audio.PlayOneShot( acUiBack );
		}
	}
}
