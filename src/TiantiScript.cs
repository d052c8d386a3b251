/*
 * Keeps one persistent instance and forwards game events to Tianti.AppLogger. Awake makes the
 * first instance the singleton and keeps it across scene loads. Init starts the logger, and each
 * other method sends one event. Callers such as CropUpgradeCard reach it by finding the
 * "UmengManager" object rather than through Instance.
 */
using UnityEngine;

public class TiantiScript : MonoBehaviour
{
    private static TiantiScript _instance;

    /// <summary>
    /// Null until some instance's Awake has run; a later duplicate never replaces it.
    /// </summary>
    public static TiantiScript Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Nothing in this class calls Init, so the caller decides when Tianti.AppLogger.init runs
    /// relative to the event methods.
    /// </summary>
    public void Init()
    {
        print("初始化天梯sdk");
        Tianti.AppLogger.init("YOUR_APP_KEY", "appChannel");
    }

    private void Awake()
    {
        // A second copy, for example one created when a scene holding this object loads again,
        // destroys its own GameObject. The first instance stays registered.
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            _instance = this;
            // Keeps the logger object alive across scene changes, so its events keep reaching the
            // same instance.
            DontDestroyOnLoad(gameObject);
        }
    }

    // 免费领取金币
    public void OfflineGetCoin()
    {
        // Each event method passes a fixed "group/action" name and the same "@last" second
        // argument. Only ArrivedLv builds its name at run time.
        Tianti.AppLogger.onEvent("offline/GetCoin", "@last");
    }

    // 免费领取金币，成功获得金币
    public void OfflineWatchVideoSuccess()
    {
        Tianti.AppLogger.onEvent("offline/Watchsuccess", "@last");
    }

    // 免费领取金币，放弃领取
    public void OfflineWatchVideoSkip()
    {
        Tianti.AppLogger.onEvent("offline/Watchskip", "@last");
    }

    // 金币不足，每5次点击出升级按钮，弹框出现
    public void CoinNotEnougthShow()
    {
        Tianti.AppLogger.onEvent("coinNotEnougth/Show", "@last");
    }
     
    // 金币不足，每5次点击出升级按钮，获得金币
    public void CoinNotEnougthSuccess()
    {
        Tianti.AppLogger.onEvent("coinNotEnougth/Watchsuccess", "@last");
    }

    // 金币不足，每5次点击出升级按钮，放弃领取
    public void CoinNotEnougthSkip()
    {
        Tianti.AppLogger.onEvent("coinNotEnougth/Watchskip", "@last");
    }

    // Buff中 2倍金币获得
    public void BuffDoubleCoinSuccss()
    {
        Tianti.AppLogger.onEvent("buffDoubleCoin/Watchsuccss", "@last");
    }

    // Buff中 2倍金币取消弹框
    public void BuffDoubleCoinSkip()
    {
        Tianti.AppLogger.onEvent("buffDoubleCoin/Watchskip", "@last");
    }

    // => Buff中 出价2倍获得
    public void BuffDoubleProfitSuccss()
    {
        Tianti.AppLogger.onEvent("buffDoubleProfit/Watchsuccss", "@last");
    }

    // Buff中 出价2倍取消弹框
    public void BuffDoubleProfitSkip()
    {
        Tianti.AppLogger.onEvent("buffDoubleProfit/Watchskip", "@last");
    }

    // => 绿色精灵 出现
    public void GreenSpriteShow() 
    {
        Tianti.AppLogger.onEvent("greenSprite/Show", "@last");
    }

    // 绿色精灵 获得金币
    public void GreenSpriteSuccess()
    {
        Tianti.AppLogger.onEvent("greenSprite/Watchsuccess", "@last");
    }

    // 绿色精灵 放弃
    public void GreenSpriteSkip()
    {
        Tianti.AppLogger.onEvent("greenSprite/Watchskip", "@last");
    }

    // 黄色精灵 出现
    public void YellowSpriteShow()
    {
        Tianti.AppLogger.onEvent("yellowSprite/Show", "@last");
    }

    // 黄色精灵 获得金币
    public void YellowSpriteSuccess()
    {
        Tianti.AppLogger.onEvent("yellowSprite/Watchsuccess", "@last");
    }

    // 黄色精灵 放弃免费
    public void YellowSpriteSkip()
    {
        Tianti.AppLogger.onEvent("yellowSprite/Watchskip", "@last");
    }

    // 复活成功 双倍奖励 成功领取
    public void DoubleJiangliSuccess()
    {
        Tianti.AppLogger.onEvent("jiangli/Watchsuccess", "@last");
    }

    // 复活成功 双倍奖励 拒绝领取
    public void DoubleJiangliSkip()
    {
        Tianti.AppLogger.onEvent("jiangli/Watchskip", "@last");
    }

    // 复活成功 单倍奖励 成功领取
    public void SingleJiangli()
    {
        Tianti.AppLogger.onEvent("jiangli/SingleGet", "@last");
    }

    // 点击天梯奖励挑战按钮 
    public void JiangliTiaozhanClick()
    {
        Tianti.AppLogger.onEvent("jiangliTiaozhan/Click", "@last");
    }

    // 点击天梯奖励关闭按钮
    public void JiangliTiaozhanClose()
    {
        Tianti.AppLogger.onEvent("jiangliTiaozhan/Close", "@last");
    }

    // 观看天梯奖励挑战视频后点击X
    public void JiangliTiaozhanStop()
    {
        Tianti.AppLogger.onEvent("jiangliTiaozhan/Stop", "@last");
    }

    // 点击挑战按钮
    public void TiaozhanClick()
    {
        Tianti.AppLogger.onEvent("tiaozhan/Click", "@last");
    }

    // => 点击挑战按钮后关闭弹框
    public void TiaozhanClose()
    {
        Tianti.AppLogger.onEvent("tiaozhan/Close", "@last");
    }

    // 观看挑战视频时点击X
    public void TiaozhanStop()
    {
        Tianti.AppLogger.onEvent("tiaozhan/Stop", "@last");
    }

    // 挑战失败
    public void TiaozhanFail()
    {
        Tianti.AppLogger.onEvent("tiaozhan/Fail", "@last");
    }

    // 等级提升
    public void ArrivedLv(int lv) 
    {
        // The level is appended to the name, so level 3 sends "lv/3" and each level becomes a
        // separate event.
        Tianti.AppLogger.onEvent("lv/" + lv, "@last");
    }

}
