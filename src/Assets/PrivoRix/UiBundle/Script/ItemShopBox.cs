/*
 * Draws a full-screen dimmed shop listing three items (codes 1000, 3000 and 1010) with localized
 * names and prices. Tapping an unowned item starts its purchase through MusicSelect, for the store
 * matched by the bundle id suffix, and hides the box. Owned items use itemListOff and show a
 * purchased label instead of a price. A transparent full-screen button drawn last closes the box.
 * Sizes come from the inherited scrWidth, scrHeight and scrRatio.
 */
using System;
using UnityEngine;

public class ItemShopBox : BgBase
{
	private const string CSTR_ITEMNAME_1 = "Play-gem charging time -50%";
	private const string CSTR_ITEMNAME_2 = "all-mode open+\nPlay-gem charging time -80% ";
	private const string CSTR_ITEMNAME_3 = "Album2 open";

	private const string CSTR_ITEMNAME_1_KR = "활동구슬(충전타임) 50%감소";
	private const string CSTR_ITEMNAME_2_KR = "전 난이도 오픈+\n활동구슬(충전타임) 80%감소";
	private const string CSTR_ITEMNAME_3_KR = "앨범2 오픈";
	
	public Texture2D texBtn;
	public GUIStyle itemList;
	public GUIStyle itemListOff;
	public GUIStyle itemBg;
	
	public bool isShow = false;
	
	private MusicSelect musicselect;
	
	public void show()
	{
		// The purchase check runs only when the box goes from hidden to shown, and only for the
		// Tstore-suffixed bundle.
		if (isShow == false) {
			string bundle_id = Global.GetBundleId();
			if (bundle_id.EndsWith("beathero_Tstore")) {
				IapDroid.SktPurchaseItemCheck();
			}
		}
		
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
		
		Rect rectBgBox;
		Vector2 vBox;
		vBox.x = scrWidth;
		vBox.y = scrHeight;
		Vector2 vPos;
		// vBox equals the screen, so vPos is (0,0) and the box covers the whole screen.
		vPos.x = scrWidth/2 - vBox.x/2;
		vPos.y = scrHeight/2 - vBox.y/2;
		
		rectBgBox = new Rect(vPos.x, vPos.y, vBox.x, vBox.y);

		Texture2D tex = new Texture2D(1, 1);
		Color col = new Color(0, 0, 0, 0.7f);
		tex.SetPixel(0, 0, col);
		tex.Apply();
		
		// This writes into the shared GUI.skin box style, so later GUI.Box calls with the default
		// skin draw this texture too.
		GUI.skin.box.normal.background = tex;
		GUI.Box(rectBgBox, GUIContent.none);
		
		
		Vector2 vItem;
		tex = itemList.normal.background;
		vItem.x = tex.width * scrRatio * 0.85f;
		vItem.y = tex.height * scrRatio * 0.85f;
				
		for (int tmp=0 ; tmp < 3; ++tmp) {
			float x2, y2;
			
			// Rows start at 20% of the height and step by item height plus 5*scrRatio. With height
			// 480, scrRatio 1 and items 60 high, the rows sit at 96, 161 and 226.
			y2 = (vPos.y + vBox.y * 0.2f) + (vItem.y * tmp) + 5*tmp*scrRatio;

			GUIStyle guiItemStyle = itemList;
			// && binds tighter than ||, so each row checks only its own flag.
			if (tmp==0 && Global.mBuyItemTime || tmp==1 && Global.mBuyItemAllOpen || tmp==2 && Global.mBuyItemAlbum2) {
				guiItemStyle = itemListOff;
			}
		
			// Each row is right-aligned, with its right edge at 90% of the screen width.
			rectBgBox = new Rect(vPos.x + vBox.x*0.90f - vItem.x, y2, vItem.x , vItem.y);
            if (GUI.Button(rectBgBox, "", guiItemStyle)) {
				
				string bundle_id = Global.GetBundleId();
				
				musicselect = Camera.main.GetComponent<MusicSelect>();	
				if (tmp == 0) {
					// Owned items ignore taps; otherwise the purchase starts and the box hides,
					// even when no suffix matched.
					if (Global.mBuyItemTime == false) {
						if (bundle_id.EndsWith("beathero_GooglePlay")) musicselect.GooglePurchase(1000, 0);
						else if (bundle_id.EndsWith("beathero_Tstore")) musicselect.SktPurchase(1000, 0);
						else if (bundle_id.EndsWith("beathero3d")) musicselect.LguPurchase(1000, 0);
						hide();
					}
				}
				else if (tmp == 1) {
					if (Global.mBuyItemAllOpen == false) {
						if (bundle_id.EndsWith("beathero_GooglePlay")) musicselect.GooglePurchase(3000, 0);
						else if (bundle_id.EndsWith("beathero_Tstore")) musicselect.SktPurchase(3000, 0);
						else if (bundle_id.EndsWith("beathero3d")) musicselect.LguPurchase(3000, 0);
						hide();
					}
				}
				else if (tmp == 2) {
					if (Global.mBuyItemAlbum2 == false) {
						if (bundle_id.EndsWith("beathero_GooglePlay")) musicselect.GooglePurchase(1010, 0);
						else if (bundle_id.EndsWith("beathero_Tstore")) musicselect.SktPurchase(1010, 0);
						else if (bundle_id.EndsWith("beathero3d")) musicselect.LguPurchase(1010, 0);
						hide();
					}
				}
            }
			string itemName, priceStr;
			if (Global.mLanguage == (int)Global.ELangType.KR) {
				switch (tmp) {
				// default shares case 0, so itemName and priceStr are always assigned.
				default:
				case 0:
					itemName = CSTR_ITEMNAME_1_KR;   priceStr = "1,000원";		break;
				case 1:
					itemName = CSTR_ITEMNAME_2_KR;	priceStr = "3,000원";		break;
				case 2:
					itemName = CSTR_ITEMNAME_3_KR;	priceStr = "1,000원";		break;
				}
			}
			else {
				switch (tmp) {
				default:
				case 0:
					itemName = CSTR_ITEMNAME_1;   priceStr = "$0.99";		break;
				case 1:
					itemName = CSTR_ITEMNAME_2;	priceStr = "$2.99";		break;
				case 2:
					itemName = CSTR_ITEMNAME_3;	priceStr = "$0.99";		break;
				}
			}
			if (tmp==0 && Global.mBuyItemTime || tmp==1 && Global.mBuyItemAllOpen || tmp==2 && Global.mBuyItemAlbum2) {
				if (Global.mLanguage == (int)Global.ELangType.KR) priceStr = "구매완료";
				else priceStr = "Purchsed";
			}
				
			// GetStyle returns the skin's Label style itself, so these settings persist for other
			// labels that use it.
			GUIStyle guiStyle = GUI.skin.GetStyle("Label");
            guiStyle.alignment = TextAnchor.MiddleCenter;
			
            guiStyle.normal.textColor = Color.white;
			guiStyle.font = (Font)Resources.Load("Fonts/basic_kor");			
	        guiStyle.fontSize = (int)(14 * scrRatio);
	        // The name fills 64% of the item width starting 6.3% in from the left; the price below
	        // takes the rightmost 29.5%.
	        GUI.Label(new Rect(vPos.x + vBox.x*0.90f - vItem.x*0.937f, y2, vItem.x*0.64f, vItem.y), itemName, guiStyle);
			
			if (Global.mLanguage == (int)Global.ELangType.KR) {
				guiStyle.fontSize = (int)(16 * scrRatio);
			}
			else {
				guiStyle.fontSize = (int)(14 * scrRatio);
			}
	        GUI.Label(new Rect(vPos.x + vBox.x*0.90f - vItem.x*0.295f, y2, vItem.x*0.295f, vItem.y), priceStr, guiStyle);
		}
		
		rectBgBox = new Rect(vPos.x, vPos.y, vBox.x, vBox.y);
		tex = new Texture2D(1, 1);
		col = new Color(0, 0, 0, 0f);
		tex.SetPixel(0, 0, col);
		tex.Apply();
		
		itemBg = GUI.skin.GetStyle("Button");
		itemBg.normal.background = tex;
		itemBg.hover.background  = tex;
		itemBg.active.background = tex;
		
		// This button is drawn after the rows, so a tap already taken by a row button does not
		// reach it; any other tap closes the box.
		if (GUI.Button(rectBgBox, "", itemBg)) {
			hide();
		}
	}
	
    void WindowFunction(int windowID)
    {

    }
}
