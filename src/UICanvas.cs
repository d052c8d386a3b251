/*
 * Runs the overlay UI of the main game screen. This covers a status bar with level, coins and a
 * progress slider, a set of modal dialogs under one root panel, a side panel of helper bonuses,
 * and a settings panel. Most dialog show methods activate dialogPanel, deactivate all of its
 * children, then scale one child in from zero; close methods reverse this after a short
 * button-bounce tween. State comes from GameManager.Instance and many PlayerPrefs keys, and some
 * keys (isTiaozhan, isNormalTiaozhan, tzfail) carry flags across scene reloads.
 * UpgradeProgressChange runs after coins change: it levels the player, decides whether to offer
 * the challenge, saves progress and refreshes the text through SetPlayerText.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;
using UniRx;
using System;

public class UICanvas: MonoBehaviour
{
    /// <summary>
    /// Status bar level label. SetPlayerText fills it from the playerLevel PlayerPrefs key, not
    /// from GameManager, and InitText moves its parent's RectTransform down on the listed device
    /// models.
    /// </summary>
    public Text textPlayerLevel;
    public Text textTotalCoin;
    public Text textProgress;
    /// <summary>
    /// Bar for coins earned toward the next level. When its value equals maxValue at the threshold
    /// level, UpgradeProgressChange offers the challenge, and it is also one of the conditions
    /// GotoTiaozhan checks before loading the scene.
    /// </summary>
    public Slider upgradeProgress;
    public Transform cropUpgradeCard;
    public Transform propGrowthCycle;
    public Transform offlineSpriteCard;
    public Transform moreOutputValueSpriteCard;
    public Transform doubleOutputValueSpriteCard;
    /// <summary>
    /// Card that previews the next crop. ShowUnlockCrops and UpgradeProgressChange copy its Icon
    /// sprite into their dialogs, so they show whatever sprite the card holds when they run;
    /// InitText is what fills it.
    /// </summary>
    public Transform nextCrop;
    /// <summary>
    /// Challenge button. UpgradeProgressChange shows it with an endless wobble tween at the
    /// threshold level and hides it with an empty label otherwise.
    /// </summary>
    public GameObject btnTiaozhan;
    /// <summary>
    /// Text for the level needed to unlock the next crop. InitText shows and fills it, and
    /// UpgradeProgressChange hides it while the challenge button is up.
    /// </summary>
    public Text textCrops;
    public GameObject sidePanel;
    public Transform settingPanel;
    /// <summary>
    /// Dialog for missing network. Its first child is grown from scale zero when an ad cannot be
    /// requested, and CloseNoConnect sets it back to zero so the next opening plays the grow tween
    /// again.
    /// </summary>
    public Transform noconnectDialog;
    public Transform notitunes;
    public Transform removeadsSuccessPanle;

    //弹出框根面板
    public Transform dialogPanel;
    
    //弹出框子面板
    public Transform tiaozhanBg;
    public Transform offlineBg;
    public Text offLineText;
    public Transform coinFreeBg;
    public Transform normalTiaozhanBg;
    public Transform unlockSpriteBg;
    public Transform buffDoubleProfitBg;
    public Transform buffDoubleCoinBg;
    /// <summary>
    /// Dialog that previews a locked crop. ShowUnlockCrops fills its icon and name by copying them
    /// from nextCrop.
    /// </summary>
    public Transform cropsBg;

    /// <summary>
    /// 是否已经弹出挑战
    /// </summary>
    private bool isShowBoss;

    /// <summary>
    /// 是否已经弹出普通挑战
    /// </summary>
    private bool isShowNormalBoss;

    public Transform shopBtn;
    /// <summary>
    /// Number of levels per crop tier. With the value 50 and cropsType 0, the next crop unlocks at
    /// (0+2)*50 = 100, and the challenge appears at level 99 with a full bar.
    /// </summary>
    public int jinjieScale = 50;

    /// <summary>
    /// Hides the dialog root and all of its children at once, with no sound or tween. Unlike
    /// CloseDialogPanel, it does not stop the countdowns or run any close side effects.
    /// </summary>
    public void DialogClickClose()
    {
       
            dialogPanel.gameObject.SetActive(false);
            foreach (Transform t in dialogPanel)
            {
                t.gameObject.SetActive(false);
            }
    }

    public void SettingPanelClickClose()
    {
        // The slide-out runs from a sequence callback. The panel moves its first child to local x
        // = -1000 with an InBack ease, and it is deactivated only after that 0.3 s move finishes,
        // so the exit stays visible.
        DOTween.Sequence().AppendCallback(() =>
        {
            Transform t = settingPanel.GetChild(0);
            DOTween.Sequence().Append(t.DOLocalMoveX(-1000, 0.3f).SetEase(Ease.InBack)).AppendCallback(() =>
            {
                settingPanel.gameObject.SetActive(false);
            });
        });

    }

    /// <summary>
    /// Closes whichever dialog parent is, after the dialog's own BtnClose bounces. The method stops
    /// the countdown that belongs to the closed dialog, plays the coin sounds for the offline
    /// dialog, and adjusts clickTimes when the nomoneyupgrade flag is set. Other methods in this
    /// class call it to close dialogs after granting rewards.
    /// </summary>
    public void CloseDialogPanel(GameObject parent)
    {
        //广告关闭
        if (parent.transform == normalTiaozhanBg)
        {
            // Analytics hooks fire only for the two challenge dialogs. The TiantiScript is looked
            // up by object name each time, so an object named UmengManager must exist and be
            // active in the scene.
            GameObject.Find("UmengManager").GetComponent<TiantiScript>().JiangliTiaozhanClose();
        }
        else if (parent.transform == tiaozhanBg)
        {
            GameObject.Find("UmengManager").GetComponent<TiantiScript>().TiaozhanClose();
        }


        SoundManager.Instance.PlaySound((int)SoundManager.Sound.button);

        // Transform.Find without a slash searches only direct children, so every dialog passed in
        // needs a child named exactly BtnClose.
        Transform closeBtn = parent.transform.Find("BtnClose");
        Sequence sequence = DOTween.Sequence();
        // A 0.2 s scale tween with 2 yoyo loops grows to 1.1 and shrinks back, so the closing
        // callback runs about 0.4 s after the click.
        sequence.Append(closeBtn.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        sequence.AppendCallback(() =>
        {
            dialogPanel.gameObject.SetActive(false);
          
            foreach (Transform t in dialogPanel)
            {
                t.gameObject.SetActive(false);
            }

            // StopCoroutine with a string stops only coroutines started by the same string name,
            // which is how ShowBuffDoublecoin and ShowBuffDoubleprofit start them.
            if (parent.transform == buffDoubleCoinBg)
            {
                StopCoroutine("CountDownCoin");
            }
            else if (parent.transform == buffDoubleProfitBg)
            {
                StopCoroutine("CountDownProfit");
            }

            parent.SetActive(false);

            // After closing the offline dialog, waits 0.4 s and then plays sound 23 with a haptic
            // pulse six times, 0.15 s apart, so the feedback lasts about 1.3 s.
            if (parent.transform == offlineBg)
            {
                Sequence sandai = DOTween.Sequence();
                sandai.AppendInterval(0.4f);
                for (int i = 0; i < 6; i++)
                {
                    sandai.AppendCallback(() =>
                    {
                        SoundManager.Instance.PlaySound(23);
                        Util.Taptic(2);
                    });
                    sandai.AppendInterval(0.15f);
                }
            }

            // Clears the one-shot flag and raises clickTimes by 5, clamped to the range 5 to 15.
            // For example, the default 5 becomes 10, 10 becomes 15, and 15 stays at 15.
            if (PlayerPrefs.GetInt("nomoneyupgrade", 0) == 1)
            {
                PlayerPrefs.SetInt("nomoneyupgrade", 0);

                int times = PlayerPrefs.GetInt("clickTimes", 5);
                times +=5;
                times = Mathf.Clamp(times, 5, 15);
                PlayerPrefs.SetInt("clickTimes", times);
            }
        });
    }

    /// <summary>
    /// 弹出挑战进阶进阶
    /// </summary>
    public void ShowTiaozhan()
    {
        // The root is activated and each sibling is hidden first, so only the challenge dialog is
        // visible, whichever dialog was open before.
        dialogPanel.gameObject.SetActive(true);
      
        foreach (Transform t in dialogPanel)
        {
            t.gameObject.SetActive(false);
        }

        // Starting from scale zero lets DOScale to 1 with OutBack grow the dialog with a slight
        // overshoot. Without the reset, a dialog left at scale 1 would not animate.
        tiaozhanBg.localScale = Vector3.zero;
        tiaozhanBg.gameObject.SetActive(true);
       tiaozhanBg.DOScale(1, 0.3f).SetEase(Ease.OutBack);
       
        SoundManager.Instance.PlaySound(19);
    }

    /// <summary>
    /// 弹出离线收益
    /// </summary>
    public void ShowOffline()
    {
        dialogPanel.gameObject.SetActive(true);
       
        foreach (Transform t in dialogPanel)
        {
            t.gameObject.SetActive(false);
        }

        // Players with the removeads flag get the BtnVIP button, which this method turns on. Other
        // players keep the BtnWatchVideo button, and only the English label of that button is set
        // here.
        if (PlayerPrefs.GetInt("removeads", 0) == 1)
        {
            if (Util.SystemLanguage() == false)
            {
                offlineBg.Find("TextLv").GetComponent<Text>().text = "Offline Income";
                offlineBg.Find("TextTips").GetComponent<Text>().text = "While you are away, your helpers made:";
                offlineBg.Find("BtnVIP/Text").GetComponent<Text>().text = "Get x2";
            }

            offlineBg.Find("BtnVIP").gameObject.SetActive(true);
        }
        else
        {
            if (Util.SystemLanguage() == false)
            {
                offlineBg.Find("TextLv").GetComponent<Text>().text = "Offline Income";
                offlineBg.Find("TextTips").GetComponent<Text>().text = "While you are away, your helpers made:";
                offlineBg.Find("BtnWatchVideo/Text").GetComponent<Text>().text = "Get x2";
            }

        }

        // Same open pattern as the other dialogs. offLineText is not written here, so the amount
        // shown comes from whatever last set it.
        offlineBg.localScale = Vector3.zero;
        offlineBg.gameObject.SetActive(true);
     
        offlineBg.DOScale(1, 0.3f).SetEase(Ease.OutBack);
      
        
    }


    public void ShowCoinFree()
    {
        dialogPanel.gameObject.SetActive(true);

        foreach (Transform t in dialogPanel)
        {
            t.gameObject.SetActive(false);
        }

        // The free-coin amount is the first crop's outputValue times (playerLevel + cropLevel)
        // times 3. For example, outputValue 2, level 10 and cropLevel 1 give 2 * 11 * 3 = 66
        // coins.
        int upgradeTimes = GameManager.Instance.playerLevel + PlayerPrefs.GetInt("cropLevel", 1); 
        
        // Needs groundList to have a first entry whose first grandchild carries a Crops component;
        // the value is read live, not cached.
        float price = GameManager.Instance.groundList[0].transform.GetChild(0).GetChild(0).GetComponent<Crops>().outputValue*upgradeTimes*3;

        coinFreeBg.Find("Image/CoinText").GetComponent<Text>().text = Util.Decimal2String((decimal)price,true);

        coinFreeBg.localScale = Vector3.zero;
        coinFreeBg.gameObject.SetActive(true);

        coinFreeBg.DOScale(1, 0.3f).SetEase(Ease.OutBack);

      
    }

    public void ShowUnlockCrops(Transform t)
    {
        // The button is disabled for the 0.4 s bounce and re-enabled at the end of the callback,
        // so repeated taps cannot queue extra openings.
        nextCrop.GetComponent<Button>().interactable = false;

        SoundManager.Instance.PlaySound((int)SoundManager.Sound.button);

        Sequence sequence = DOTween.Sequence();
        sequence.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        sequence.AppendCallback(() =>
        {
            dialogPanel.gameObject.SetActive(true);


            foreach (Transform tr in dialogPanel)
            {
                tr.gameObject.SetActive(false);
            }

            // cropType is the index of the next crop. With cropsType 0, it is 1, and the tips read
            // level (1 + 1) * 50 = 100, which matches the unlock level InitText shows on the card.
            int cropType = PlayerPrefs.GetInt("cropsType", 0) + 1;


            cropsBg.localScale = Vector3.zero;
            cropsBg.gameObject.SetActive(true);
            cropsBg.DOScale(1, 0.3f).SetEase(Ease.OutBack);

            cropsBg.Find("TextTips").GetComponent<Text>().text = "突破" + (1 + cropType) * jinjieScale + "级即可解锁";
            cropsBg.Find("Crops/Icon").GetComponent<Image>().sprite = nextCrop.Find("Icon").GetComponent<Image>().sprite;
            cropsBg.Find("Crops/TextCrops").GetComponent<Text>().text = nextCrop.Find("TitleText").GetComponent<Text>().text;

            if (Util.SystemLanguage() == false)
            {
                cropsBg.Find("TextLv").GetComponent<Text>().text = "LOCKED";
                cropsBg.Find("TextTips (1)").GetComponent<Text>().text = "Come On!";
                cropsBg.Find("Crops/Text").GetComponent<Text>().text = "New Crop";
                cropsBg.Find("Crops/TextOther").GetComponent<Text>().text = "Higher Price";
                // The English branch overwrites the Chinese tip that was set above, so both labels
                // use the same level formula.
                cropsBg.Find("TextTips").GetComponent<Text>().text = "Reach Level " + (1 + cropType) * jinjieScale + " To Unlock";
                cropsBg.Find("BtnGo/Text").GetComponent<Text>().text = "OK";
            }

            nextCrop.GetComponent<Button>().interactable = true;
         
            
        });
    }

    /// <summary>
    /// Bounces the tapped button, then hides the root and every child. It skips the side effects of
    /// CloseDialogPanel.
    /// </summary>
    public void CloseUnlockCrops(Transform t)
    {
        SoundManager.Instance.PlaySound((int)SoundManager.Sound.button);

        Sequence sequence = DOTween.Sequence();
        sequence.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        sequence.AppendCallback(() =>
        {
         
                dialogPanel.gameObject.SetActive(false);
                foreach (Transform tr in dialogPanel)
                {
                    tr.gameObject.SetActive(false);
                }
            
        });
    }

    /// <summary>
    /// 弹出奖励挑战
    /// </summary>
    public void ShowNormalTiaozhan()
    {
        dialogPanel.gameObject.SetActive(true);


        foreach (Transform t in dialogPanel)
        {
            t.gameObject.SetActive(false);
        }


        // tzTimes has no default, so a missing key reads as 0. The label shows the remaining
        // entries out of 3.
        normalTiaozhanBg.Find("BtnGo/Text").GetComponent<Text>().text = "进入 " + PlayerPrefs.GetInt("tzTimes") + "/3";

        if (Util.SystemLanguage() == false)
        {
            normalTiaozhanBg.Find("BtnGo/Text").GetComponent<Text>().text = "CLAIM " + PlayerPrefs.GetInt("tzTimes") + "/3";
            normalTiaozhanBg.Find("TextTips (1)").GetComponent<Text>().text = "Challenge failure won't bring punishment";
            normalTiaozhanBg.Find("TextTips").GetComponent<Text>().text = "Challenge Success";
            normalTiaozhanBg.Find("TextLv").GetComponent<Text>().text = "Free Reward Challenge";
            normalTiaozhanBg.Find("Image/Text (1)").GetComponent<Text>().text = "Coins Rewards";
            normalTiaozhanBg.Find("Image/CoinText").GetComponent<Text>().text = "Win Abundant Coins";
        }

        // With no entries left, the Go button is disabled. This method has no branch that enables
        // it again.
        if (PlayerPrefs.GetInt("tzTimes") == 0)
        {
            normalTiaozhanBg.Find("BtnGo").GetComponent<Button>().interactable = false;
        }

        normalTiaozhanBg.localScale = Vector3.zero;
        normalTiaozhanBg.gameObject.SetActive(true);
        normalTiaozhanBg.DOScale(1, 0.3f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// 弹出解锁精灵
    /// </summary>
    public void ShowUnlockSprite()
    {
        // Only rescales and shows the dialog; its content comes from the prefab.
        dialogPanel.gameObject.SetActive(true);
      
        foreach (Transform t in dialogPanel)
        {
            t.gameObject.SetActive(false);
        }

        unlockSpriteBg.localScale = Vector3.zero;
        unlockSpriteBg.gameObject.SetActive(true);
        unlockSpriteBg.DOScale(1, 0.3f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// 弹出双倍金币buff
    /// </summary>
    public void ShowBuffDoublecoin()
    {
        dialogPanel.gameObject.SetActive(true);
      
        foreach (Transform t in dialogPanel)
        {
            t.gameObject.SetActive(false);
        }

        if (Util.SystemLanguage() == false)
        {
            buffDoubleCoinBg.Find("TextLv").GetComponent<Text>().text = "Double Price";
            buffDoubleCoinBg.Find("TextTips").GetComponent<Text>().text = "Double Price For 10 Minutes";
            buffDoubleCoinBg.Find("BtnWatchVideo/Text").GetComponent<Text>().text = "+10Min";
        }

        buffDoubleCoinBg.localScale = Vector3.zero;
        buffDoubleCoinBg.gameObject.SetActive(true);
        buffDoubleCoinBg.DOScale(1, 0.3f).SetEase(Ease.OutBack);



        // The countdown starts only if stored buff seconds remain. It is started by name so
        // CloseDialogPanel can stop it by the same name.
        if (PlayerPrefs.GetInt("coinsecond", 0) > 0)
        {
            StartCoroutine("CountDownCoin");

        }
    }

    /// <summary>
    /// Grants the double-coin buff. Players with the removeads flag get 10 minutes at once; other
    /// players go through an ad or, with no network, the no-connection dialog.
    /// </summary>
    public void BuffDoubleCoinWatch()
    {
        SoundManager.Instance.PlaySound((int)SoundManager.Sound.button);
        
        if (PlayerPrefs.GetInt("removeads", 0) == 1)
        {
            // Sets the buff state flag and adds 600 seconds to any time already stored. For
            // example, 120 s left becomes 720 s.
            PlayerPrefs.SetInt("coinstate", 1);
            int secondInt = PlayerPrefs.GetInt("coinsecond", 0);
            secondInt += 600;
            PlayerPrefs.SetInt("coinsecond", secondInt);
            buffDoubleCoinBg.gameObject.SetActive(false);
            // The dialog is already inactive when CloseDialogPanel runs, but its BtnClose
            // transform can still be tweened before the root is hidden.
            CloseDialogPanel(buffDoubleCoinBg.gameObject);

            SoundManager.Instance.PlaySound(21);
            return;
        }


        // Stores which reward the next ad belongs to under the scene key, before the ad is
        // requested.
        PlayerPrefs.SetString("scene", "buffdoublecoinscene");

            // Only NotReachable counts as offline; any carrier or local network reachability tries
            // the ad.
            if(Application.internetReachability !=  NetworkReachability.NotReachable)
            {
            ShowAdManager.Instance.ShowAd();
            }else{
                
                print("弹出无网络对话框");
                if(Util.SystemLanguage() == false)
                {
                    noconnectDialog.transform.Find("NoNetBg/Text").GetComponent<Text>().text = "Network error";
                    noconnectDialog.transform.Find("NoNetBg/Text (1)").GetComponent<Text>().text = "Advertising load failed.Please try again later.";
                    noconnectDialog.transform.Find("NoNetBg/Text (2)").GetComponent<Text>().text = "Tips: Check whether the network is connected properly";
                    noconnectDialog.transform.Find("NoNetBg/BtnGo/Text").GetComponent<Text>().text = "OK";
                }
                noconnectDialog.gameObject.SetActive(true);
                noconnectDialog.GetChild(0).DOScale(1, 0.2f).SetEase(Ease.OutBack);
            }

    }

    /// <summary>
    /// Same flow as BuffDoubleCoinWatch but for double profit, using the profitstate and
    /// profitsecond keys and buffDoubleprofitscene's own scene value.
    /// </summary>
    public void BuffDoubleProfitWatch()
    {
        SoundManager.Instance.PlaySound((int)SoundManager.Sound.button);
        

        if (PlayerPrefs.GetInt("removeads", 0) == 1)
        {
            buffDoubleProfitBg.gameObject.SetActive(false);
            PlayerPrefs.SetInt("profitstate", 1);
            int secondInt = PlayerPrefs.GetInt("profitsecond", 0);
            secondInt += 600;
            PlayerPrefs.SetInt("profitsecond", secondInt);
            CloseDialogPanel(buffDoubleProfitBg.gameObject);

            SoundManager.Instance.PlaySound(21);
            return;
        }

        
        PlayerPrefs.SetString("scene", "buffdoubleshouyiscene");

            if(Application.internetReachability !=  NetworkReachability.NotReachable)
            {
            ShowAdManager.Instance.ShowAd();
            }else{
                
                print("弹出无网络对话框");
                if(Util.SystemLanguage() == false)
                {
                    noconnectDialog.transform.Find("NoNetBg/Text").GetComponent<Text>().text = "Network error";
                    noconnectDialog.transform.Find("NoNetBg/Text (1)").GetComponent<Text>().text = "Advertising load failed.Please try again later.";
                    noconnectDialog.transform.Find("NoNetBg/Text (2)").GetComponent<Text>().text = "Tips: Check whether the network is connected properly";
                    noconnectDialog.transform.Find("NoNetBg/BtnGo/Text").GetComponent<Text>().text = "OK";
                }
                noconnectDialog.gameObject.SetActive(true);
                noconnectDialog.GetChild(0).DOScale(1, 0.2f).SetEase(Ease.OutBack);
            }
         
    }

    /// <summary>
    /// 弹出双倍收益buff
    /// </summary>
    public void ShowBuffDoubleprofit()
    {
        dialogPanel.gameObject.SetActive(true);
      
        foreach (Transform t in dialogPanel)
        {
            t.gameObject.SetActive(false);
        }

        if (Util.SystemLanguage() == false)
        {
            buffDoubleProfitBg.Find("TextLv").GetComponent<Text>().text = "Double Harvest";
            buffDoubleProfitBg.Find("TextTips").GetComponent<Text>().text = "Double Harvest For 10 Minutes!";
            buffDoubleProfitBg.Find("BtnWatchVideo/Text").GetComponent<Text>().text = "+10Min";
        }

        buffDoubleProfitBg.localScale = Vector3.zero;
        buffDoubleProfitBg.gameObject.SetActive(true);
        buffDoubleProfitBg.DOScale(1, 0.3f).SetEase(Ease.OutBack);

      

        // Starts the profit countdown by name only when stored seconds remain, matching the
        // StopCoroutine call in CloseDialogPanel.
        if (PlayerPrefs.GetInt("profitsecond", 0) > 0)
        {
            StartCoroutine("CountDownProfit");

        }
    }

    /// <summary>
    /// Refreshes the double-coin timer label once a second from the coinsecond key. The coroutine
    /// only reads that key, so the label changes only when the stored value changes.
    /// </summary>
    IEnumerator CountDownCoin()
    {
        int nowInt = PlayerPrefs.GetInt("coinsecond", 0);
        while (nowInt > 0)
        {
            string str = "";
            print("倒计时：" + str);

            str = DateTimeUtil.ParseTimeSeconds(PlayerPrefs.GetInt("coinsecond", 0));

            buffDoubleCoinBg.Find("Image/Text").GetComponent<Text>().text = str;


            // nowInt is the stored value minus one, so the loop ends once the stored value is 1 or
            // less. At 1, the formatted time is written and then replaced by 00:00:00 in the same
            // frame.
            nowInt = PlayerPrefs.GetInt("coinsecond", 0);
            nowInt--;

            if (nowInt <= 0)
            {
                buffDoubleCoinBg.Find("Image/Text").GetComponent<Text>().text = "00:00:00";

                StopCoroutine("CountDownCoin");
            }
            // Waits one second of scaled game time between refreshes.
            yield return new WaitForSeconds(1f);
        }

    }

    /// <summary>
    /// Mirror of CountDownCoin for the profitsecond key and the double-profit dialog label.
    /// </summary>
    IEnumerator CountDownProfit()
    {
        int nowInt = PlayerPrefs.GetInt("profitsecond", 0);
        while (nowInt > 0)
        {
            string str = "";
            print("倒计时：" + str);

            str = DateTimeUtil.ParseTimeSeconds(PlayerPrefs.GetInt("profitsecond", 0));

            buffDoubleProfitBg.Find("Image/Text").GetComponent<Text>().text = str;


            nowInt = PlayerPrefs.GetInt("profitsecond", 0);
            nowInt--;

            if (nowInt <= 0)
            {
                buffDoubleProfitBg.Find("Image/Text").GetComponent<Text>().text = "00:00:00";

                StopCoroutine("CountDownProfit");
            }

            yield return new WaitForSeconds(1f);
        }
    }




    /// <summary>
    /// Requests an ad for the offline reward after a bounce. The button stays disabled until the
    /// callback either requests the ad or shows the no-connection dialog.
    /// </summary>
    public void WatchVideoGetDoubleOffLine(Transform t)
    {
        t.GetComponent<Button>().interactable = false;
        
        
        SoundManager.Instance.PlaySound((int)SoundManager.Sound.button);
        // Records the offline reward context before the bounce, so it is in place by the time the
        // ad is requested.
        PlayerPrefs.SetString("scene", "offlinescene");

        Sequence sequence = DOTween.Sequence();
        sequence.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        sequence.AppendCallback(() =>
        {
            
              if(Application.internetReachability !=  NetworkReachability.NotReachable)
            {
            ShowAdManager.Instance.ShowAd();
            }else
            {
                
                print("弹出无网络对话框");
                if (Util.SystemLanguage() == false)
                {
                    noconnectDialog.transform.Find("NoNetBg/Text").GetComponent<Text>().text = "Network error";
                    noconnectDialog.transform.Find("NoNetBg/Text (1)").GetComponent<Text>().text =
                        "Advertising load failed.Please try again later.";
                    noconnectDialog.transform.Find("NoNetBg/Text (2)").GetComponent<Text>().text =
                        "Tips: Check whether the network is connected properly";
                    noconnectDialog.transform.Find("NoNetBg/BtnGo/Text").GetComponent<Text>().text = "OK";
                }

                noconnectDialog.gameObject.SetActive(true);
                noconnectDialog.GetChild(0).DOScale(1, 0.2f).SetEase(Ease.OutBack);
            }
            t.GetComponent<Button>().interactable = true;
            
        });
    }

    /// <summary>
    /// Grants the offline reward. With a button it waits for the 0.4 s bounce first, and without
    /// one it grants immediately; both paths run the same steps.
    /// </summary>
    public void WatchVideoGetDoubleOffLineSuccess(Transform t = null)
    {
        if (t != null)
        {
            t.GetComponent<Button>().interactable = false;
            
            Sequence sequence = DOTween.Sequence();
            sequence.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
            sequence.AppendCallback(() =>
            {
            
                CloseDialogPanel(offlineBg.gameObject);
                SoundManager.Instance.PlaySound((int)ESoundType.successcoins);
                // Adds offlineTotalCoin once to totalCoin. UpgradeProgressChange then saves it,
                // but only outside challenge mode.
                GameManager.Instance.totalCoin += GameManager.Instance.offlineTotalCoin;

                print("看完视频获得双倍离线收益 ");
                UpgradeProgressChange();
                t.GetComponent<Button>().interactable = true;
            });
        }
        else
        {
            CloseDialogPanel(offlineBg.gameObject);
            SoundManager.Instance.PlaySound((int)ESoundType.successcoins);
            GameManager.Instance.totalCoin += GameManager.Instance.offlineTotalCoin;

            print("看完视频获得双倍离线收益 ");
            UpgradeProgressChange();

        }
       
    }


    /// <summary>
    /// 观看视频获得免费金币
    /// </summary>
    public void WatchVideoGetFreeCoin(Transform t)
    {
        // Disabled for the bounce and enabled again at the end of the callback, whichever branch
        // runs.
        t.GetComponent<Button>().interactable = false;
        

        SoundManager.Instance.PlaySound((int)SoundManager.Sound.button);

        Sequence sequence = DOTween.Sequence();
        sequence.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        sequence.AppendCallback(() =>
        {
            // Players with the removeads flag are paid at once without an ad.
            if (PlayerPrefs.GetInt("removeads", 0) == 1)
            {
                WatchVideoGetFreeCoinSuccess();
            }
            else
            {
            PlayerPrefs.SetString("scene", "getfreecoinscene");

                if(Application.internetReachability !=  NetworkReachability.NotReachable)
                {
                ShowAdManager.Instance.ShowAd();
                }
                else
                {
                    
                print("弹出无网络对话框");
                if(Util.SystemLanguage() == false)
                {
                    noconnectDialog.transform.Find("NoNetBg/Text").GetComponent<Text>().text = "Network error";
                    noconnectDialog.transform.Find("NoNetBg/Text (1)").GetComponent<Text>().text = "Advertising load failed.Please try again later.";
                    noconnectDialog.transform.Find("NoNetBg/Text (2)").GetComponent<Text>().text = "Tips: Check whether the network is connected properly";
                    noconnectDialog.transform.Find("NoNetBg/BtnGo/Text").GetComponent<Text>().text = "OK";
                }
                noconnectDialog.gameObject.SetActive(true);
                noconnectDialog.GetChild(0).DOScale(1, 0.2f).SetEase(Ease.OutBack);
                }
            }
            t.GetComponent<Button>().interactable = true;
            
        });
    }

    /// <summary>
    /// Pays the free-coin reward. It closes the dialog, plays the coin sound, schedules the 0.4 s
    /// delay and six sound-and-haptic pulses, then adds the coins and refreshes progress.
    /// </summary>
    public void WatchVideoGetFreeCoinSuccess()
    {
        CloseDialogPanel(coinFreeBg.gameObject);
        SoundManager.Instance.PlaySound((int)ESoundType.successcoins);
     

        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(0.4f);
        for (int i = 0; i < 6; i++)
        {
            sequence.AppendCallback(() =>
            {
                SoundManager.Instance.PlaySound(23);
                Util.Taptic(2);
            });
            sequence.AppendInterval(0.15f);
        }
       

        // Recomputes the amount with the same formula as ShowCoinFree at claim time, so a level
        // change in between changes the payout.
        int upgradeTimes = GameManager.Instance.playerLevel + PlayerPrefs.GetInt("cropLevel", 1); 
        float price = GameManager.Instance.groundList[0].transform.GetChild(0).GetChild(0).GetComponent<Crops>().outputValue * upgradeTimes * 3;

        GameManager.Instance.totalCoin += price;
        UpgradeProgressChange();
    }

    /// <summary>
    /// 跳转去奖励挑战
    /// </summary>
    public void GotoNormalTiaozhan()
    {
        // Enters the reward challenge. It reports the click, spends one entry, saves a timestamp
        // under the offline key, sets isNormalTiaozhan and reloads MainScene.
        GameObject.Find("UmengManager").GetComponent<TiantiScript>().JiangliTiaozhanClick();
        
        print("跳转去奖励挑战");
        int tzTimes = PlayerPrefs.GetInt("tzTimes");
        // The count is decreased without a lower bound here; ShowNormalTiaozhan disables the Go
        // button when it reads 0.
        tzTimes--;
        PlayerPrefs.SetInt("tzTimes", tzTimes);
        
        string stampTime = DateTimeUtil.GetTimeStamp();
        PlayerPrefs.SetString("offline", stampTime);
        
        // This flag survives the scene reload; InitText and UpgradeProgressChange check it to skip
        // normal-mode setup and leveling.
        PlayerPrefs.SetInt("isNormalTiaozhan",1);
        SceneManager.LoadScene((int)ESceneType.MainScene);
    }

    /// <summary>
    /// 跳转挑战
    /// </summary>
    public void GotoTiaozhan()
    {
        // Enters the advancement challenge. It bounces whichever button fits the current state,
        // then loads the challenge scene only if the player is at the threshold level with a full
        // bar.
        SoundManager.Instance.PlaySound((int)SoundManager.Sound.button);
        Sequence sequence = DOTween.Sequence();
        Transform goBtn = tiaozhanBg.Find("BtnGo");
        // The dialog's Go button is animated and locked only when one of the two challenge dialogs
        // is open. Otherwise the top-level challenge button is animated.
        if (goBtn && (tiaozhanBg.gameObject.activeSelf || normalTiaozhanBg.gameObject.activeSelf))
        {
            sequence.Append(goBtn.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
            goBtn.GetComponent<Button>().interactable = false;
            
            
        }
        else
        {
            sequence.Append(btnTiaozhan.transform.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        }

        sequence.AppendCallback(() =>
        {
            goBtn.GetComponent<Button>().interactable = true;

                // The threshold is (cropsType + 2) * jinjieScale - 1. For example, with cropsType
                // 1 that is 3 * 50 - 1 = 149, and the slider must also be full.
                if (GameManager.Instance.playerLevel == (PlayerPrefs.GetInt("cropsType", 0) + 2)*jinjieScale - 1
                    && upgradeProgress.value == upgradeProgress.maxValue)
                {
                    GameObject.Find("UmengManager").GetComponent<TiantiScript>().TiaozhanClick();
                    
                    print("跳转去挑战");
                    // Saves the time under the offline key before leaving, then sets isTiaozhan so
                    // the reloaded scene starts in challenge mode.
                    string stampTime = DateTimeUtil.GetTimeStamp();
                    PlayerPrefs.SetString("offline", stampTime);
                    PlayerPrefs.SetInt("isTiaozhan", 1);
                    SceneManager.LoadScene((int)ESceneType.MainScene);
                }
            });
    }

    /// <summary>
    /// 是否是iphone x
    /// </summary>
    /// <returns></returns>
    public bool IsIphoneX()
    {
        // Returns true only for the five listed SystemInfo.deviceModel identifiers; any other
        // model string gives false.
        string phoneModel = SystemInfo.deviceModel;
        return phoneModel.Equals("iPhone10,3") || phoneModel.Equals("iPhone10,6") ||
               phoneModel.Equals("iPhone11,8") || phoneModel.Equals("iPhone11,2") ||
               phoneModel.Equals("iPhone11,6");
    }
    /// <summary>
    /// Sets up the screen. It moves the status bar down on the listed models, fills the level and
    /// coin text, shows the side bonus buttons, initializes the upgrade cards outside challenge
    /// mode, and fills the next-crop card and unlock text.
    /// </summary>
    public void InitText()
    {
        if (IsIphoneX())
        {
            // DOAnchorPosY with duration 0 places the bar at y = -150 right away rather than
            // animating it.
            textPlayerLevel.transform.parent.GetComponent<RectTransform>().DOAnchorPosY(-150,0);
        }
        SetPlayerText();
        ShowSpriteIcon();
        // The upgrade cards are initialized only when neither challenge flag is set.
        if (PlayerPrefs.GetInt("isTiaozhan", 0) == 0 && PlayerPrefs.GetInt("isNormalTiaozhan", 0) == 0)
        {
            cropUpgradeCard.GetComponent<CropUpgradeCard>().Init();
            propGrowthCycle.GetComponent<PropUpgradeCrad>().InitGrowthCycle();
            moreOutputValueSpriteCard.GetComponent<PropUpgradeCrad>().InitMoveSpeed();
            doubleOutputValueSpriteCard.GetComponent<PropUpgradeCrad>().InitMoveSpeed();
        }

        if (Util.SystemLanguage() == false)
        {
            shopBtn.Find("Text").GetComponent<Text>().text = "Shop";
            shopBtn.Find("Text (1)").GetComponent<Text>().text = "More Tools";
            shopBtn.Find("Image (1)/Text").GetComponent<Text>().text = "GO!";
        }

        //显示下一个作物
        int unlockCropsIndex = PlayerPrefs.GetInt("cropsType", 0) + 1;
        // When the current crop is the last prefab, there is no next crop to preview. For example,
        // with 4 prefabs and cropsType 3 the index is 4, so the card is hidden.
        if (unlockCropsIndex == GameManager.Instance.cropsPrefabs.Length)  //使用最后一个作物时不显示：下一个作物是：
        {
            nextCrop.gameObject.SetActive(false);
        }
        else
        {
            nextCrop.Find("TitleText").GetComponent<Text>().text = GameManager.Instance.cropsPrefabs[unlockCropsIndex].GetComponent<CropsParent>().cropsName;
            // The unlock level is (1 + index) * jinjieScale. With index 2 that is 150, one level
            // above the challenge threshold of 149.
            nextCrop.Find("UnlockText").GetComponent<Text>().text =
                "等级" + (1 + unlockCropsIndex)*jinjieScale;
            nextCrop.Find("Icon").GetComponent<Image>().sprite = GameManager.Instance.cropsPrefabs[unlockCropsIndex].GetComponent<Image>().sprite;

            if (Util.SystemLanguage() == false)
            {
                nextCrop.Find("TitleText").GetComponent<Text>().text =
                    GameManager.Instance.cropsPrefabs[unlockCropsIndex].GetComponent<CropsParent>().enName;
                nextCrop.Find("UnlockText").GetComponent<Text>().text = "Lv" + (1 + unlockCropsIndex)*jinjieScale;
                nextCrop.Find("Text").GetComponent<Text>().text = "New crop";
            }
        }
       
        //展示解锁进度
        if (unlockCropsIndex < GameManager.Instance.cropsPrefabs.Length && GameManager.Instance.playerLevel < (1 + unlockCropsIndex)*jinjieScale - 1)
        {
            // Shown only while a next crop exists and the player is below the challenge threshold.
            // For example, with index 1, levels 0 to 98 show it.
            textCrops.gameObject.SetActive(true);
            string text = "等级" + (1 + unlockCropsIndex)*jinjieScale+"n" +
                          GameManager.Instance.cropsPrefabs[unlockCropsIndex].GetComponent<CropsParent>().cropsName;
            // The Chinese text uses the letter n as a line-break marker, and Replace swaps every n
            // in the whole string.
            text = text.Replace('n', '\n');
            textCrops.text = text;

            if (Util.SystemLanguage() == false)
            {
                // '*' marks the English break because an English crop name may contain 'n'.
                text = "Lv" + (1 + unlockCropsIndex)*jinjieScale+"*" +
                       GameManager.Instance.cropsPrefabs[unlockCropsIndex].GetComponent<CropsParent>().enName;
                text = text.Replace('*', '\n');
                textCrops.text = text;
            }


            if (PlayerPrefs.GetInt("cropsType", 0) == GameManager.Instance.cropsPrefabs.Length)
            {
                string haveUnlockAllText = "全已n解锁";
                haveUnlockAllText = haveUnlockAllText.Replace('n', '\n');
                if (Util.SystemLanguage() == false)
                {
                    haveUnlockAllText = "All Is .Unlock";
                    haveUnlockAllText = haveUnlockAllText.Replace('.', '\n');
                }   

                textCrops.text = haveUnlockAllText;
            }

         
        }
    }

    /// <summary>
    /// 显示可拥有的精灵图标
    /// </summary>
    public void ShowSpriteIcon()
    {
        // Each side button is shown when its flag is 1. This method has no branch that hides a
        // button.
        if (PlayerPrefs.GetInt("offlinelocked", 0) == 1)
        {
            sidePanel.transform.Find("ButtonRed").gameObject.SetActive(true);
        }
        if (PlayerPrefs.GetInt("moreoutputlocked", 0) == 1)
        {
            sidePanel.transform.Find("ButtonGreen").gameObject.SetActive(true);
        }
        if (PlayerPrefs.GetInt("doubleoutputlocked", 0) == 1)
        {
            sidePanel.transform.Find("ButtonYellow").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 显示精灵信息
    /// </summary>
    public void ShowSpriteInfo(Transform t)
    {
        // Shows the helper bonus panel after a bounce. It clears the marker images on the first
        // three side-panel children, then writes each bonus percent and lights one level pip per
        // level.
        if (Util.SystemLanguage() == false)
        {
            sidePanel.transform.Find("SpritePanel/SpriteBg/TextLv").GetComponent<Text>().text = "Good Sense & Ability";
            sidePanel.transform.Find("SpritePanel/SpriteBg/BtnGo/Text").GetComponent<Text>().text ="OK";
        }

        SoundManager.Instance.PlaySound((int)SoundManager.Sound.button);
        Sequence sequence = DOTween.Sequence();
        sequence.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        sequence.AppendCallback(() =>
        {
            // Assumes the side panel has at least three children, each with a child named Image.
            for (int i = 0; i < 3; i++)
            {
                sidePanel.transform.GetChild(i).Find("Image").gameObject.SetActive(false);
            }

            if (PlayerPrefs.GetInt("offlinesensibility", 1) == 0)
            {
                redText.text = "未拥有";
            }
            else
            {
                // The bonus is 6 + (level - 1) * 8 percent. For example, level 1 gives 6% and
                // level 3 gives 22%.
                redText.text = "离线收益+" + (6 + (PlayerPrefs.GetInt("offlinesensibility", 1) - 1) * 8) + "%";
                if (Util.SystemLanguage() == false)
                {
                    redText.text = "Offline reward+" + (6 + (PlayerPrefs.GetInt("offlinesensibility", 1) - 1) * 8) + "%";
                }

                // Turns on the first children of redT, one per level, so redT needs at least as
                // many children as the highest level.
                for (int i = 0; i < PlayerPrefs.GetInt("offlinesensibility", 1); i++)
                {
                    redT.GetChild(i).gameObject.SetActive(true);
                }
            }

            if (PlayerPrefs.GetInt("moreoutputsensibility", 1) == 0)
            {
                greenText.text = "未拥有";
            }
            else
            {
                greenText.text = "出售价格+" + (6 + (PlayerPrefs.GetInt("moreoutputsensibility", 1) - 1) * 8) + "%";
                if (Util.SystemLanguage() == false)
                {
                    greenText.text = "Crops price+" + (6 + (PlayerPrefs.GetInt("moreoutputsensibility", 1) - 1) * 8) + "%";
                }

                for (int i = 0; i < PlayerPrefs.GetInt("moreoutputsensibility", 1); i++)
                {
                    greenT.GetChild(i).gameObject.SetActive(true);
                }
            }

            if (PlayerPrefs.GetInt("doubleoutputsensibility", 1) == 0)
            {
                yellowText.text = "未拥有";
            }
            else
            {
                yellowText.text = "双倍采集概率+" + (6 + (PlayerPrefs.GetInt("doubleoutputsensibility", 1) - 1) * 8) + "%";
                if (Util.SystemLanguage() == false)
                {
                    yellowText.text = "Double pick+" + (6 + (PlayerPrefs.GetInt("doubleoutputsensibility", 1) - 1) * 8) +
                                      "%";
                }

                for (int i = 0; i < PlayerPrefs.GetInt("doubleoutputsensibility", 1); i++)
                {
                    yellowT.GetChild(i).gameObject.SetActive(true);
                }
            }

            sidePanel.transform.Find("SpritePanel").gameObject.SetActive(true);
            sidePanel.transform.Find("SpritePanel/SpriteBg").localScale = Vector3.zero;
            sidePanel.transform.Find("SpritePanel/SpriteBg").DOScale(1, 0.2f).SetEase(Ease.OutBack);
            SoundManager.Instance.PlaySound(13);
        });
    }

    /// <summary>
    /// 关闭精灵信息
    /// </summary>
    public void CloseSpriteInfo(Transform t)
    {
        // Hides the sprite panel after the button bounce; the panel's scale is reset by
        // ShowSpriteInfo on the next opening.
        SoundManager.Instance.PlaySound((int)SoundManager.Sound.button);

        Sequence sequence = DOTween.Sequence();
        sequence.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        sequence.AppendCallback(() =>
        {
            sidePanel.transform.Find("SpritePanel").gameObject.SetActive(false);
        });
    }


    /// <summary>
    /// Refreshes the status bar. The level comes from PlayerPrefs while coins come from
    /// GameManager, so callers that change the level must save it first, as UpgradeProgressChange
    /// does.
    /// </summary>
    public void SetPlayerText()
    {
        textPlayerLevel.text = "等级" + PlayerPrefs.GetInt("playerLevel", 1);
        if (Util.SystemLanguage() == false)
        {
            textPlayerLevel.text = "Lv "+ PlayerPrefs.GetInt("playerLevel", 1);
        }
        textTotalCoin.text = Util.Decimal2String((decimal)GameManager.Instance.totalCoin,true);
        textProgress.text = Util.Decimal2String((decimal)GameManager.Instance.currLevelCoin,true) +" / "+ Util.Decimal2String((decimal)GameManager.Instance.nextLevelNeedCoin,true);
        // maxValue is set before value because Slider clamps value into its range. Setting value
        // first against a smaller old maximum would cut it short.
        upgradeProgress.maxValue = GameManager.Instance.nextLevelNeedCoin;
        upgradeProgress.value = GameManager.Instance.currLevelCoin;
    }

    public void UpgradeProgressChange()
    {
        // Runs after coins change, and does nothing in challenge mode. At the threshold level with
        // a full bar and another crop left, it offers the challenge once. Otherwise it levels up
        // at most once, then saves level and coins and refreshes the bar.
        if (PlayerPrefs.GetInt("isTiaozhan", 0) == 0 && PlayerPrefs.GetInt("isNormalTiaozhan", 0) == 0)
        {
            //进度条满且作物未全部解锁时
            if (GameManager.Instance.playerLevel == (PlayerPrefs.GetInt("cropsType", 0) + 2) *jinjieScale- 1
                && upgradeProgress.value == upgradeProgress.maxValue
                && PlayerPrefs.GetInt("cropsType", 0) + 1 < GameManager.Instance.cropsPrefabs.Length)
            {
                // isShowBoss keeps the label setup and the endless wobble tween from stacking.
                // Nothing in this class clears it, so this block runs at most once per component
                // lifetime.
                if (!isShowBoss)
                {
                    string text = "等级" + (GameManager.Instance.playerLevel + 1)+"n进阶挑战";
                    text = text.Replace('n', '\n');
                    btnTiaozhan.transform.Find("Text").GetComponent<Text>().text = text;

                    if (Util.SystemLanguage() == false)
                    {
                        text = "Lv" + (GameManager.Instance.playerLevel + 1)+"*Challenge";
                        text = text.Replace('*', '\n');
                        btnTiaozhan.transform.Find("Text").GetComponent<Text>().text = text;
                    }


                    btnTiaozhan.SetActive(true);

                    // SetLoops(-1) repeats the punch rotation forever, which is why it must not be
                    // started again on later calls.
                    btnTiaozhan.transform.DOPunchRotation(Vector3.forward * 6, 0.9f, 2, 1).SetLoops(-1, LoopType.Yoyo);

                    textCrops.gameObject.SetActive(false);
                    print("弹出进阶挑战");
                    isShowBoss = true;
                    int cropType = PlayerPrefs.GetInt("cropsType", 0) + 1;
                    tiaozhanBg.Find("TextLv").GetComponent<Text>().text = "Lv" + (1 + cropType)*jinjieScale + "进阶挑战";
                    // cropType is the next crop index, cropsType + 1. The condition above checks
                    // that it is below cropsPrefabs.Length, so the lookup stays in range.
                    tiaozhanBg.Find("Crops/TextCrops").GetComponent<Text>().text = GameManager.Instance.cropsPrefabs[cropType].GetComponent<CropsParent>().cropsName;
                    tiaozhanBg.Find("Crops/Icon").GetComponent<Image>().sprite = nextCrop.Find("Icon").GetComponent<Image>().sprite;

                    if (Util.SystemLanguage() == false)
                    {
                        tiaozhanBg.Find("TextLv").GetComponent<Text>().text = "Lv" + (1 + cropType)*jinjieScale+ " Challenge";
                        tiaozhanBg.Find("TextTips").GetComponent<Text>().text = "30 Seconds Advanced Challenge Rewards:";
                        tiaozhanBg.Find("Text").GetComponent<Text>().text = "Challenge fail without punishment";
                        tiaozhanBg.Find("BtnGo/Text").GetComponent<Text>().text = "FIGHT";
                        tiaozhanBg.Find("Crops/Text").GetComponent<Text>().text = "New crops";
                        tiaozhanBg.Find("Crops/TextCrops").GetComponent<Text>().text =
                            GameManager.Instance.cropsPrefabs[cropType].GetComponent<CropsParent>().enName;
                        tiaozhanBg.Find("Crops/TextOther").GetComponent<Text>().text = "Higher selling price";
                        tiaozhanBg.Find("SpriteObj/Text").GetComponent<Text>().text = "Increased likeability";
                        tiaozhanBg.Find("SpriteObj/Text (1)").GetComponent<Text>().text = "Enhance All Effect";
                    }

                    // A cleared tzfail flag opens the challenge dialog. A set flag means a failed
                    // challenge, so the flag is reset and the free-coin dialog is shown instead,
                    // with its scene key set to failscene.
                    if (PlayerPrefs.GetInt("tzfail", 0) == 0)
                    {
                        ShowTiaozhan();
                    }
                    else
                    {
                        PlayerPrefs.SetInt("tzfail", 0);
                        PlayerPrefs.SetString("scene", "failscene");
                        
                        coinFreeBg.Find("TextTitle").GetComponent<Text>().text = "金币奖励";
                        if (Util.SystemLanguage() == false)
                        {
                            coinFreeBg.Find("TextTitle").GetComponent<Text>().text = "Gold Coin Award";
                            coinFreeBg.Find("Image/Text (1)").GetComponent<Text>().text = "Gold Coin Award";
                            coinFreeBg.Find("TextTips").GetComponent<Text>().text = "Watch a video to get more gold coins.";
                            coinFreeBg.Find("BtnWatchVideo/Text").GetComponent<Text>().text = "OK";
                        }
                        
                        ShowCoinFree();
                    }
                }
            }
            else
            {
               
                btnTiaozhan.transform.Find("Text").GetComponent<Text>().text = "";
                btnTiaozhan.SetActive(false);
                textCrops.gameObject.SetActive(true);
          
                // Levels up at most once per call and carries the surplus. For example, 150 coins
                // against a need of 100 becomes the next level with 50, and SetPlayerText later
                // moves the bar from 0 to 50.
                if (GameManager.Instance.currLevelCoin >= GameManager.Instance.nextLevelNeedCoin)
                {
                    GameManager.Instance.playerLevel++;
                    GameManager.Instance.currLevelCoin = GameManager.Instance.currLevelCoin -
                                                         GameManager.Instance.nextLevelNeedCoin;
                    upgradeProgress.value = 0;
                }
                // The need is recomputed from the possibly raised level even when no level-up
                // happened, keeping the slider maximum in step.
                GameManager.Instance.nextLevelNeedCoin = Util.PlayerNextLevelNeedCoin(GameManager.Instance.playerLevel);
                upgradeProgress.maxValue = GameManager.Instance.nextLevelNeedCoin;
            }

            // Saving here, before SetPlayerText, is what lets the label, which reads playerLevel
            // from PlayerPrefs, show the new level.
            PlayerPrefs.SetInt("playerLevel", GameManager.Instance.playerLevel);
            PlayerPrefs.SetFloat("totalCoin", GameManager.Instance.totalCoin);
            PlayerPrefs.SetFloat("currCoin", GameManager.Instance.currLevelCoin);

            SetPlayerText();
        }
       
    }

    #region Setting

    /// <summary>
    /// PlayerPrefs key names for the volumes. The sound key selects the branches in InitSetting and
    /// SoundClick; no method in this class writes either key.
    /// </summary>
    private string musicVolumePrefs = "MusicVolume";
    private string soundVolumePrefs = "SoundVolume";

    /// <summary>
    /// Opens settings. It sets the English labels when needed, bounces btnMenu, then activates the
    /// panel, places the toggle knobs and slides the first child in to local x = 0.
    /// </summary>
    public void ShowSetting()
    {
        if (Util.SystemLanguage() == false)
        {
            settingPanel.Find("Bg/TitleText").GetComponent<Text>().text = "Setting";
            settingPanel.Find("Bg/SoundRoot/Text").GetComponent<Text>().text = "Sound";
            settingPanel.Find("Bg/SoundRoot/SoundToggle/On/Text").GetComponent<Text>().text = "On";
            settingPanel.Find("Bg/SoundRoot/SoundToggle/Off/Text").GetComponent<Text>().text = "Off";
            settingPanel.Find("Bg/VibateRoot/Text").GetComponent<Text>().text = "Vibration";
            settingPanel.Find("Bg/VibateRoot/VibateToggle/On/Text").GetComponent<Text>().text = "On";
            settingPanel.Find("Bg/VibateRoot/VibateToggle/Off/Text").GetComponent<Text>().text = "Off";
            settingPanel.Find("Bg/BtnPolicy/Text").GetComponent<Text>().text = "Privacy Policy";
            settingPanel.Find("Bg/TextLangure").GetComponent<Text>().text = "English";
            // The restore button may be absent from the panel, so its label is set only when Find
            // returns it.
            if (settingPanel.Find("Bg/BtnRestore/Text"))
            {
                settingPanel.Find("Bg/BtnRestore/Text").GetComponent<Text>().text = "RESTORE";
            }
        }

        SoundManager.Instance.PlaySound(13);
        Sequence sequence = DOTween.Sequence();
        sequence.Append(btnMenu.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        sequence.AppendCallback(() =>
        {
            settingPanel.gameObject.SetActive(true);
          
            InitSetting();
            settingPanel.GetChild(0).DOLocalMoveX(0, 0.3f).SetEase(Ease.OutBack);
        });
    }

    /// <summary>
    /// Same slide-out as SettingPanelClickClose, preceded by a 0.4 s bounce of the tapped close
    /// button.
    /// </summary>
    public void CloseSetting(GameObject closebtn)
    {
        SoundManager.Instance.PlaySound((int)SoundManager.Sound.button);
        Sequence sequence = DOTween.Sequence();
        sequence.Append(closebtn.transform.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        sequence.AppendCallback(() =>
        {
            Transform t = settingPanel.GetChild(0);
            DOTween.Sequence().Append(t.DOLocalMoveX(-1000, 0.3f).SetEase(Ease.InBack)).AppendCallback(() =>
            {
                settingPanel.gameObject.SetActive(false);
            });
        });
    }


    /// <summary>
    /// Places each toggle knob at x = 33, the on side, when its stored setting is on. Missing keys
    /// default to on. Off settings leave the knob where it already is.
    /// </summary>
    public void InitSetting()
    {
        float musicVolume = PlayerPrefs.GetFloat(musicVolumePrefs);
        float soundVolume = PlayerPrefs.GetFloat(soundVolumePrefs);


        if (PlayerPrefs.GetFloat(soundVolumePrefs, 1) == 1)
        {
            soundBtn.Find("Pick").DOLocalMoveX(33, 0);
        }

        if (PlayerPrefs.GetInt("vibate", 1) == 1)
        {
            vibateBtn.Find("Pick").DOLocalMoveX(33, 0);
        }
    }

    /// <summary>
    /// Toggle roots whose child named Pick slides between x = -33 for off and 33 for on.
    /// </summary>
    public Transform soundBtn;
    public Transform vibateBtn;

    public void SoundClick()
    {
        SoundManager.Instance.PlaySound((int)SoundManager.Sound.button);
        
        // The branch follows the stored sound volume. This method mutes or restores through
        // SoundManager and the BgMusic AudioSource, and it does not write the key itself.
        if (PlayerPrefs.GetFloat(soundVolumePrefs, 1) == 1)
        {
            SoundManager.Instance.ChangeMusicVolume(0);
            SoundManager.Instance.ChangeSoundVolume(0);
            GameObject.Find("BgMusic").GetComponent<AudioSource>().volume = 0;
            soundBtn.Find("Pick").DOLocalMoveX(-33, 0.3f);
        }
        else
        {
            SoundManager.Instance.ChangeMusicVolume(0.5f);
            SoundManager.Instance.ChangeSoundVolume(1);
            // Play is called before setting the volume to 0.5, so the background music is playing
            // when the volume comes back.
            GameObject.Find("BgMusic").GetComponent<AudioSource>().Play();
            GameObject.Find("BgMusic").GetComponent<AudioSource>().volume = 0.5f;
            soundBtn.Find("Pick").DOLocalMoveX(33, 0.3f);
        }
    }

    /// <summary>
    /// Flips the vibate key between 1 and 0 and slides the knob to match. The key is written here,
    /// unlike the sound setting.
    /// </summary>
    public void VibateClick()
    {
        SoundManager.Instance.PlaySound((int)SoundManager.Sound.button);
        if (PlayerPrefs.GetInt("vibate", 1) == 1)
        {
            vibateBtn.Find("Pick").DOLocalMoveX(-33, 0.3f);
            PlayerPrefs.SetInt("vibate", 0);
        }
        else
        {
            vibateBtn.Find("Pick").DOLocalMoveX(33, 0.3f);
            PlayerPrefs.SetInt("vibate", 1);
            // A short haptic pulse confirms vibration was turned on; turning it off gives none.
            Util.Taptic(1);
        }
    }


    public Transform btnMenu;

    /// <summary>
    /// Level pip containers for the three helper bonuses. ShowSpriteInfo activates their children
    /// by index, one per level.
    /// </summary>
    public Transform redT;
    public Transform greenT;
    public Transform yellowT;

    public Text redText;
    public Text greenText;
    public Text yellowText;

    /// <summary>
    /// Bounces the tapped button, then opens the privacy policy page in the system browser through
    /// Application.OpenURL.
    /// </summary>
    public void GotoURL(Transform t)
    {
        SoundManager.Instance.PlaySound((int)SoundManager.Sound.button);
        Sequence sequence = DOTween.Sequence();
        sequence.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        sequence.AppendCallback(() =>
        {
            Application.OpenURL("http://valrorogames.example/PrivacyPolicy_cn.html");
        });
    }

    #endregion

    public void CloseNoConnect(Transform t)
    {
        SoundManager.Instance.PlaySound((int)SoundManager.Sound.button);

        Sequence sequence = DOTween.Sequence();
        sequence.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        sequence.AppendCallback(() =>
        {
            // Resetting the child scale to zero before hiding the dialog makes the next DOScale to
            // 1 play the full grow animation.
            noconnectDialog.GetChild(0).localScale = Vector3.zero;
            noconnectDialog.gameObject.SetActive(false);
        });
    }
}
