// Stand-in for the Java side of the ad library com.valroro.valrorolib (not its code): C# classes named like the Java ones, reached by AndroidJavaObject; an ad service that grants nothing itself.
using System;
using UnityEngine;

namespace com.valroro.valrorolib
{
    /// <summary>Rewarded video (GDT). Callbacks go to the object named by setUnityObjName, through SendMessage.</summary>
    public class RewardAdActivity
    {
        /// <summary>Set only by tests: the next ShowReward closes the video unwatched (no reward), then it clears.</summary>
        public static bool closeEarly;

        string objName;
        bool loaded;
        bool toast;

        public void applyPermissions() { Console.WriteLine("[ad] applyPermissions: granted"); }

        public bool checkAllPermissionState() { return true; }

        public void setUnityObjName(string name)
        {
            objName = name;
            Console.WriteLine($"[ad] setUnityObjName: {name}");
        }

        public void InitReward(string appId, string posId)
        {
            Console.WriteLine($"[ad] InitReward: {appId} {posId}");
        }

        public void loadReward()
        {
            loaded = true;
            Console.WriteLine("[ad] loadReward: video loaded");
            Send("OnADLoad", "");
            Send("OnVideoCached", "");
        }

        public bool isReady() { return loaded; }

        public void ShowReward()
        {
            if (!loaded)
            {
                Console.WriteLine("[ad] ShowReward: no video loaded");
                Send("OnError", "no video loaded");
                return;
            }
            loaded = false;
            if (closeEarly)
            {
                closeEarly = false;
                Console.WriteLine("[ad] ShowReward: video closed early");
                Send("OnADShow", "");
                Send("OnADClose", "");
                return;
            }
            Console.WriteLine("[ad] ShowReward: video watched");
            Send("OnADShow", "");
            Send("OnReward", "");
            Send("OnVideoComplete", "");
            Send("OnADClose", "");
        }

        public void showOrHideToast(bool show)
        {
            toast = show;
            Console.WriteLine($"[ad] showOrHideToast: {(toast ? "shown" : "hidden")}");
        }

        void Send(string method, string msg)
        {
            if (string.IsNullOrEmpty(objName)) return;
            GameObject go = GameObject.Find(objName);
            if (go == null) return;
            go.SendMessage(method, msg);
        }
    }

    /// <summary>Banner ad: keeps whether one is loaded and shown.</summary>
    public class BannerAdActivity
    {
        bool loaded;
        bool shown;

        public void loadBanner(string appId, string posId)
        {
            loaded = true;
            Console.WriteLine($"[ad] loadBanner: {appId} {posId} loaded");
        }

        public void showBannerAd()
        {
            shown = loaded;
            Console.WriteLine(shown ? "[ad] showBannerAd: banner shown" : "[ad] showBannerAd: no banner loaded");
        }

        public void destoryBannerAd()
        {
            loaded = false;
            shown = false;
            Console.WriteLine("[ad] destoryBannerAd: banner removed");
        }
    }

    /// <summary>Rewarded video (CSJ / Pangle): loading marks a video loaded.</summary>
    public class CSJRewardActivity
    {
        bool loaded;

        public void loadRewardAd(string codeId)
        {
            loaded = true;
            Console.WriteLine($"[ad] loadRewardAd: {codeId} video loaded");
        }
    }
}
