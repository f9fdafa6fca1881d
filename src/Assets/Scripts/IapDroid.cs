using UnityEngine;
using JsonFx.Json;

public class IapDroid {
    public static T JavaCall<T>(string methodName, params object[] args)
    {
#if UNITY_ANDROID
        if(Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jclass.GetStatic<AndroidJavaObject>("currentActivity");
        
            return jo.Call<T>(methodName, args);
        }
#endif
        return default(T);
    }
    public static void JavaCall(string methodName, params object[] args)
    {
#if UNITY_ANDROID
        if(Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jclass.GetStatic<AndroidJavaObject>("currentActivity");
        
            jo.Call(methodName, args);
        }
#endif
    }

    public static string GetBundleId()
	{
#if UNITY_ANDROID
        if(Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jclass.GetStatic<AndroidJavaObject>("currentActivity");
        
            return jo.Call<string>("getPackageName");
        }
        #endif

        return "com.nordenia.RTapEnp";
	}
	
	public static string GetUdid()
	{
#if UNITY_ANDROID
        if(Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jclass.GetStatic<AndroidJavaObject>("currentActivity");
        
            return jo.Call<string>("getDeviceId");
        }
		#endif
        return "7cb15a9f6c365a26467d4cad85dd3f4de281f3e7";
	}

    public static void OpenURL(string urlString)
	{
#if UNITY_ANDROID
        if(Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jclass.GetStatic<AndroidJavaObject>("currentActivity");
        
            jo.Call("openURL", urlString);
        }
		#endif
    }

    public static void AddPayment(int price)
    {
#if UNITY_ANDROID
        if(Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jclass.GetStatic<AndroidJavaObject>("currentActivity");

            string str = string.Format("본 아이템은 {0}원의 정보이용료(데이터 통화료 별도)가 부과 됩니다.\n구매 하시겠습니까?", price);
            jo.Call("openDialog", "부분 유료 아이템 구매 안내", str, "구매", "취소");
        }
        #endif
    }

    public static void AddPayment2(int price)
    {
#if UNITY_ANDROID
        if(Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jclass.GetStatic<AndroidJavaObject>("currentActivity");

            string str = string.Format("실제 현금 {0}원의 추가 정보이용료(통화료 별도)가 부과 됩니다.\n\n사용자의 단순변심 또는 부주의(아이들 또는 타인)에 의해 상품이 구매 된 경우에 환불이 불가능 하오니 주의해 주시기 바랍니다.\n\n구매하시겠습니까?\n(‘구매’ 선택 시 실제 현금으로 결제 완료 됩니다. 결제하신 금액은 익월 요금 고지서에 합산 청구 됩니다.)", price);
            jo.Call("openDialog", "최종 구매 안내", str, "구매", "취소");
        }
        #endif
    }

    public static string GetMdn()
	{
        string mdn = string.Empty;
#if UNITY_ANDROID
        if(Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jclass.GetStatic<AndroidJavaObject>("currentActivity");
            
            mdn = jo.Call<string>("getMdn");
        }
		#endif
        return mdn;
	}

    public static void OpenToast(string msg)
    {
#if UNITY_ANDROID
        if(Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jclass.GetStatic<AndroidJavaObject>("currentActivity");

            jo.Call("openToast", msg);
        }
#endif
    }

    //-----------------------
    // t store dev
    public static void TstoreQuery(string prodId)
    {
    }

    //-----------------------
    // google
    public static string GoogleGetAppID()
    {
        return "YOUR_GOOGLE_PLAY_LICENSE_KEY";
    }

    public static string GoogleGetProductID(int coin)
    {
        string id = null;
        switch(coin)
        {
        case 1000: id = "beat1"; break;
        case 1010: id = "beat3"; break;
        case 3000: id = "beat2"; break;
        }
        return id;
    }
	
	public static void GooglePurchaseInit()
    {
#if UNITY_ANDROID
        if(Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jclass.GetStatic<AndroidJavaObject>("currentActivity");

            jo.Call("init");
        }
	#endif
    }
	
	public static void GooglePurchaseItem(string prodId)
	{
#if UNITY_ANDROID
        if(Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jclass.GetStatic<AndroidJavaObject>("currentActivity");

            jo.Call("playPurchaseItem", prodId);
        }
		#endif
	}
	
	public static void GooglePurchasedItemCheck()
	{
#if UNITY_ANDROID
        if(Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jclass.GetStatic<AndroidJavaObject>("currentActivity");

            jo.Call("playPurchasedItemCheck");
        }
		#endif
	}

    //-----------------------
    // skt
    public static string SktGetAppID()
    {
        return "YOUR_SKT_APP_ID";
    }

    public static string SktGetProductID(int coin)
    {
        string id = null;
        switch(coin)
        {
        case 1000: id = "0910017922"; break;
        case 1010: id = "0910018714"; break;
        case 3000: id = "0910017923"; break;
        }
        return id;
    }

    public static void SktPurchaseInit(string AppId, bool isRelease)
    {
#if UNITY_ANDROID
        if(Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jclass.GetStatic<AndroidJavaObject>("currentActivity");
        
            jo.Call("SktPurchaseInit", AppId, isRelease);
        }
#endif
    }

    public static void SktPurchaseItem(string prodId)
    {
#if UNITY_ANDROID
        if(Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jclass.GetStatic<AndroidJavaObject>("currentActivity");
        
            jo.Call("SktPurchaseItem", prodId);
        }
#endif
    }

    public static void SktPurchaseItemCheck()
    {
#if UNITY_ANDROID
        if(Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jclass.GetStatic<AndroidJavaObject>("currentActivity");
        
            jo.Call("sktPurchasedItemCheck");
        }
#endif
    }

    //-----------------------
    // lgu
    public static string LguGetAppID()
    {
        return "YOUR_LGU_APP_ID";
    }

    public static string LguGetProductID(int coin)
    {
        string id = null;
        switch(coin)
        {
        case 1000: id = "Q02D11117190"; break;
        case 1010: id = "Q02D11155645"; break;
        case 3000: id = "Q02D11117191"; break;
        }
        return id;
    }

    public static void LguPurchaseItem(string prodId)
    {
#if UNITY_ANDROID
        if(Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jclass.GetStatic<AndroidJavaObject>("currentActivity");
        
            jo.Call("lguPurchaseItem", prodId);
        }
        #endif
    }

    public static void LguPurchasedItemCheck()
    {
#if UNITY_ANDROID
        if(Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jclass.GetStatic<AndroidJavaObject>("currentActivity");

            jo.Call("LguPurchasedItemCheck");
        }
        #endif
    }

    //========================
    // kt
    public static string KtGetAppID()
    {
        return "YOUR_KT_APP_ID";
    }

    public static string KtGetProductID(int coin)
    {
        string id = null;
        switch(coin)
        {
        case 1000: id = "1000"; break;
        case 3000: id = "3000"; break;
        }
        return id;
    }

    public static void KtPurchaseItem(string prodId)
    {
    }

    // china
    public static void ChinaShowStoreDialog()
    {
    }

    public static void ChinaAddPayment(int price)
    {
    }

    public static string ChinaGetAppID()
    {
        return "YOUR_CHINA_APP_ID";
    }

    public static string ChinaGetProductID(int coin)
    {
        string id = null;
#if UNITY_ANDROID
        if(Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jclass.GetStatic<AndroidJavaObject>("currentActivity");
            id = jo.Call<string>("chinaGetProductId", coin);
        }
#endif
        if(id != null)
        {
            return id;
        }
        switch(coin)
        {
        case 1: id = "m00001"; break;
        case 4: id = "m00004"; break;
        }
        return id;
    }

    public static void ChinaPurchaseItem(string prodId)
    {
#if UNITY_ANDROID
        if(Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jclass.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("chinaPurchaseItem", prodId);
        }
        #endif
    }

    public static void exitGame()
    {
#if UNITY_ANDROID
        if(Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jclass.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("exitGame");
        }
        #endif
    }
}
