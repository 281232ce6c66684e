// Stand-in for the engine's bridge to Android's Java classes. It answers only the calls that the
// game's scripts make: the current activity, its window and decor view (plain objects here),
// running a Runnable on the UI thread (at once), setting the system UI flags (recorded), and the
// activity's storage folders, which are all the data folder here.
using System;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        // The activity's calls that give a storage folder (a java.io.File).
        static readonly string[] folderGetters =
        {
            ResourceLoader.GetCachedString(16539), "getObbDir", ResourceLoader.GetCachedString(18290), ResourceLoader.GetCachedString(18246)
        };

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public string className { get; private set; }
        public int systemUiVisibility { get; private set; }

        public void Call(string methodName, params object[] args)
        {
            if (methodName == "runOnUiThread")
                ((AndroidJavaRunnable)args[0])();
            else if (methodName == "setSystemUiVisibility")
                systemUiVisibility = (int)args[0];
            else
                throw new NotSupportedException("no Java method " + className + "." + methodName + " in this stand-in");
        }

        public T Call<T>(string methodName, params object[] args)
        {
            if (methodName == "getWindow" || methodName == "getDecorView")
                return (T)(object)new AndroidJavaObject(methodName.Substring(3));
            if (className == "Activity" && Array.IndexOf(folderGetters, methodName) >= 0)
                return (T)(object)new AndroidJavaObject("File");
            if (className == "File" && methodName == "getAbsolutePath")
                return (T)(object)Application.persistentDataPath;
            throw new NotSupportedException("no Java method " + className + "." + methodName + " in this stand-in");
        }

        public T GetStatic<T>(string fieldName)
        {
            if (fieldName == "currentActivity")
                return (T)(object)new AndroidJavaObject("Activity");
            throw new NotSupportedException("no Java field " + className + "." + fieldName + " in this stand-in");
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
