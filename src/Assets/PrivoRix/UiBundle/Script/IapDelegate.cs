/*
 * Receives purchase callbacks from several store back ends, each as a method taking one string,
 * and turns them into unlock flags, coin updates and results for the MusicSelect component on the
 * main camera. openDialog picks a store by bundle id suffix and starts a purchase for the product
 * that coinToBuy maps to. The play, skt and lgu completions set persisted unlock flags directly.
 * completeTransaction and the china path instead post to the game server and take its coin
 * balance. Results go to HndlFinishTransaction, and dialog messages 10 and 11 follow store-side
 * unlocks.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using System.Collections;
using JsonFx.Json;

public class IapDelegate : MonoBehaviour 
{
	private MusicSelect		musicSelect;			
	private int				value = -2;								
	
	/// <summary>
	/// Product selector read by every purchase starter. It must be set before openDialog and must
	/// not change before chinaPurchaseItemComplete, which reads it again.
	/// </summary>
	public int coinToBuy = 0;			// buy coin
	
	public int				price;	
	public int				phase;									
	public bool			tstoreTcash;
	/// <summary>
	/// Chooses what the china upload resumes after success: 0 plays, 1 buys music, 2 buys an album;
	/// any other value only reports success.
	/// </summary>
	public int				buyTag;
	
	void Start()
	{
		// The result callbacks dereference musicSelect, so the main camera must carry a
		// MusicSelect and Start must run before any callback arrives.
		musicSelect = Camera.main.GetComponent<MusicSelect>();
	}
	
	void Update()
	{ 
	}
	
	#region Unity Iap Listner
	
	void quitApplication(string param) {
		Application.Quit();
	}
	
	void productsRequest(string param) {
		Debug.Log("productsRequest: " + param);
	}
	
	void completeTransaction(string param) {
		Debug.Log("completeTransaction: " + param);
		// The outcome is reported later by the UploadTransaction coroutine, not by this call.
		StartCoroutine(UploadTransaction(param));
	}
	
	void failedTransaction(string param) {
		Debug.Log("failedTransaction: " + param);
		musicSelect.HndlFinishTransaction(false);
	}
	
	/// <summary>
	/// Posts the receipt with the login fields to addpurchase and waits for the reply. Only a
	/// parsed reply with result true finishes the store transaction by transId, replaces the local
	/// coin count with the server's and reports success. A null parse or result false reports
	/// failure without calling FinishTransaction.
	/// </summary>
	IEnumerator UploadTransaction(string receipt) {
		WWWForm form = new WWWForm();
		form.AddField("receipt", receipt);
		Global.GetLoginParam(form);
		
		string url = Global.GetBaseUrl() + "addpurchase";
		WWW www = new WWW(url, form);
		yield return www;
		Debug.Log(www.text);
		Result result = JsonReader.Deserialize<Result>(www.text);
		if (result != null && result.result) {
			Iap.FinishTransaction(result.transId);
			Global.mCoin = result.coin;
			musicSelect.HndlFinishTransaction(true);
		} else {
			musicSelect.HndlFinishTransaction(false);
		}
	}

	#endregion Unity
	
	//--------------------------------------------------------------------------------------------------------------------
	
	#region Common

	public void openDialog(string param) {
		Debug.Log("openDialog: "+param);
		
		// Suffixes are tested in order; a bundle id that ends in none of them starts no purchase
		// and reports no result.
		string bundle_id = Global.GetBundleId();
		if (bundle_id.EndsWith("SKTstore")) {
			sktOpenDialog();
		} else if (bundle_id.EndsWith("3D")) {
			lguOpenDialog();
		} else if (bundle_id.EndsWith("Google")) {
			playOpenDialog();
		}
	}

	#endregion Common
	//--------------------------------------------------------------------------------------------------------------------
	
	#region playOpenDialog

	public void playOpenDialog() {
		string pid = IapDroid.GoogleGetProductID(coinToBuy);
		IapDroid.GooglePurchaseItem(pid);
	}
	
	/// <summary>
	/// Complete and Already both apply the unlock and report success, and differ only in the dialog
	/// shown (10 or 11); the return value of playPurchaseProcess is ignored here.
	/// </summary>
	void playPurchaseItemComplete(string pid) {
		playPurchaseProcess(pid);
		
		musicSelect.HndlFinishTransaction(true);
		musicSelect.dialogbox.show(10);
	}
	
	public void playPurchaseItemAlready(string pid) {
		Debug.Log("playPurchaseItemAlready : "+pid);
		
		playPurchaseProcess(pid);
		
		musicSelect.HndlFinishTransaction(true);
		musicSelect.dialogbox.show(11);
	}
	
	public void playPurchaseItemCheck(string pid) {
		Debug.Log("playPurchaseItemCheck : "+pid);
		
		// Check shows dialog 11 only when the item was newly unlocked, so re-checking an item
		// already owned stays silent.
		if (playPurchaseProcess(pid)) {
			musicSelect.dialogbox.show(11);
		}
	}
	
	/// <summary>
	/// Matches pid against the product ids for codes 1000, 3000 and 1010, in that order. It sets
	/// the matching Global flag, saves it to PlayerPrefs as 1, and returns true only if that flag
	/// was false before. Example: the first call with the 3000 id sets mBuyItemAllOpen and
	/// BuyItemOpen and returns true, while a repeat returns false. An unknown pid changes nothing
	/// and returns false.
	/// </summary>
	bool playPurchaseProcess(string pid) {
		bool processFlag = false;
		
		string productIdTime25p = IapDroid.GoogleGetProductID(1000);
		if (productIdTime25p == pid) {
			if (Global.mBuyItemTime == false) {
				processFlag = true;
			}
			Global.mBuyItemTime = true;
			PlayerPrefs.SetInt("BuyItemTime", 1);
		} 
		else {
			string productIdAll100p = IapDroid.GoogleGetProductID(3000);
			if (productIdAll100p == pid) {
				if (Global.mBuyItemAllOpen == false) {
					processFlag = true;
				}
				Global.mBuyItemAllOpen = true;
				PlayerPrefs.SetInt("BuyItemOpen", 1);
			}
			else {
				string productIdAlbum2 = IapDroid.GoogleGetProductID(1010);
				if (productIdAlbum2 == pid) {
					if (Global.mBuyItemAlbum2 == false) {										// 구매하지 않았으면
						processFlag = true;
					}
					Global.mBuyItemAlbum2 = true;
				    PlayerPrefs.SetInt("BuyItemAlbum2", 1);
					// The music list is rebuilt to reflect the Album2 flag only while mModeSelect
					// is false.
					if (musicSelect.mModeSelect == false) {
						musicSelect.RefreshList();
					}
				}
			}
		}
		
		return processFlag;
	}
	
	void playPurchaseItemCancel(string pid) {
		Debug.Log("playPurchaseItemCancel : "+pid);
		musicSelect.HndlFinishTransaction(false);
	}
	
	void playOnError(string message) {
		Debug.Log("playOnError : "+message);
		musicSelect.HndlFinishTransaction(false);
	}
	
	#endregion playOpenDialog
	//--------------------------------------------------------------------------------------------------------------------

	#region sktOpenDialog

	public void sktOpenDialog() {
		string pid = IapDroid.SktGetProductID(coinToBuy);
		IapDroid.SktPurchaseItem(pid);
	}
	
	void sktPurchaseItemComplete(string pid) {
		sktPurchaseProcess(pid);
		
		musicSelect.HndlFinishTransaction(true);
		musicSelect.dialogbox.show(10);
	}
	
	public void sktPurchaseItemAlready(string pid) {
		Debug.Log("sktPurchaseItemAlready : "+pid);
		
		sktPurchaseProcess(pid);
		
		musicSelect.HndlFinishTransaction(true);
		musicSelect.dialogbox.show(11);
	}
	
	public void sktPurchaseItemCheck(string pid) {
		Debug.Log("sktPurchaseItemCheck : "+pid);
		
		if (sktPurchaseProcess(pid)) {
			musicSelect.dialogbox.show(11);
		}
	}
	
	/// <summary>
	/// Uses the same mapping, flags and PlayerPrefs keys as playPurchaseProcess, with product ids
	/// taken from the Skt lookup.
	/// </summary>
	bool sktPurchaseProcess(string pid) {
		bool processFlag = false;
		
		string productIdTime25p = IapDroid.SktGetProductID(1000);
		if (productIdTime25p == pid) {
			if (Global.mBuyItemTime == false) {
				processFlag = true;
			}
			Global.mBuyItemTime = true;
			PlayerPrefs.SetInt("BuyItemTime", 1);
		} 
		else {
			string productIdAll100p = IapDroid.SktGetProductID(3000);
			if (productIdAll100p == pid) {
				if (Global.mBuyItemAllOpen == false) {
					processFlag = true;
				}
				Global.mBuyItemAllOpen = true;
				PlayerPrefs.SetInt("BuyItemOpen", 1);
			}
			else {
				string productIdAlbum2 = IapDroid.SktGetProductID(1010);
				if (productIdAlbum2 == pid) {
					if (Global.mBuyItemAlbum2 == false) {										// 구매하지 않았으면
						processFlag = true;
					}
					Global.mBuyItemAlbum2 = true;
					PlayerPrefs.SetInt("BuyItemAlbum2", 1);
					if (musicSelect.mModeSelect == false) {
						musicSelect.RefreshList();
					}
				}
			}
		}
		
		return processFlag;
	}
	
	void sktPurchaseItemCancel(string pid) {
		Debug.Log("sktPurchaseItemCancel : "+pid);
		musicSelect.HndlFinishTransaction(false);
	}
	
	void sktOnError(string message) {
		Debug.Log("sktOnError : "+message);
		musicSelect.HndlFinishTransaction(false);
	}
	
	#endregion sktOpenDialog
	//--------------------------------------------------------------------------------------------------------------------

	#region lguOpenDialog
	
	public void lguOpenDialog() {
		string pid = IapDroid.LguGetProductID(coinToBuy);		
		IapDroid.LguPurchaseItem(pid);
	}
	
	/// <summary>
	/// Same as playPurchaseProcess but with Lgu product ids; Complete, Already and Check below use
	/// its result the same way as the play callbacks.
	/// </summary>
	bool lguPurchaseProcess(string pid) {
		bool processFlag = false;
		
		string productIdTime25p = IapDroid.LguGetProductID(1000);
		if (productIdTime25p == pid) {
			if (Global.mBuyItemTime == false) {
				processFlag = true;
			}
			Global.mBuyItemTime = true;
			PlayerPrefs.SetInt("BuyItemTime", 1);
		} 
		else {
			string productIdAll100p = IapDroid.LguGetProductID(3000);
			if (productIdAll100p == pid) {
				if (Global.mBuyItemAllOpen == false) {
					processFlag = true;
				}
				Global.mBuyItemAllOpen = true;
				PlayerPrefs.SetInt("BuyItemOpen", 1);
			}
			else {
				string productIdAlbum2 = IapDroid.LguGetProductID(1010);
				if (productIdAlbum2 == pid) {
					if (Global.mBuyItemAlbum2 == false) {										// 구매하지 않았으면
						processFlag = true;
					}
					Global.mBuyItemAlbum2 = true;
					PlayerPrefs.SetInt("BuyItemAlbum2", 1);
					if (musicSelect.mModeSelect == false) {
						musicSelect.RefreshList();
					}
				}
			}
		}
		
		return processFlag;
	}
	
	public void lguPurchaseItemComplete(string pid) {
		Debug.Log("lguPurchaseItemComplete : "+pid);
		
		lguPurchaseProcess(pid);
		
		musicSelect.HndlFinishTransaction(true);
		musicSelect.dialogbox.show(10);
	}
	
	public void lguPurchaseItemAlready(string pid) {
		Debug.Log("lguPurchaseItemAlready : "+pid);
		
		lguPurchaseProcess(pid);
		
		musicSelect.HndlFinishTransaction(true);
		musicSelect.dialogbox.show(11);
	}
	
	public void lguPurchaseItemCheck(string pid) {
		Debug.Log("lguPurchaseItemCheck : "+pid);
		
		if (lguPurchaseProcess(pid)) {
			musicSelect.dialogbox.show(11);
		}
	}
	
	public void lguPurchaseItemCancel(string pid) {
		Debug.Log("lguPurchaseItemCancel : "+pid);
		musicSelect.HndlFinishTransaction(false);
	}
	
	public void lguOnError(string message) {
		Debug.Log("lguOnError : "+message);
		musicSelect.HndlFinishTransaction(false);
	}

	#endregion lguOpenDialog
	//--------------------------------------------------------------------------------------------------------------------

	#region KT

	void ktOpenDialog()
	{
		string keyString = IapDroid.KtGetProductID(coinToBuy);
		IapDroid.KtPurchaseItem(keyString);
	}
	
	void ktPurchaseItemComplete(string param) {
	}

	void ktPurchaseItemCancel(string param) {
		// Cancel and error both report failure to MusicSelect.
		musicSelect.HndlFinishTransaction(false);
	}
	
	void ktOnError(string param) {
		musicSelect.HndlFinishTransaction(false);
	}
	
	#endregion KT
	//--------------------------------------------------------------------------------------------------------------------

	#region China

	public void chinaPurchaseItem() {
		string prodId = IapDroid.ChinaGetProductID(coinToBuy);
		IapDroid.ChinaPurchaseItem(prodId);
	}

	public void chinaPurchaseItemComplete(string param) {
		// The param is not read; the upload is built from coinToBuy, so it must still hold the
		// purchased code at this point.
		StartCoroutine(UploadTransaction_china(coinToBuy));
	}
	
	void chinaPurchaseItemCancel(string param) {
		musicSelect.HndlFinishTransaction(false);
	}
	
	void chinaOnError(string param) {
		musicSelect.HndlFinishTransaction(false);
	}
	
	/// <summary>
	/// Signs the purchase with GetPurchaseKey and posts coin, timestamp, pver, pkey and prodid
	/// together with the login fields to addpurchase_china. If the result is true, it takes the
	/// server's coin count, reports success and resumes the action named by buyTag. Otherwise it
	/// reports failure.
	/// </summary>
	IEnumerator UploadTransaction_china(int coin) {
		Debug.Log("UploadTransaction_china start");
			
		string appId = IapDroid.ChinaGetAppID();
		string prodId = IapDroid.ChinaGetProductID(coin);
		// One string feeds both the key and the form field, so both carry the same seconds value.
		string timestamp = "" + GetUnixTimestamp();
	
		string pkey = GetPurchaseKey(Global.mUserId, appId, prodId, timestamp);
		string pver = "1";
		
		WWWForm form = new WWWForm();	
		Global.GetLoginParam(form);
		form.AddField("coin", coin);
		form.AddField("timestamp", timestamp);
		form.AddField("pver", pver);
		form.AddField("pkey", pkey);
		form.AddField("prodid", prodId);

		string url = Global.GetBaseUrl() + "addpurchase_china";
		WWW www = new WWW(url, form);
	
		Debug.Log("UploadTransaction_china 1");
	
		yield return www;
		
		Debug.Log("UploadTransaction_china: " + www.text);
		
		Result_china result = JsonReader.Deserialize<Result_china>(www.text);
		
		if (result != null && result.result)
		{
			Global.mCoin = result.coin;
			musicSelect.HndlFinishTransaction(true);

			if (buyTag == 0) {					// play game
				musicSelect.PlayGameAfterPayment();
			}
			else if (buyTag == 1) {				// buy music
				musicSelect.BuyMusicAfterPayment();
			}
			else if (buyTag == 2) {				// buy album
				musicSelect.BuyAlbumAfterPayment();
			}
		} 
		else 
		{
			musicSelect.HndlFinishTransaction(false);
		}
	}
	
    public static string GetPurchaseKey(long userid, string appId, string prodId, string timestamp) {
		// The fields are joined between fixed markers with no separators, so changing any marker
		// or the order changes every key produced.
		string str = "PURCHASE_SALT_1" + userid + "PURCHASE_SALT_2" + appId + "PURCHASE_SALT_3" + prodId + "PURCHASE_SALT_4" + timestamp + "PURCHASE_SALT_5";
		string retStr = GetMD5HashString(str);

        return retStr;
    }
	
    public static string GetMD5HashString(string unhashed) {
        // Encoding.ASCII turns each non-ASCII character into '?', so such characters all hash the
        // same.
        var unhashedBytes = Encoding.ASCII.GetBytes(unhashed);
        var md5 = MD5.Create();
        var hashedBytes = md5.ComputeHash(unhashedBytes);

        var sb = new StringBuilder();
        // The 16 hash bytes become 32 lowercase hex digits, which are upper-cased on return.
        for (int i = 0; i < hashedBytes.Length; i++) {
            sb.Append(hashedBytes[i].ToString("x2"));
        }
        return sb.ToString().ToUpper();
    }
	
    public static long GetUnixTimestamp() {
        var ticks = DateTime.Now.ToUniversalTime().Ticks;
        // Subtracts the tick count at the Unix epoch. Ticks are 100 ns, so dividing by ten million
        // gives whole seconds, truncated: 25,000,000 ticks past the epoch give 2.
        ticks = ticks - 621355968000000000L;
        ticks = ticks / 10000000L;
        return ticks;
    }

	#endregion China
	//--------------------------------------------------------------------------------------------------------------------

	class Result {
		/// <summary>
		/// Field names must match the JSON keys of the addpurchase reply, because JsonFx maps
		/// members by name.
		/// </summary>
		public bool result;					
		public int coin;	
		public string transId;
		public string msg;
	}
	
	class Result_china {
		/// <summary>
		/// Reply shape for addpurchase_china; it has no transId, so this path makes no
		/// FinishTransaction call.
		/// </summary>
		public bool result;
		public int coin;	
	}
	
	
	
	//--------------------------------------------------------------------------------------------------------------------

	class Result_payment_naver {
		/// <summary>
		/// These nested types mirror JSON payloads by field name, so renaming a field changes which
		/// key it reads.
		/// </summary>
		public receipt_naver receipt;
		public string nonce;
	}

	class receipt_naver {
		public string environment;
		public string paymentSeq;
		public long paymentTime;
		public string productCode;
		public string extra;
	}

	class receipt_extra_naver {
		public string signature;
	}
	
    //--------------------------------------------------------------------------------------------------------------------

	class Result_pinfo_naver {
		public pinfo_valid_naver[] valid;
		public pinfo_invalid_naver[] invalid;
	}

	class pinfo_valid_naver {
		public string productCode;
		public string productName;
		public int productPrice;
		public int sellPrice;
		public string productType;
		public string productStatus;
		public string offerCancelable;
		public pinfo_advantage advantage;
		public pinfo_discount discount;
	}
	
	class pinfo_advantage {
		public int mileage;
	}

	class pinfo_discount {
		public int price;
	}
	
	class pinfo_invalid_naver {
		public string productCode;
		public int errorCode;
		public string errorMessage;
	}
	
	class error_naver {
		public string code;
		public string message;
	}
	
	
	//--------------------------------------------------------------------------------------------------------------------

	class Result_license_naver {
		public long nonce;
		public license_naver[] licenses;
	}

	class license_naver {
		public string environment;
		public long licenseNumber;
		public string paymentSeq;
		public long registerTime;
		public long startTime;
		public long endTime;
		public string appCode;
		public string productCode;
		public string licenseStatusType;
		public string licenseType;
	}
}
