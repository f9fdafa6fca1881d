/*
 * Static purchase facade: StartIap always returns -1, and the payment, product and advertising
 * methods are empty. Only the bundle id, device id and URL opening do any work, by forwarding to
 * IapDroid.
 */
using UnityEngine;
using JsonFx.Json;

public class Iap {
	
    public static int StartIap()
    {
       
		return -1;
    }

    public static void RequestProductData(string[] ids, int cnt)
    {
    }

    public static string GetBundleId()
    {
        return IapDroid.GetBundleId();
    }

    public static string GetUdid()
    {
        return IapDroid.GetUdid();
    }

    public static void OpenURL(string urlString)
    {
		IapDroid.OpenURL(urlString);
    }
	
	public static void AddPayment(string prodId, int quantity, int coin)
    {
    }

    public static void FinishTransaction(string transId)
    {
    }
	
	public static void ResumeAdvertisement()
	{
	}
	
	public static void PauseAdvertisement()
	{
	}
}
