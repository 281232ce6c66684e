// Stand-in for the Facebook SDK: it initialises at once; a login logs in the user of the FB_USER
// setting ("id:name"), and is cancelled when it is not set; the graph call for "/me" answers the
// asked fields of that user (id, first_name, and friends from the FB_FRIENDS setting,
// "id:name,…"). Callbacks arrive in a later frame, as the SDK's do.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    public class AccessToken
    {
        public string UserId { get; internal set; }
    }

    class Result : ILoginResult, IGraphResult, IAppRequestResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public AccessToken AccessToken { get; set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            Engine.Later(0f, () =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            string[] user = Setting("FB_USER").FirstOrDefault();
            Engine.Later(0f, () =>
            {
                IsLoggedIn = user != null;
                callback(new Result { AccessToken = user == null ? null : new AccessToken { UserId = user[0] } });
            });
        }

        public static void LogOut()
        {
            IsLoggedIn = false;
        }

        // The graph call "/me?fields=…": the logged-in user's asked fields.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            string[] user = Setting("FB_USER").FirstOrDefault();
            string[] fields = query.Contains("fields=") ? query.Substring(query.IndexOf("fields=", StringComparison.Ordinal) + 7).Split(',') : new string[0];
            Result result = new Result();
            if (!IsLoggedIn || user == null || !query.StartsWith("/me", StringComparison.Ordinal))
            {
                result.Error = "not logged in";
            }
            else
            {
                Dictionary<string, object> me = new Dictionary<string, object>();
                if (fields.Contains("id"))
                    me["id"] = user[0];
                if (fields.Contains("first_name"))
                    me["first_name"] = user[1];
                if (fields.Contains("friends"))
                    me["friends"] = new Dictionary<string, object>
                    {
                        { "data", Setting("FB_FRIENDS").Select(f => (object)new Dictionary<string, object> { { "id", f[0] }, { "first_name", f[1] } }).ToList() }
                    };
                result.ResultDictionary = me;
            }
            Engine.Later(0f, () => callback(result));
        }

        // An invitation to friends: sent, and called back in a later frame.
        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
            int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            Result result = new Result { Error = IsLoggedIn ? null : "not logged in" };
            Engine.Later(0f, () => callback(result));
        }

        // "id:name,…" of a setting, as pairs.
        static IEnumerable<string[]> Setting(string name)
        {
            string value = Environment.GetEnvironmentVariable(name) ?? string.Empty;
            return value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(new[] { ':' }, 2)).Where(p => p.Length == 2);
        }
    }
}
