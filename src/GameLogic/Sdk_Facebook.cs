/*
 * Connects the game's SDK controller system to the Facebook Unity SDK. Startup either initialises
 * the SDK or, if it is already initialised, just logs an app activation. SendMessage routes string
 * keys to login or to fetching the profile picture, casting args[0] to the callback type that each
 * key expects. Login reports its result through a bool/string callback. The profile picture is
 * cached in m_profilePhotoTexture after the first successful Graph request, so later requests are
 * answered without another call. While the SDK hides the game, OnHideUnity freezes game time.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameLogic
{
    /// <summary>
    /// FB控制器
    /// </summary>
    public class Sdk_Facebook : SdkController
    {
        public override void OnRegister()
        {
        }

        public override void OnUnregister()
        {
        }

        public override void Startup()
        {
            // FB.Init runs only on the first Startup. On later calls the SDK is already
            // initialised, so only the activation event is sent.
            if (!FB.IsInitialized)
            {
                // Initialize the Facebook SDK
                FB.Init(InitCallback, OnHideUnity);
            }
            else
            {
                FB.ActivateApp();
            }
        }

        public override void SendMessage(string msgKey, params object[] args)
        {
            switch (msgKey)
            {
                case "SDK_Login":
                    // args[0] must be an Action<bool, string>, or the cast throws
                    // InvalidCastException. Unknown keys are silently ignored.
                    Login((Action<bool, string>)args[0]);
                    break;
                case "Get_FB_Head":
                    GetHead((Action<Texture2D>)args[0]);
                    break;
            }
        }

        void InitCallback()
        {
            // Init can finish without the SDK being initialised, so activation is only logged on
            // success.
            if (FB.IsInitialized)
            {
                // Signal an app activation App Event
                FB.ActivateApp();
            }
        }

        private void OnHideUnity(bool isGameShown)
        {
            // A timeScale of 0 stops time-scaled updates while the SDK UI covers the game.
            // Resuming always sets 1, so any other scale in use before the pause is not restored.
            if (!isGameShown)
            {
                // Pause the game - we will need to hide
                Time.timeScale = 0;
            }
            else
            {
                // Resume the game - we're getting focus again
                Time.timeScale = 1;
            }
        }

        public void Login(Action<bool, string> callback)
        {
            List<string> permissions = new List<string>();
            permissions.Add("public_profile");
            permissions.Add("email");
            FB.LogInWithReadPermissions(permissions, result =>
             {
                 // Success is judged by FB.IsLoggedIn, not by the result object. On failure the
                 // caller receives whatever result.Error holds.
                 if (FB.IsLoggedIn)
                 {
                     AccessToken aToken = Facebook.Unity.AccessToken.CurrentAccessToken;

                     // The caller receives the string form of the AccessToken object itself, not
                     // its TokenString property.
                     callback(true, aToken.ToString());
                 }
                 else
                 {
                     callback(false, result.Error);
                 }
             });


        }

        void AuthCallback(ILoginResult result)
        {
        }

        public void Logout()
        {
            // Calling this while logged out does nothing.
            if (!FB.IsLoggedIn)
                return;
            FB.LogOut();
        }

        /// <summary>
        /// 分享链接
        /// </summary>
        public void ShareLink(System.Uri contentURL = null, string contentTitle = "", string contentDescription = "", System.Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            // The default callback, ShareCallback, ignores the result.
            if (callback == null)
                callback = ShareCallback;
            FB.ShareLink(contentURL, contentTitle, contentDescription, photoURL, callback);
        }

        /// <summary>
        /// 直接分享
        /// </summary>
        public void FeedShare(string toId = "", System.Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", System.Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            FB.FeedShare(toId, link, linkName, linkCaption, linkDescription, picture, mediaSource, callback);
        }

        void ShareCallback(IShareResult result)
        {
        }

        public void FllowEvent()
        {
            Application.OpenURL("https://www.facebook.com");
        }

        public void ReportedEvent()
        {
        }


        Texture2D m_profilePhotoTexture = null;

        void GetHead(Action<Texture2D> action)
        {
            if (!FB.IsLoggedIn)
            {
                action.Invoke(null);
                return;
            }
            // The cache is checked only after the login check, so a logged-out user gets null even
            // when a texture is cached.
            if(m_profilePhotoTexture!=null)
            { 
                action.Invoke(m_profilePhotoTexture);
                return;
            }
            FB.API("/me/picture", HttpMethod.GET, delegate (IGraphResult result)
            {
                if (string.IsNullOrEmpty(result.Error))
                {
                    if (result.Texture != null)
                    {
                        m_profilePhotoTexture = result.Texture;
                    }
                }
                // The callback fires on error as well, receiving the previously cached texture
                // (null on the first attempt).
                action.Invoke(m_profilePhotoTexture);
            }, null);      
        }
    }
}
