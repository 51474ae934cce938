/*
 * Wraps the ad SDK for a reward video, a full-screen video and a splash ad, and sends analytics
 * events through the SDK's app log service. Awake stores the singleton and starts SDK init and the
 * real-name flow; the init success callback then loads a reward ad and sends an init event. Each
 * ad kind holds one SDK ad object at a time: a load creates it and sets a loading flag, load
 * callbacks clear the flag and attach interaction listeners, a show marks the ad as in progress,
 * and close or error callbacks run the game's delegates, dispose the object and load the next one.
 * Background music is hidden when a show goes ahead and restored on the finish and error paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ByteDance.Union;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TTADManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the static SDK callbacks such as InitSuccess reach the component through it,
    /// so a later Awake on another instance replaces it.
    /// </summary>
    private static TTADManager instance;
    /// <summary>
    /// Reward ad unit id, sent in load requests for both platforms and parsed as an integer for the
    /// rit_id field of the analytics events.
    /// </summary>
    private String codeID = "000000000";
    /// <summary>
    /// Full-screen ad unit id; the analytics methods parse it when called with type 2.
    /// </summary>
    private String fullCodeId = "";
    private String bannerId = "";
    private String splashId = "";

    /// <summary>
    /// True from the reward load request until its error, loaded or cached callback; while set,
    /// both LoadRewardAd and ShowRewardAd return early.
    /// </summary>
    private bool isLoadingAd = false;

    /// <summary>
    /// Same role as isLoadingAd for the full-screen ad, read by LoadFullScreenVideoAd and
    /// ShowFullScreenVideoAd.
    /// </summary>
    private bool isLoadingAdFull = false;

    /// <summary>
    /// Plain delegate fields rather than events, so other code can assign or invoke them directly;
    /// CheckFullEvent and the full-screen finish paths clear them.
    /// </summary>
    public FullShowDe FullShow;
    public FullSkipDe FullSkip;
    public FullErrorDe FullError;

    [HideInInspector]
    public bool couldShow = false;
    [HideInInspector]
    public bool AdComplete = false;
    [HideInInspector]
    public int loadedNumber = 0;
    [HideInInspector]
    public int fullLoadedNumber = 0;
    [HideInInspector]
    public bool couldShowFull = false;

    /// <summary>
    /// True between a reward show call and its close or video error; while true, resuming the app
    /// does not schedule a reward reload.
    /// </summary>
    private bool inAd = false;
    /// <summary>
    /// Full-screen counterpart of inAd, checked on resume before restarting DelayLoadFull.
    /// </summary>
    private bool inFullAd = false;

    public static TTADManager Instance
    {
        get => instance;
    }

    private LGAbsRewardVideoAd _lgAbsRewardVideoAd;

    private LGAbsFullScreenVideoAd _lgAbsFullScreenVideoAd;

    //激励广告事件
    public event RewardFinishDe RewardFinish;
    public event RewardNoFinishDe RewardNoFinish;
    public event CheckButtonDe CheckButton;
    public event RewardErrorDe RewardError;
    public event RewardShowDe RewardShow;

    public delegate void RewardFinishDe();
    public delegate void RewardNoFinishDe();
    public delegate void RewardShowDe();
    public delegate void RewardErrorDe();
    public delegate void CheckButtonDe();

    //全屏广告事件
    public event FullFinishDe FullFinish;

    public delegate void FullFinishDe();
    public delegate void FullShowDe();
    public delegate void FullSkipDe();
    public delegate void FullErrorDe();
    /// <summary>
    /// Maps each scene name to a scene number from 1 to 15.
    /// </summary>
    private static readonly Dictionary<String, int> ritSceneDic = new Dictionary<string, int>
        {{"抽奖",1},{"复活",2},{"多倍奖励",3},{"体力获取",4},{"获得物品",5},{"解锁关卡",6},{"加速",7},
            {"升级物品",8},{"跳过",9},{"保留进度",10},{"每日任务",11},{"分享",12},{"修改昵称",13},{"获取道具",14},{"刷新选择",15}};

    /// <summary>
    /// Instance has to be set before SDK init, because InitSuccess goes through Instance;
    /// TTRealName.Instance is only set by that component's own Awake, so it must have run first.
    /// </summary>
    void Awake()
    {
        instance = this;
        LGSDKCore.Init(InitSuccess, InitFail);
        TTRealName.Instance.RealName();
    }

    void Start()
    {
    }

    /// <summary>
    /// Static SDK callback, so it reaches the manager through Instance. On iPhone the load and init
    /// event run a second time: the second LoadRewardAd returns at once because the first set
    /// isLoadingAd, while InitInfo sends its event again.
    /// </summary>
    private static void InitSuccess(LGInitSuccessInfo lgInitSuccessInfo)
    {
        Debug.Log("initFinish");
        Instance.LoadRewardAd();
        Instance.InitInfo();
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {

            Instance.LoadRewardAd();
            Instance.InitInfo();
            Debug.Log("realnameFinish");
        }
    }

    private static void InitFail(int errCode, string errMessage)
    {
        Debug.Log(String.Format("Init Fail errCode = {0}, errMessage = {1}", errCode, errMessage));
    }
    /// <summary>
    /// On resume (isPause false) restarts the delayed reload coroutines unless an ad of that kind
    /// is showing. Stopping by name first keeps repeated resumes from stacking several pending
    /// reloads.
    /// </summary>
    void OnApplicationPause(bool isPause)
    {
        if (!isPause)
        {
            if (inAd == false)
            {
                StopCoroutine("DelayLoadReward");
                StartCoroutine("DelayLoadReward");
            }

            if (inFullAd == false)
            {
                StopCoroutine("DelayLoadFull");
                StartCoroutine("DelayLoadFull");
            }
        }
    }

    /// <summary>
    /// The realtime wait ignores Time.timeScale; LoadRewardAd then returns at once if a load is
    /// pending or an ad object already exists.
    /// </summary>
    IEnumerator DelayLoadReward()
    {
        yield return new WaitForSecondsRealtime(0.1f);
        LoadRewardAd();
    }

    IEnumerator DelayLoadFull()
    {
        yield return new WaitForSecondsRealtime(0.1f);
    }



    /// <summary>
    /// Drops every subscriber of RewardFinish, RewardNoFinish and CheckButton so fresh handlers can
    /// be added before the next show; RewardError and RewardShow are left as they are.
    /// </summary>
    public void CheckRewardEvent()
    {
        if (RewardFinish != null)
        {
            RewardFinish = null;
        }

        if (RewardNoFinish != null)
        {
            RewardNoFinish = null;
        }

        if (CheckButton != null)
        {
            CheckButton = null;
        }
    }

    /// <summary>
    /// Clears the four full-screen callbacks the same way.
    /// </summary>
    public void CheckFullEvent()
    {
        if (FullFinish != null)
        {
            FullFinish = null;
        }

        if (FullShow != null)
        {
            FullShow = null;
        }

        if (FullSkip != null)
        {
            FullSkip = null;
        }

        if (FullError != null)
        {
            FullError = null;
        }

    }

    /// <summary>
    /// AdComplete is reset after ShowRewardAd returns. If the SDK reported verification
    /// synchronously inside the show call, that result would be cleared. The music is hidden only
    /// when an ad shows, as only a shown ad's close restores it.
    /// </summary>
    public void AutoShowReward()
    {

        ShowRewardAd();
        // inAd is set only when ShowRewardAd reached the SDK show call, so it tells here whether
        // the show went ahead.
        if (inAd)
        {
            AudioManager.Instance.HideBgm();
        }
        AdComplete = false;
    }

    /// <summary>
    /// Hides the music only when ShowFullScreenVideoAd reports that it made the SDK show call.
    /// </summary>
    public void AutoShowFull()
    {
        Debug.Log("showfull");
        if (ShowFullScreenVideoAd())
        {
            AudioManager.Instance.HideBgm();
        }
    }





    /// <summary>
    /// Runs on reward ad close. With AdComplete true it resets the runCount pref and fires
    /// RewardFinish then CheckButton; otherwise it fires RewardNoFinish. Both paths dispose the ad
    /// and start the next load before the delegates are cleared.
    /// </summary>
    public void ExRewardFinish()
    {
        if (AdComplete)
        {
            PlayerPrefs.SetInt("runCount", 0);
            if (RewardFinish != null)
            {
                RewardFinish();
            }
            // Release has to come before LoadRewardAd, which returns early while an ad object
            // exists.
            ReleaseAdObject();
            LoadRewardAd();
            if (CheckButton != null)
            {
                CheckButton();
            }

        }
        else
        {
            if (RewardNoFinish != null)
            {
                RewardNoFinish();

            }
            ReleaseAdObject();
            LoadRewardAd();


        }
        // Subscribers are one-shot: whatever the outcome, these three delegates are cleared, so
        // the next show needs fresh subscriptions.
        RewardFinish = null;
        RewardNoFinish = null;
        CheckButton = null;
        inAd = false;
        AudioManager.Instance.UpdateBgm();
    }
    /// <summary>
    /// Grants the reward without an ad: invokes RewardFinish directly and clears the same state a
    /// finished ad would, leaving the ad object and AdComplete as they are.
    /// </summary>
    public void CheatRewardFinish()
    {
        RewardFinish();
        RewardFinish = null;
        RewardNoFinish = null;
        CheckButton = null;
        inAd = false;
        AudioManager.Instance.UpdateBgm();
    }

    /// <summary>
    /// Full-screen close path: fires FullFinish, disposes the ad, then loads the next. Only
    /// FullFinish is cleared here, so FullShow, FullSkip and FullError keep their subscribers.
    /// </summary>
    public void ExFullFinish()
    {
        if (FullFinish != null)
        {
            FullFinish();
        }
        ReleaseAdObjectFull();
        couldShowFull = false;
        LoadFullScreenVideoAd();
        FullFinish = null;
        inFullAd = false;
        AudioManager.Instance.UpdateBgm();
    }

    /// <summary>
    /// Only notifies FullSkip; it neither releases the ad nor clears the delegate.
    /// </summary>
    public void ExFullSkip()
    {
        if (FullSkip != null)
        {
            FullSkip();
        }
    }

    /// <summary>
    /// Same teardown as ExFullFinish, but fires and clears FullError instead.
    /// </summary>
    public void ExFullError()
    {
        if (FullError != null)
        {
            FullError();
        }
        ReleaseAdObjectFull();
        couldShowFull = false;
        LoadFullScreenVideoAd();
        FullError = null;
        inFullAd = false;
        AudioManager.Instance.UpdateBgm();
    }

    /// <summary>
    /// Fires RewardError once and then clears it; with no subscriber nothing happens.
    /// </summary>
    public void AdShowError()
    {
        if (RewardError != null)
        {
            RewardError();
            RewardError = null;
        }
    }

    /// <summary>
    /// Fires RewardShow once and then clears it.
    /// </summary>
    public void AdShowSuccess()
    {
        if (RewardShow != null)
        {
            RewardShow();
            RewardShow = null;
        }
    }
    /// <summary>
    /// Fires FullShow once and then clears it.
    /// </summary>
    public void FullShowSuccess()
    {
        if (FullShow != null)
        {
            FullShow();
            FullShow = null;
        }
    }




    #region 激励视频

    /// <summary>
    /// Does nothing while a load is pending or no ad object exists. inAd is set only after the SDK
    /// show call, and AutoShowReward reads it to learn whether the show went ahead.
    /// </summary>
    public void ShowRewardAd()
    {
        if (isLoadingAd)
        {
            Debug.Log("广告正在加载中...");
            return;
        }

        if (_lgAbsRewardVideoAd == null)
        {
            Debug.Log("请先加载广告");
            return;
        }
        _lgAbsRewardVideoAd.ShowRewardAd();
        inAd = true;
    }

    /// <summary>
    /// Disposes and nulls the full-screen ad; the nulling is what lets LoadFullScreenVideoAd create
    /// a new one, and a second call does nothing.
    /// </summary>
    public void ReleaseAdObjectFull()
    {
        if (_lgAbsFullScreenVideoAd != null)
        {
            _lgAbsFullScreenVideoAd.Dispose();
            _lgAbsFullScreenVideoAd = null;
        }
    }

    /// <summary>
    /// 加载激励视频
    /// </summary>
    public void LoadRewardAd()
    {
        // Guard pair: one load at a time and at most one ad object; a new object is created only
        // after ReleaseAdObject has nulled the old one.
        if (isLoadingAd)
        {
            return;
        }

        if (_lgAbsRewardVideoAd != null)
        {
            return;
        }

        _lgAbsRewardVideoAd = LGSDKAd.MediationAdService.CreateRewardVideoAd();

        // The object is released before retrying, since the retry would otherwise return on the
        // existing object. Each failure is also reported through AdSend type 1 with the error
        // code.
        _lgAbsRewardVideoAd.OnLoadError = (int code, string message) =>
        {
            isLoadingAd = false;
            var msg = $"OnRewardVideoAdError-- code : {code}--message : {message}";
            ReleaseAdObject();
            Debug.Log(msg);
            instance.couldShow = false;

            if (instance.loadedNumber < 3)
            {
                instance.LoadRewardAd();
                instance.loadedNumber++;
            }
            else
            {
                instance.loadedNumber = 0;
            }

            instance.AdSend(1, code.ToString());
        };

        // Listeners are attached only once the ad has loaded; the load result is then reported
        // through AdSend with code "2000".
        _lgAbsRewardVideoAd.OnRewardAdLoaded = () =>
        {
            isLoadingAd = false;
            RegisterRewardVideoAdInteractionListener();
            Debug.Log("OnRewardVideoAdLoad");
            instance.couldShow = true;
            instance.loadedNumber = 0;
            instance.AdSend(1, "2000");
        };


        // Cached only clears the loading flag; listener registration and couldShow depend on the
        // loaded callback.
        _lgAbsRewardVideoAd.OnRewardAdCached = () =>
        {
            isLoadingAd = false;

        };

        // Landscape, express-format request for the same unit id on Android and iOS, with reward
        // name and amount passed to the SDK.
        LGRewardVideoAdRequestParams rewardVideoParams = new LGRewardVideoAdRequestParams();

        rewardVideoParams.android_AdId = codeID;
        rewardVideoParams.ios_AdId = codeID;
        rewardVideoParams.videoPlayOrientation = LGBaseAdRequestParams.VideoPlayOrientation.Landscape;
        rewardVideoParams.isExpressAd = true;
        rewardVideoParams.userID = "user123";
        rewardVideoParams.rewardName = "金币";
        rewardVideoParams.rewardAmount = 5;
        rewardVideoParams.mediaExtra = "media_extra";
        _lgAbsRewardVideoAd.LoadRewardAd(rewardVideoParams);

        // The flag is set after LoadRewardAd returns, so an error or loaded callback fired inside
        // that call would have its cleared flag set back to true.
        isLoadingAd = true;
    }

    /// <summary>
    /// 激励视频广告相关回调监听
    /// </summary>
    void RegisterRewardVideoAdInteractionListener()
    {
        if (_lgAbsRewardVideoAd == null)
        {
            return;
        }
        // Routes the SDK interaction callbacks to this component's handlers; registered from the
        // loaded callback, so they belong to the ad object that just loaded.
        _lgAbsRewardVideoAd.OnAdShow_Interaction = OnRewardedAdShow;
        _lgAbsRewardVideoAd.OnAdClose_Interaction = OnRewardedAdClosed;
        _lgAbsRewardVideoAd.OnVideoError_Interaction = OnVideoError;
        _lgAbsRewardVideoAd.OnRewardAdVerify_Interaction = OnRewardVerify;
        _lgAbsRewardVideoAd.OnAdClick_Interaction = OnRewardClick;
        _lgAbsRewardVideoAd.Android_OnSkippedVideo_Interaction = Android_OnSkippedVideo;
        _lgAbsRewardVideoAd.Android_OnVideoComplete_Interaction = Android_OnVideoComplete;
    }

    /// <summary>
    /// Fires RewardShow without clearing it; AdShowSuccess is the variant that clears.
    /// </summary>
    void OnRewardedAdShow()
    {
        Debug.Log("onRewardedAdShow");
        if (RewardShow != null)
        {
            RewardShow();
        }
    }

    void OnRewardClick()
    {
        Debug.Log("onRewardedAdClick");
    }

    /// <summary>
    /// Close hands off to ExRewardFinish, which reads AdComplete to pick the outcome.
    /// </summary>
    void OnRewardedAdClosed()
    {
        Debug.Log("onRewardedAdClosed");
        ExRewardFinish();
    }

    /// <summary>
    /// The ad object is disposed here; the ad is over, so the music comes back and the next one
    /// loads.
    /// </summary>
    void OnVideoError()
    {
        Debug.Log("onRewardedAdError");
        ReleaseAdObject();
        AdShowError();
        inAd = false;
        LoadRewardAd();
        AudioManager.Instance.UpdateBgm();
    }

    /// <summary>
    /// AdComplete becomes true on this callback whatever rewardVerify holds; amount and name are
    /// only logged.
    /// </summary>
    void OnRewardVerify(bool rewardVerify, float rewardAmount, string rewardName)
    {
        Debug.Log($"OnRewardVerify : rewardVerify = {rewardVerify.ToString()}--rewardAmount = {rewardAmount}--rewardName = {rewardName}");
        AdComplete = true;
    }

    /// <summary>
    /// On Android a completed video also counts as earned.
    /// </summary>
    void Android_OnVideoComplete()
    {
        AdComplete = true;
    }

    /// <summary>
    /// Disposes the ad on skip; AdComplete stays as it was, and inAd and the next load are left to
    /// the close or error path.
    /// </summary>
    void Android_OnSkippedVideo()
    {
        ReleaseAdObject();
    }

    /// <summary>
    /// 释放激励广告资源
    /// </summary>
    public void ReleaseAdObject()
    {
        // The null check makes a repeated release harmless; nulling lets LoadRewardAd create a new
        // object.
        if (_lgAbsRewardVideoAd != null)
        {
            _lgAbsRewardVideoAd.Dispose();
            _lgAbsRewardVideoAd = null;
        }
    }
    #endregion

    /// <summary>
    /// Sends gt_init_info with fixed level and play values, building the JSON by string
    /// concatenation.
    /// </summary>
    public void InitInfo()
    {
        int lev = -1;
        int maxLev = -1;
        int playId = 1;
        int maxPlayId = 1;
        int playLev = -1;
        int maxPlayLev = 1;
        LGSDKCore.AppLogService.OnEventV3("gt_init_info", "{\"lev\":" + lev + " ,\"max_lev\": " + maxLev + ",\"play_id\": " + playId + ",\"play_lev\": " + playLev + ",\"max_play_id\": " + maxPlayId + ",\"max_play_lev\": " + maxPlayLev + "}");
    }

    /// <summary>
    /// type 1 selects the reward unit, type 2 the full-screen unit; any other value keeps the
    /// reward defaults set before the branch. For type 2 the payload carries the second branch's
    /// ad_type and rit_id parsed from fullCodeId. The gt_ad_* methods below repeat this pattern.
    /// </summary>
    public void AdRequest(int type)
    {
        int lev = -1;
        int maxLev = -1;
        int playId = 1;
        int maxPlayId = 1;
        int playLev = -1;
        int maxPlayLev = 1;
        string adType = "激励视频";
        int ritID = int.Parse(codeID);
        if (type == 1)
        {
            adType = "激励视频";
            ritID = int.Parse(codeID);
        }
        else if (type == 2)
        {
            adType = "插屏";
            ritID = int.Parse(fullCodeId);
        }
        LGSDKCore.AppLogService.OnEventV3("gt_ad_request", "{\"lev\": " + lev + ",\"max_lev\": " + maxLev + ",\"play_id\": " + playId + ",\"play_lev\": " + playLev + ",\"max_play_id\": " + maxPlayId + ",\"max_play_lev\": " + maxPlayLev + ",\"ad_type\": \"" + adType + "\",\"rit_id\": " + ritID + "}");
    }

    /// <summary>
    /// Adds the SDK load result code as a quoted ad_code string; both load callbacks call it with
    /// the numeric code turned into text.
    /// </summary>
    public void AdSend(int type, string code)
    {
        int lev = -1;
        int maxLev = -1;
        int playId = 1;
        int maxPlayId = 1;
        int playLev = -1;
        int maxPlayLev = 1;
        string adType = "激励视频";
        int ritID = int.Parse(codeID);
        if (type == 1)
        {
            adType = "激励视频";
            ritID = int.Parse(codeID);
        }
        else if (type == 2)
        {
            adType = "插屏";
            ritID = int.Parse(fullCodeId);
        }
        LGSDKCore.AppLogService.OnEventV3("gt_ad_send", "{\"lev\": " + lev + ",\"max_lev\": " + maxLev + ",\"play_id\": " + playId + ",\"play_lev\": " + playLev + ",\"max_play_id\": " + maxPlayId + ",\"max_play_lev\": " + maxPlayLev + ",\"ad_type\": \"" + adType + "\",\"rit_id\": " + ritID + ",\"ad_code\": \"" + code + "\"}");
    }

    /// <summary>
    /// Same identity fields plus the caller's ad position and position type, written between
    /// quotes.
    /// </summary>
    public void AdButtonShow(int type, string adPosition, string adPositionType)
    {
        int lev = -1;
        int maxLev = -1;
        int playId = 1;
        int maxPlayId = 1;
        int playLev = -1;
        int maxPlayLev = 1;
        string adType = "激励视频";
        int ritID = int.Parse(codeID);
        if (type == 1)
        {
            adType = "激励视频";
            ritID = int.Parse(codeID);
        }
        else if (type == 2)
        {
            adType = "插屏";
            ritID = int.Parse(fullCodeId);
        }

        LGSDKCore.AppLogService.OnEventV3("gt_ad_button_show", "{\"lev\": " + lev + ",\"max_lev\": " + maxLev + ",\"play_id\": " + playId + ",\"play_lev\": " + playLev + ",\"max_play_id\": " + maxPlayId + ",\"max_play_lev\": " + maxPlayLev + ",\"ad_type\": \"" + adType + "\",\"ad_position\": \"" + adPosition + "\",\"ad_position_type\": \"" + adPositionType + "\",\"rit_id\": " + ritID + "}");
    }

    /// <summary>
    /// Same payload as AdButtonShow under the gt_ad_button_click event.
    /// </summary>
    public void AdButtonClick(int type, string adPosition, string adPositionType)
    {
        int lev = -1;
        int maxLev = -1;
        int playId = 1;
        int maxPlayId = 1;
        int playLev = -1;
        int maxPlayLev = 1;
        string adType = "激励视频";
        int ritID = int.Parse(codeID);
        if (type == 1)
        {
            adType = "激励视频";
            ritID = int.Parse(codeID);
        }
        else if (type == 2)
        {
            adType = "插屏";
            ritID = int.Parse(fullCodeId);
        }
        LGSDKCore.AppLogService.OnEventV3("gt_ad_button_click", "{\"lev\": " + lev + ",\"max_lev\": " + maxLev + ",\"play_id\": " + playId + ",\"play_lev\": " + playLev + ",\"max_play_id\": " + maxPlayId + ",\"max_play_lev\": " + maxPlayLev + ",\"ad_type\": \"" + adType + "\",\"ad_position\": \"" + adPosition + "\",\"ad_position_type\": \"" + adPositionType + "\",\"rit_id\": " + ritID + "}");
    }

    /// <summary>
    /// Also sends rit_scene, fixed at 5.
    /// </summary>
    public void AdShow(int type, string adPosition, string adPositionType)
    {
        int lev = -1;
        int maxLev = -1;
        int playId = 1;
        int maxPlayId = 1;
        int playLev = -1;
        int maxPlayLev = 1;
        string adType = "激励视频";
        int ritID = int.Parse(codeID);
        if (type == 1)
        {
            adType = "激励视频";
            ritID = int.Parse(codeID);
        }
        else if (type == 2)
        {
            adType = "插屏";
            ritID = int.Parse(fullCodeId);
        }
        LGSDKCore.AppLogService.OnEventV3("gt_ad_show", "{\"lev\": " + lev + ",\"max_lev\": " + maxLev + ",\"play_id\": " + playId + ",\"play_lev\": " + playLev + ",\"max_play_id\": " + maxPlayId + ",\"max_play_lev\": " + maxPlayLev + ",\"ad_type\": \"" + adType + "\",\"ad_position\": \"" + adPosition + "\",\"ad_position_type\": \"" + adPositionType + "\",\"rit_id\": " + ritID + ",\"rit_scene\": " + 5 + "}");
    }

    /// <summary>
    /// Appends the caller's result as ad_result.
    /// </summary>
    public void AdShowEnd(int type, string adPosition, string adPositionType, string result)
    {
        int lev = -1;
        int maxLev = -1;
        int playId = 1;
        int maxPlayId = 1;
        int playLev = -1;
        int maxPlayLev = 1;
        string adType = "激励视频";
        int ritID = int.Parse(codeID);
        if (type == 1)
        {
            adType = "激励视频";
            ritID = int.Parse(codeID);
        }
        else if (type == 2)
        {
            adType = "插屏";
            ritID = int.Parse(fullCodeId);
        }
        LGSDKCore.AppLogService.OnEventV3("gt_ad_show_end", "{\"lev\": " + lev + ",\"max_lev\": " + maxLev + ",\"play_id\": " + playId + ",\"play_lev\": " + playLev + ",\"max_play_id\": " + maxPlayId + ",\"max_play_lev\": " + maxPlayLev + ",\"ad_type\": \"" + adType + "\",\"ad_position\": \"" + adPosition + "\",\"ad_position_type\": \"" + adPositionType + "\",\"rit_id\": " + ritID + ",\"ad_result\": \"" + result + "\"}");
    }

    /// <summary>
    /// CurPlayTime is divided by 60 and sent as a quoted string; a stored 150 becomes 2.5.
    /// </summary>
    public void UnlockBattle()
    {
        var playTime = PlayerPrefs.GetFloat("CurPlayTime", 0) / 60;
        LGSDKCore.AppLogService.OnEventV3("unlock_battle", "{\"playTime\":\"" + playTime + "\"}");
    }

    /// <summary>
    /// Reports one below the stored ruqinLevel; with no key stored the default 1 gives 0.
    /// </summary>
    public void PassBattle()
    {
        var passLevel = PlayerPrefs.GetInt("ruqinLevel", 1) - 1;
        LGSDKCore.AppLogService.OnEventV3("pass_battle", "{\"passLevel\":\"" + passLevel + "\"}");
    }

    /// <summary>
    /// Sends the stored level itself, default 1.
    /// </summary>
    public void BattleFail()
    {
        var curLevel = PlayerPrefs.GetInt("ruqinLevel", 1);
        LGSDKCore.AppLogService.OnEventV3("fail_battle", "{\"curLevel\":\"" + curLevel + "\"}");
    }

    /// <summary>
    /// Same play-time value as UnlockBattle, under battleShop_diamond.
    /// </summary>
    public void BattleShop_Diamond()
    {
        var playTime = PlayerPrefs.GetFloat("CurPlayTime", 0) / 60;
        LGSDKCore.AppLogService.OnEventV3("battleShop_diamond", "{\"playTime\":\"" + playTime + "\"}");
    }

    /// <summary>
    /// inBattle picks the battle play-time key and event name; both branches send CurPlayDay,
    /// default 0.
    /// </summary>
    public void OnlineTime(bool inBattle)
    {
        var playDay = PlayerPrefs.GetInt("CurPlayDay", 0);
        if (inBattle)
        {
            var playTime = PlayerPrefs.GetFloat("CurPlayBattleTime", 0) / 60;
            LGSDKCore.AppLogService.OnEventV3("online_battle_time", "{\"playTime\":\"" + playTime + "\",\"playDay\":\"" + playDay + "\"}");
        }
        else
        {
            var playTime = PlayerPrefs.GetFloat("CurPlayTime", 0) / 60;
            LGSDKCore.AppLogService.OnEventV3("online_time", "{\"playTime\":\"" + playTime + "\",\"playDay\":\"" + playDay + "\"}");
        }

    }

    /// <summary>
    /// name and level are both sent as quoted strings.
    /// </summary>
    public void BuildingUpgrade(string name, int level)
    {
        LGSDKCore.AppLogService.OnEventV3("BuildingUpgrade", "{\"name\":\"" + name + "\",\"level\":\"" + level + "\"}");
    }




    #region 穿山甲全屏视频
    /// <summary>
    /// 加载全屏广告
    /// </summary>
    public void LoadFullScreenVideoAd()
    {
        // Same guard pair as the reward load, logging the reason before returning.
        if (isLoadingAdFull)
        {
            Debug.Log("广告正在加载中...");
            return;
        }

        if (_lgAbsFullScreenVideoAd != null)
        {
            Debug.Log("广告已经加载");
            return;
        }
        _lgAbsFullScreenVideoAd = LGSDKAd.MediationAdService.CreateFullScreenVideoAd();

        // As for the reward ad, the release comes before the retry, or the reload would see the
        // old ad and return.
        _lgAbsFullScreenVideoAd.OnLoadError = (int code, string message) =>
        {
            isLoadingAdFull = false;
            Debug.Log($"OnFullScreenError-- code : {code}--message : {message}");
            ReleaseAdObjectFull();
            // fullLoadedNumber caps retries as loadedNumber does: three retries, then the fourth
            // failure resets it to 0.
            if (instance.fullLoadedNumber < 3)
            {
                instance.LoadFullScreenVideoAd();
                instance.fullLoadedNumber++;
            }
            else
            {
                instance.fullLoadedNumber = 0;
            }
            instance.couldShowFull = false;
            instance.AdSend(2, code.ToString());
        };

        // Loaded sets couldShowFull and attaches the interaction listeners; unlike the reward path
        // it sends no AdSend event.
        _lgAbsFullScreenVideoAd.OnFullScreenVideoAdLoaded = () =>
        {
            isLoadingAdFull = false;
            instance.couldShowFull = true;
            Debug.Log("OnFullScreenAdCached");
            RegisterFullScreenVideoAdInteractionListener();
        };

        // Cached also marks the ad showable but attaches no listeners.
        _lgAbsFullScreenVideoAd.OnFullScreenVideoAdCached = () =>
        {
            isLoadingAdFull = false;
            instance.couldShowFull = true;
            Debug.Log("OnFullScreenAdCached");
        };

        // Landscape express request for fullCodeId on both platforms.
        LGFullScreenVideoAdRequestParams fullScreenVideoAdRequestParams = new LGFullScreenVideoAdRequestParams();
        fullScreenVideoAdRequestParams.android_AdId = fullCodeId;
        fullScreenVideoAdRequestParams.ios_AdId = fullCodeId;
        fullScreenVideoAdRequestParams.videoPlayOrientation = LGBaseAdRequestParams.VideoPlayOrientation.Landscape;
        fullScreenVideoAdRequestParams.isExpressAd = true;
        _lgAbsFullScreenVideoAd.LoadFullScreenAd(fullScreenVideoAdRequestParams);
        // Set after the request call, as in LoadRewardAd.
        isLoadingAdFull = true;
    }

    /// <summary>
    /// 展示全屏广告
    /// </summary>
    public bool ShowFullScreenVideoAd()
    {
        // Returns false without calling the SDK while loading or with no ad object; true means the
        // show call was made, not that the ad appeared.
        if (isLoadingAdFull)
        {
            Debug.Log("广告正在加载中...");
            return false;
        }

        if (_lgAbsFullScreenVideoAd == null)
        {
            Debug.Log("请先加载广告");
            return false;
        }
        Debug.Log("startShowFull");
        _lgAbsFullScreenVideoAd.ShowFullScreenAd();
        inFullAd = true;
        return true;
    }

    /// <summary>
    /// 设置全屏广告事件
    /// </summary>
    void RegisterFullScreenVideoAdInteractionListener()
    {
        if (_lgAbsFullScreenVideoAd == null)
        {
            Debug.Log("RegisterFullScreenVideoAdInteractionListener Error : _lgAbsFullScreenVideoAd is null");
            return;
        }
        // Called from the loaded callback, so the handlers belong to the freshly loaded ad.
        _lgAbsFullScreenVideoAd.OnAdShow_Interaction = OnFullVideoAdShow;
        _lgAbsFullScreenVideoAd.OnVideoAdClick_Interaction = OnFullVideoAdClick;
        _lgAbsFullScreenVideoAd.OnAdClose_Interaction = OnFullVideoAdClosed;
        _lgAbsFullScreenVideoAd.OnVideoError_Interaction = onFullVideoError;
        _lgAbsFullScreenVideoAd.OnSkippedVideo_Interaction = OnSkippedVideo;
        _lgAbsFullScreenVideoAd.OnVideoComplete_Interaction = OnVideoComplete;
    }

    /// <summary>
    /// Fires FullShow without clearing it; FullShowSuccess is the clearing variant.
    /// </summary>
    void OnFullVideoAdShow()
    {
        Debug.Log("onFullVideoAdShow");
        if (instance.FullShow != null)
        {
            instance.FullShow();
        }
    }

    void OnFullVideoAdClick()
    {
        Debug.Log("onFullVideoAdClick");
    }

    /// <summary>
    /// Close drives the release-and-reload in ExFullFinish.
    /// </summary>
    void OnFullVideoAdClosed()
    {
        Debug.Log("onFullVideoAdClosed");
        instance.ExFullFinish();
    }

    void OnVideoComplete()
    {
        Debug.Log("onVideoComplete");
    }

    /// <summary>
    /// A video error shares the teardown through ExFullError.
    /// </summary>
    void onFullVideoError()
    {
        Debug.Log("onVideoError");
        instance.ExFullError();
    }

    /// <summary>
    /// Skip only notifies through ExFullSkip.
    /// </summary>
    void OnSkippedVideo()
    {
        Debug.Log("onSkippedVideo");
        instance.ExFullSkip();
    }

    void iOS_OnVideoWillPresentFullScreenModal()
    {
        Debug.Log("OnVideoWillPresentFullScreenModal");
    }





    #endregion

    #region 穿山甲开屏

    /// <summary>
    /// Current splash ad; the release methods null this reference, which lets LoadStrategySplashAd
    /// create a new one.
    /// </summary>
    private LGAbsSplashAd _mediationSplashAd;
    /// <summary>
    /// 开屏
    /// </summary>
    private void LoadStrategySplashAd()
    {
        Debug.Log("kaiping_StartLoad");
        // Returns while an ad object is held, so only one splash request is in flight.
        if (_mediationSplashAd != null)
        {
            return;
        }

        _mediationSplashAd = LGSDKAd.MediationAdService.CreateSplashAd();

        // Load error and Android timeout both drop the reference so a later call can request
        // again.
        _mediationSplashAd.OnLoadError = (int code, string message) =>
        {
            Debug.Log("kaiping_error:" + message);
            ReleaseAdObjectSplash();
        };

        _mediationSplashAd.AndroidOnTimeout = () =>
        {
            Debug.Log("kaiping_timeout");
            ReleaseAdObjectSplash();
        };

        // Shows the splash only if the Canvas child named loading is still active when the ad
        // arrives; otherwise the loaded ad is kept but not shown.
        _mediationSplashAd.OnSplashAdLoaded = () =>
        {
            Debug.Log("kaiping_finish");
            RegisterSplashAdInteractionListener();
            Transform objLoading = GameObject.Find("Canvas").transform.Find("loading");
            Debug.Log("kaiping_loadingAcat");
            if (objLoading.gameObject.activeSelf)
            {
                Debug.Log("kaiping_Show");
                _mediationSplashAd.ShowSplashAd();
            }

        };

        // Requests a 1080x1920 image with a 3000 timeout for splashId on both platforms.
        LGSplashAdRequestParams splashAdRequestParams = new LGSplashAdRequestParams();
        splashAdRequestParams.expectedImageSize = new LGBaseAdRequestParams.ExpectedImageSize(1080, 1920);
        splashAdRequestParams.android_AdId = splashId;
        splashAdRequestParams.ios_AdId = splashId;
        splashAdRequestParams.timeOut = 3000;
        splashAdRequestParams.videoPlayOrientation = LGBaseAdRequestParams.VideoPlayOrientation.Landscape;
        splashAdRequestParams.isExpressAd = true;
        _mediationSplashAd.LoadSplashAd(splashAdRequestParams);
    }

    /// <summary>
    /// Handlers for visible, click, close and Android skip; click, close and skip each release the
    /// reference.
    /// </summary>
    void RegisterSplashAdInteractionListener()
    {
        _mediationSplashAd.OnWillVisible_Interaction = onWillVisible;
        _mediationSplashAd.OnDidClick_Interaction = onDidClick;
        _mediationSplashAd.OnDidClose_Interaction = onDidClose;

        _mediationSplashAd.Android_OnSkipClick_Interaction = onAndroidSkipClick;
    }

    void onWillVisible()
    {
    }

    void onDidClick()
    {
        ReleaseAdObjectSplash();
    }

    void onDidClose()
    {
        ReleaseAdObjectSplash();
    }

    void onWillPresentFullScreenModal()
    {
        ReleaseAdObjectSplash();
    }

    void onWillDismissFullScreenModal()
    {
        ReleaseAdObjectSplash();
    }

    void onCountdownToZero()
    {
        ReleaseAdObjectSplash();
    }

    void onExpressViewDidPlayFinish()
    {
        ReleaseAdObjectSplash();
    }

    void onAndroidSkipClick()
    {
        ReleaseAdObjectSplash();
    }

    /// <summary>
    /// 释放开屏广告资源
    /// </summary>
    public void ReleaseAdObjectSplash()
    {
        // Unlike the reward and full-screen release, this drops the reference without calling
        // Dispose.
        _mediationSplashAd = null;
    }
    #endregion
}
