/*
 * Asks the current Android activity, through JNI, for four directory paths and returns the one
 * from the third call. If that path is still empty, for example when a Java call threw and the
 * rest were skipped, it returns Unity's persistentDataPath instead.
 */
using UnityEngine;

public class StoragePathResolver
{
	public static string ResolveStoragePath()
	{
        string persistentDataPath = string.Empty;
        string obbPath = string.Empty;
        string path = string.Empty;
        string extraPath = string.Empty;

        // One try covers all four lookups, so a failure in any of them skips every lookup after
        // it.
        try
		{
			using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					using (AndroidJavaObject filesDir = jo.Call<AndroidJavaObject>(ResourceLoader.GetCachedString(16539), new object[0]))
					{
                        persistentDataPath = filesDir.Call<string>("getAbsolutePath", new object[0]);
                    }
                    using (AndroidJavaObject obbDir = jo.Call<AndroidJavaObject>("getObbDir", new object[0]))
                    {
                        obbPath = obbDir.Call<string>("getAbsolutePath", new object[0]);
                    }
                    using (AndroidJavaObject dataDir = jo.Call<AndroidJavaObject>(ResourceLoader.GetCachedString(18290), null))
                    {
                        path = dataDir.Call<string>("getAbsolutePath", new object[0]);
                    }
                    using (AndroidJavaObject extraDir = jo.Call<AndroidJavaObject>(ResourceLoader.GetCachedString(18246), new object[0]))
                    {
                        extraPath = extraDir.Call<string>("getAbsolutePath", new object[0]);
                    }
                }
			}
		}
		catch (System.Exception ex)
		{
			Debug.LogException(ex);
		}
		// Off Android the JNI calls throw, so this fallback is what callers get there.
		if (path == string.Empty)
            path = Application.persistentDataPath;
		
		return path;
	}
}
