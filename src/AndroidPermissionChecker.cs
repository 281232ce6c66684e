/*
 * Asks the current Android activity, through JNI, for an object and then for a boolean from it,
 * passing one string argument. Off Android, or when any Java call throws, the answer is false. The
 * Java references from the last call stay in static fields.
 */
using UnityEngine;

public class AndroidPermissionChecker
{
  private static AndroidJavaObject activity = null;
  private static AndroidJavaObject target = null;

  public static bool IsPermissionGranted()
  {
    if (Application.platform != RuntimePlatform.Android)
      return false;
    try
    {
      using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
      {
        // The activity is looked up again on each call rather than reused from the static field.
        AndroidPermissionChecker.activity = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidPermissionChecker.target = AndroidPermissionChecker.activity.Call<AndroidJavaObject>(ResourceLoader.GetCachedString(18218), new object[0]);
        return AndroidPermissionChecker.target.Call<bool>(ResourceLoader.GetCachedString(18236), new object[1]
        {
          ResourceLoader.GetCachedString(18191)
        });
      }
    }
    catch (System.Exception)
    {
      return false;
    }
  }
}
