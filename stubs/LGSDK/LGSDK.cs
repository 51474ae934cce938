// Stand-in for the mobile ad, real-name and analytics SDK (ByteDance.Union). Ads and sign-in services
// are not rebuilt: an ad "plays" by reporting its callbacks, in order, each at least one frame after the
// call that causes it (delivered from the engine's frame loop); analytics events are printed; the
// real-name callbacks are only held.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ByteDance.Union
{
    public class LGInitSuccessInfo { }

    public static class LGSDKCore
    {
        static readonly List<(int frame, Action call)> queue = new List<(int, Action)>();

        static LGSDKCore()
        {
            Engine.Updating += Deliver;
            Engine.Resetting += queue.Clear;
        }

        internal static void Later(Action call) => queue.Add((Time.frameCount, call));

        static void Deliver()
        {
            var due = queue.FindAll(q => q.frame < Time.frameCount);
            queue.RemoveAll(q => q.frame < Time.frameCount);
            foreach (var q in due) Engine.Guard(q.call);
        }

        /// <summary>
        /// The fail callback is never called here: initialisation always succeeds, a frame later,
        /// whereas the SDK reports a failed initialisation through fail.
        /// </summary>
        public static void Init(Action<LGInitSuccessInfo> success, Action<int, string> fail) =>
            Later(() => success(new LGInitSuccessInfo()));

        public static class AppLogService
        {
            public static void OnEventV3(string name, string json) => Console.WriteLine("[event] " + name + " " + json);
        }
    }

    public static class LGSDKAd
    {
        public static class MediationAdService
        {
            public static LGAbsRewardVideoAd CreateRewardVideoAd() => new LGAbsRewardVideoAd();
            public static LGAbsFullScreenVideoAd CreateFullScreenVideoAd() => new LGAbsFullScreenVideoAd();
            public static LGAbsSplashAd CreateSplashAd() => new LGAbsSplashAd();
        }
    }

    public class LGBaseAdRequestParams
    {
        public enum VideoPlayOrientation { Portrait, Landscape }

        public class ExpectedImageSize
        {
            public ExpectedImageSize(int width, int height) { }
        }

        public string android_AdId, ios_AdId;
        public VideoPlayOrientation videoPlayOrientation;
        public bool isExpressAd;
    }

    public class LGRewardVideoAdRequestParams : LGBaseAdRequestParams
    {
        public string userID, rewardName, mediaExtra;
        public int rewardAmount;
    }

    public class LGFullScreenVideoAdRequestParams : LGBaseAdRequestParams { }

    public class LGSplashAdRequestParams : LGBaseAdRequestParams
    {
        public ExpectedImageSize expectedImageSize;
        public int timeOut;
    }

    public abstract class LGAbsAd
    {
        public Action<int, string> OnLoadError;
        bool disposed;

        public void Dispose() => disposed = true;

        protected void Report(params Action[] calls)
        {
            foreach (Action call in calls) LGSDKCore.Later(() => { if (!disposed) call(); });
        }
    }

    public class LGAbsRewardVideoAd : LGAbsAd
    {
        public Action OnRewardAdLoaded, OnRewardAdCached, OnAdShow_Interaction, OnAdClose_Interaction, OnVideoError_Interaction,
            OnAdClick_Interaction, Android_OnSkippedVideo_Interaction, Android_OnVideoComplete_Interaction;
        public Action<bool, float, string> OnRewardAdVerify_Interaction;
        LGRewardVideoAdRequestParams request;

        public void LoadRewardAd(LGRewardVideoAdRequestParams request)
        {
            this.request = request;
            Report(() => OnRewardAdLoaded?.Invoke(), () => OnRewardAdCached?.Invoke());
        }

        /// <summary>
        /// Here the reward is always verified as granted, with the amount and name of the last load
        /// request, and OnLoadError is never raised, whereas the SDK reports the verification
        /// result and load errors it gets from the ad network.
        /// </summary>
        public void ShowRewardAd() => Report(() => OnAdShow_Interaction?.Invoke(),
            () => OnRewardAdVerify_Interaction?.Invoke(true, request.rewardAmount, request.rewardName),
            () => Android_OnVideoComplete_Interaction?.Invoke(), () => OnAdClose_Interaction?.Invoke());
    }

    public class LGAbsFullScreenVideoAd : LGAbsAd
    {
        public Action OnFullScreenVideoAdLoaded, OnFullScreenVideoAdCached, OnAdShow_Interaction, OnVideoAdClick_Interaction,
            OnAdClose_Interaction, OnVideoError_Interaction, OnSkippedVideo_Interaction, OnVideoComplete_Interaction;

        public void LoadFullScreenAd(LGFullScreenVideoAdRequestParams request) =>
            Report(() => OnFullScreenVideoAdLoaded?.Invoke(), () => OnFullScreenVideoAdCached?.Invoke());

        public void ShowFullScreenAd() => Report(() => OnAdShow_Interaction?.Invoke(),
            () => OnVideoComplete_Interaction?.Invoke(), () => OnAdClose_Interaction?.Invoke());
    }

    public class LGAbsSplashAd : LGAbsAd
    {
        public Action AndroidOnTimeout, OnSplashAdLoaded, OnWillVisible_Interaction, OnDidClick_Interaction, OnDidClose_Interaction,
            Android_OnSkipClick_Interaction;

        public void LoadSplashAd(LGSplashAdRequestParams request) => Report(() => OnSplashAdLoaded?.Invoke());

        public void ShowSplashAd() => Report(() => OnWillVisible_Interaction?.Invoke(), () => OnDidClose_Interaction?.Invoke());
    }

    public class LGAntiAddictionResult
    {
        public int CanPlayTime;
    }

    public static class LGAbsRealName
    {
        public static Action<int, string> GlobalRealNameFailCallback;
        public static Action<bool> GlobalRealNameSuccessCallback;
        public static Action<LGAntiAddictionResult> GlobalAntiAddictionCallback;

        static LGAbsRealName() => Engine.Resetting += () =>
        {
            GlobalRealNameFailCallback = null;
            GlobalRealNameSuccessCallback = null;
            GlobalAntiAddictionCallback = null;
        };
    }
}
