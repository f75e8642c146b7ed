// Stand-in for Facebook.Unity.FB (Facebook SDK for Unity): Init succeeds, login signs in a local user whose id is the device id, shares succeed, and the Graph picture is a blank texture. Init and login are written to the console.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            Console.WriteLine("[Facebook] FB.Init");
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            AccessToken.CurrentAccessToken = new AccessToken(SystemInfo.deviceUniqueIdentifier);
            Console.WriteLine("[Facebook] logged in as " + AccessToken.CurrentAccessToken.UserId);
            callback?.Invoke(new Result());
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; }

        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
        {
            callback?.Invoke(new Result());
        }

        public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
        {
            callback?.Invoke(new Result());
        }

        // One overload only: the game passes a literal null as formData.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            callback?.Invoke(new Result { Texture = query == "/me/picture" ? new Texture2D(50, 50) : null });
        }
    }
}
