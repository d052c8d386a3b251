/*
 * Connects Unity to an Android Java rewarded-video object through AndroidJavaObject and turns the
 * Java side's callbacks into in-game rewards. Awake keeps one instance alive across scene loads,
 * creates the Java object, sends it this GameObject's name so the Java side can address its
 * callbacks here, and requests permissions. A coroutine then waits for the permissions before
 * initializing the ad with appId and posId. OnReward marks the view as earned. OnADClose reads the
 * PlayerPrefs key "scene" to pick which reward to grant or which skip to report, then requests the
 * next ad.
 */
using System.Collections;
using UnityEngine;

public class GDTReward : MonoBehaviour
{
    /// <summary>
    /// Every Java call goes through this object. GetJO replaces it but does not send the GameObject
    /// name again.
    /// </summary>
    private AndroidJavaObject jo;
    /// <summary>
    /// Mirrors the toast state on the Java side. It starts false, so the first ShowOrHideToast
    /// sends true.
    /// </summary>
    private bool showOrhideToast;

    public string appId;
    public string posId;
    private static GDTReward _instance;
    /// <summary>
    /// Set only by OnReward and cleared in OnADClose. It separates a close after an earned reward
    /// from a close after a skip.
    /// </summary>
    private bool isWatch;
    /// <summary>
    /// Once true, DoInit stops polling. DoLoad also needs it before it will load.
    /// </summary>
    private bool isInit;
    public GDTReward Instance { get => _instance; }

    private void Awake()
    {
        // A second copy, for example from reloading a scene that holds this object, destroys
        // itself, so the first instance and its Java object stay in use.
        if (_instance != null && _instance != this)
        {
            //如果存在多个此脚本的实例则把多余的删掉
            Destroy(this.gameObject);
            return;
        }
        //实例化此脚本
        _instance = this;
        //保证此脚本不被销毁
        DontDestroyOnLoad(this.gameObject);

        // Must be created before SetUnityObjName and ApplyPermission, since both call through jo.
        jo = new AndroidJavaObject("com.valroro.valrorolib.RewardAdActivity");//unity引用java对象
        SetUnityObjName();

        ApplyPermission();
        // Started by name so that StopCoroutine("DoInit") inside the coroutine can target it.
        StartCoroutine("DoInit");
    }

    IEnumerator DoInit()
    {
        // Checks permissions once per frame. If they are never granted, InitReward is never
        // called.
        while (!isInit)
        {
            if (CheckAllPermissionState())
            {
                isInit = true;
                InitReward();
                StopCoroutine("DoInit");
            }
            yield return null;
        }        
    }

    IEnumerator DoLoad()
    {
        // Issues at most one load request. StopCoroutine("DoLoad") ends the coroutine right after
        // the first LoadReward.
        while (!IsReady() && isInit)
        {
            LoadReward();
            StopCoroutine("DoLoad");
            yield return null;
        }
    }

    //获取活动对象
    public void GetJO()
    {
        jo = new AndroidJavaObject("com.valroro.valrorolib.RewardAdActivity");//unity引用java对象
    }

    //设置调用方法对象名称
    public void SetUnityObjName()
    {
        jo.Call("setUnityObjName", gameObject.name);
    }

    //检测权限状态
    public bool CheckAllPermissionState()
    {
        return jo.Call<bool>("checkAllPermissionState");
    }

    //显示或隐藏Toast权限
    public void ShowOrHideToast()
    {
        // Flips the mirrored state before sending it. For example, false becomes true and true is
        // sent, and the next call sends false.
        showOrhideToast = !showOrhideToast;
        jo.Call("showOrHideToast", showOrhideToast);
    }

    //申请权限
    public void ApplyPermission()
    {
        jo.Call("applyPermissions");
    }

    //是否已经准备好
    public bool IsReady()
    {
        return jo.Call<bool>("isReady");
    }

    //初始化激励视频广告
    public void InitReward()
    {
        jo.Call("InitReward", appId, posId);
    }

    //加载激励视频广告
    public void LoadReward()
    {
        jo.Call("loadReward");
    }

    //显示激励视频广告
    public void ShowReward()
    {
        jo.Call("ShowReward");
    }

    //以下方法为回调从java代码返回结果。

    // 广告加载成功
    public void OnADLoad(string msg)
    {
    }

    // 视频素材缓存成功
    public void OnVideoCached(string msg)
    {
    }

    // 广告展示
    public void OnADShow(string msg)
    {
    }

    // 广告曝光
    public void OnADExpose(string msg)
    {
    }

    //广告奖励已发放
    public void OnReward(string msg)
    {
        isWatch = true;
    }

    // 广告点击
    public void OnADClick(string msg)
    {
    }

    // 广告视频播放完成
    public void OnVideoComplete(string msg)
    {
    }

    // 广告关闭
    public void OnADClose(string msg)
    {
        // This key names the placement that opened the ad. Missing or unknown values fall to the
        // default branches and grant nothing.
        string str = PlayerPrefs.GetString("scene");
        if (isWatch)
        {
            switch (str)
            {
                case "offlinescene":
                    GameManager.Instance.uiCanvas.GetComponent<UICanvas>().WatchVideoGetDoubleOffLineSuccess(null);
                    GameObject.Find("UmengManager").GetComponent<TiantiScript>().OfflineWatchVideoSuccess();
                    break;
                case "getfreecoinscene":
                    GameManager.Instance.uiCanvas.GetComponent<UICanvas>().WatchVideoGetFreeCoinSuccess();
                    GameObject.Find("UmengManager").GetComponent<TiantiScript>().CoinNotEnougthSuccess();
                    break;
                case "doublecoinscene":
                    GameManager.Instance.tiaozhanCanvas.GetComponent<TiaozhanCanvas>().normalSuccessPanel.transform.Find("SuccessBg/BtnWatchVideo").gameObject.SetActive(false);
                    GameManager.Instance.tiaozhanCanvas.GetComponent<TiaozhanCanvas>().normalSuccessPanel.transform.Find("SuccessBg/BtnGo").gameObject.SetActive(false);
                    GameManager.Instance.tiaozhanCanvas.GetComponent<TiaozhanCanvas>().normalSuccessPanel.transform.Find("SuccessBg/BtnDouble").gameObject.SetActive(true);
                    // Shows one and a half times the total coin. For example, totalCoin 200 gives
                    // 200 / 2 × 3 = 300.
                    GameManager.Instance.tiaozhanCanvas.GetComponent<TiaozhanCanvas>().normalSuccessCoinText.text = Util.Decimal2String((decimal)(GameManager.Instance.totalCoin / 2f * 3f), true);
                    GameObject.Find("UmengManager").GetComponent<TiantiScript>().DoubleJiangliSuccess();
                    break;
                case "failscene":
                    GameManager.Instance.uiCanvas.GetComponent<UICanvas>().WatchVideoGetFreeCoinSuccess();
                    break;
                case "buffdoubleshouyiscene":
                    PlayerPrefs.SetInt("profitstate", 1);
                    int profitSecond = PlayerPrefs.GetInt("profitsecond", 0);
                    // Each rewarded view adds 600 seconds to the stored buff time. For example, 0
                    // becomes 600, and a second view before it is used up makes 1200.
                    profitSecond = profitSecond + 600;
                    PlayerPrefs.SetInt("profitsecond", profitSecond);
                    SoundManager.Instance.PlaySound((int)SoundManager.Sound.buff);
                    GameManager.Instance.uiCanvas.GetComponent<UICanvas>().CloseDialogPanel(GameManager.Instance.uiCanvas.GetComponent<UICanvas>().buffDoubleProfitBg.gameObject);
                    GameObject.Find("UmengManager").GetComponent<TiantiScript>().BuffDoubleProfitSuccss();
                    break;
                case "buffdoublecoinscene":
                    PlayerPrefs.SetInt("coinstate", 1);
                    int coinSecond = PlayerPrefs.GetInt("coinsecond", 0);
                    // Same stacking as the profit buff: 600 seconds are added per view to
                    // "coinsecond".
                    coinSecond = coinSecond + 600;
                    PlayerPrefs.SetInt("coinsecond", coinSecond);
                    SoundManager.Instance.PlaySound((int)SoundManager.Sound.buff);
                    GameManager.Instance.uiCanvas.GetComponent<UICanvas>().CloseDialogPanel(GameManager.Instance.uiCanvas.GetComponent<UICanvas>().buffDoubleCoinBg.gameObject);
                    GameObject.Find("UmengManager").GetComponent<TiantiScript>().BuffDoubleCoinSuccss();
                    break;
                case "moreoutput":
                    PlayerPrefs.SetInt("moreoutputstate", 1);
                    PlayerPrefs.SetInt("moreoutputlocked", 1);
                    // Stores the case key itself ("moreoutput") as the active sprite choice.
                    PlayerPrefs.SetString("sprite", str);
                    SoundManager.Instance.PlaySound((int)SoundManager.Sound.buff);
                    GameObject.Find("UmengManager").GetComponent<TiantiScript>().GreenSpriteSuccess();
                    break;
                case "doubleoutput":
                    PlayerPrefs.SetInt("doubleoutputstate", 1);
                    PlayerPrefs.SetInt("doubleoutputlocked", 1);
                    PlayerPrefs.SetString("sprite", str);
                    SoundManager.Instance.PlaySound((int)SoundManager.Sound.buff);
                    GameObject.Find("UmengManager").GetComponent<TiantiScript>().YellowSpriteSuccess();
                    break;
                case "offline":
                    PlayerPrefs.SetInt("offlinestate", 1);
                    PlayerPrefs.SetInt("offlinelocked", 1);
                    SoundManager.Instance.PlaySound((int)SoundManager.Sound.buff);
                    break;
                case "knifewatch":
                    // GetInt returns 0 for a missing key, so the first rewarded view stores 1.
                    PlayerPrefs.SetInt("knifeWatch", PlayerPrefs.GetInt("knifeWatch") + 1);
                    break;
                default:
                    break;
            }
            // Cleared here so that a later close without a new OnReward takes the skip branch.
            isWatch = false;
            // Counts rewarded views for the day. JLTiaozhanBtn grants a bonus chance when this
            // reaches exactly 3.
            PlayerPrefs.SetInt("todayWatchTimes", PlayerPrefs.GetInt("todayWatchTimes") + 1);
        }
        else
        {
            // Only reports the skip. "failscene", "offline" and "knifewatch" have no skip report
            // and fall to default.
            switch (str)
            {
                case "offlinescene":
                    GameObject.Find("UmengManager").GetComponent<TiantiScript>().OfflineWatchVideoSkip();
                    break;
                case "getfreecoinscene":
                    GameObject.Find("UmengManager").GetComponent<TiantiScript>().CoinNotEnougthSkip();
                    break;
                case "doublecoinscene":
                    GameObject.Find("UmengManager").GetComponent<TiantiScript>().DoubleJiangliSkip();
                    break;
                case "buffdoubleshouyiscene":
                    GameObject.Find("UmengManager").GetComponent<TiantiScript>().BuffDoubleProfitSkip();
                    break;
                case "buffdoublecoinscene":
                    GameObject.Find("UmengManager").GetComponent<TiantiScript>().BuffDoubleCoinSkip();
                    break;
                case "moreoutput":
                    GameObject.Find("UmengManager").GetComponent<TiantiScript>().GreenSpriteSkip();
                    break;
                case "doubleoutput":
                    GameObject.Find("UmengManager").GetComponent<TiantiScript>().YellowSpriteSkip();
                    break;
                default:
                    break;
            }

        }
        // Runs after every close, rewarded or skipped, so that another ad is loading for the next
        // show.
        LoadReward();
    }

    // 广告加载失败
    public void OnError(string adError)
    {
    }
}
