/*
 * Sets Android system UI visibility on the activity's decor view, choosing flags by OS API level
 * and by a show or hide switch. Initialize works out the API level and stores the switch. On
 * Android it also gets the activity, window and decor view and posts ApplyDecorFlags to the UI
 * thread. ApplyDecorFlags does nothing until Initialize has found a decor view.
 */
using UnityEngine;

public class AndroidUiFlags
{
  private static int apiLevel = 0;
  private static string operatingSystem = null;
  private static int sdkIndex = 0;
  private static bool showHide = false;
  private static AndroidJavaObject activity = null;
  private static AndroidJavaObject window = null;
  private static AndroidJavaObject decorView = null;

  public delegate void ApplyUiFlagsHandler();

  /// <summary>
  /// API 19 and up use one pair of values and older levels the other; showHide picks which value of
  /// the pair.
  /// </summary>
  public static void ApplyDecorFlags()
  {
    if (AndroidUiFlags.decorView == null)
      return;
    if (AndroidUiFlags.apiLevel >= 19)
    {
      if (AndroidUiFlags.showHide)
        AndroidUiFlags.decorView.Call("setSystemUiVisibility", 256);
      else
        AndroidUiFlags.decorView.Call("setSystemUiVisibility", 5894);
    }
    else if (AndroidUiFlags.showHide)
      AndroidUiFlags.decorView.Call("setSystemUiVisibility", 0);
    else
      AndroidUiFlags.decorView.Call("setSystemUiVisibility", 8);
  }

  public static void Initialize(bool show_hide)
  {
    // Reset so a string without "SDK " ends up with level 0 and takes the older-level branch.
    AndroidUiFlags.apiLevel = 0;
    AndroidUiFlags.operatingSystem = SystemInfo.operatingSystem;
    AndroidUiFlags.sdkIndex = AndroidUiFlags.operatingSystem.IndexOf("SDK ");
    if (AndroidUiFlags.sdkIndex >= 0)
      AndroidUiFlags.apiLevel = int.Parse(AndroidUiFlags.operatingSystem.Substring(AndroidUiFlags.sdkIndex + 4, 2));
    AndroidUiFlags.showHide = show_hide;
    if (Application.platform != RuntimePlatform.Android)
      return;
    using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
    {
      AndroidUiFlags.activity = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
      AndroidUiFlags.window = AndroidUiFlags.activity.Call<AndroidJavaObject>("getWindow", new object[0]);
      AndroidUiFlags.decorView = AndroidUiFlags.window.Call<AndroidJavaObject>("getDecorView", new object[0]);
      AndroidJavaRunnable runnable = new AndroidJavaRunnable(AndroidUiFlags.ApplyDecorFlags);
      // Android only allows view changes on its UI thread, so the flags are posted there instead
      // of applied from Unity's thread.
      AndroidUiFlags.activity.Call("runOnUiThread", runnable);
    }
  }
}
