namespace GalbeTo.Unity.AndroidShared {

  using UnityEngine;

  public static class AndroidHelper {

    /// <summary>
    /// Gets the version code of the Android application.
    /// </summary>
    /// <returns>The version code of the Android application.</returns>
    public static int GetVersionCode() {
      // Each call walks from the Unity player class to the current activity over JNI, so it needs
      // an Android player build.
      AndroidJavaClass objUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      AndroidJavaObject objActivity = objUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
      AndroidJavaObject objPackageManager = objActivity.Call<AndroidJavaObject>("getPackageManager");
      string strPackageName = objActivity.Call<string>("getPackageName");
      // Flags of 0 ask for no optional package details; the version fields are filled without
      // them.
      AndroidJavaObject objPackageInfo = objPackageManager.Call<AndroidJavaObject>("getPackageInfo", strPackageName, 0);
      return objPackageInfo.Get<int>("versionCode");
    }

    /// <summary>
    /// Gets the version name of the Android application.
    /// </summary>
    /// <returns>The version name of the Android application.</returns>
    public static string GetVersionName() {
      AndroidJavaClass objUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      AndroidJavaObject objActivity = objUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
      AndroidJavaObject objPackageManager = objActivity.Call<AndroidJavaObject>("getPackageManager");
      string strPackageName = objActivity.Call<string>("getPackageName");
      AndroidJavaObject objPackageInfo = objPackageManager.Call<AndroidJavaObject>("getPackageInfo", strPackageName, 0);
      return objPackageInfo.Get<string>("versionName");
    }

  }

}
