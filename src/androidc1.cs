/*
 * On Android, compares the hash of the app's first signing certificate with a fixed value and
 * reports whether they match; on other platforms it returns true.
 */
using UnityEngine;


public class androidc1
{
	/// <summary>
	/// Keeps the last hash read; it stays 0 until IsCorrect runs on Android and finds a signature.
	/// </summary>
	internal static int myHash = 0;
	public static bool IsCorrect()
	{
		var correctHash = 1057821568; //correct value;
		if (Application.platform == RuntimePlatform.Android)
		{
			var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            var packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
            var packageName = currentActivity.Call<string>("getPackageName");
            // Passed as the flags argument so that packageInfo includes the signatures array.
            var GET_SIGNATURES = 64;
            Debug.Log("a6");
            var packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, GET_SIGNATURES);
            var signatures = packageInfo.Get<AndroidJavaObject[]>("signatures");
            if (null != signatures && signatures.Length > 0)
			{
				var hash = signatures[0].Call<int>("hashCode");
                myHash = hash;
                return (hash == correctHash);
            }
			// An absent or empty signatures array counts as a mismatch.
			return false;
		}
		return true;
	}
}
