/*
 * Runs the crop challenge screen in two modes: a timed reward challenge and a timed advanced
 * challenge. Each mode is started by InitNormalTiaozhan or InitTiaozhan, which set the slider
 * ranges and subscribe to the CountTime coroutine. When CountTime finishes, the subscription
 * judges success from the upgrade slider and opens the matching result panel. The panel buttons
 * then write reward, level or failure state to PlayerPrefs and reload the main scene. The
 * isTiaozhan and isNormalTiaozhan keys pick the timer length and loop rules inside CountTime, and
 * jinjieSuccess carries the advanced result to GotoStartScene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TiaozhanCanvas : MonoBehaviour
{
    /// <summary>
    /// Wall-clock end and start of the running challenge, set in CountTime once the 3-2-1 count is
    /// over.
    /// </summary>
    DateTime dstTime;
    DateTime nowTime;
    public GameObject topPanel;
    public Slider upgradeProgress;
    public Text textProgress;
    public Slider timeProgress;
    public GameObject successPanel;
    public GameObject failPanel;
    public GameObject textTips;
    public ToggleGroup spriteToggleGroup;
    public GameObject textCurrLv;
    public GameObject textNextLv;

    public GameObject normalSuccessPanel;
    public GameObject normalFialPanel;
    public Text normalFialCoinText;
    public Text normalSuccessCoinText;
    public Transform noconnectDialog;

    /// <summary>
    /// Set by the advanced challenge's result callback and read by GotoStartScene to decide between
    /// levelling up and marking a failure.
    /// </summary>
    bool jinjieSuccess;
    bool jlSuccess;

    public Text redText;
    public Text greenText;
    public Text yellowText;

    /// <summary>
    /// Each of these holds one level pip per child. Its parent carries the Toggle and the Icon,
    /// Background, Label and FullText children that InitSpriteInfo edits.
    /// </summary>
    public Transform redT;
    public Transform greenT;
    public Transform yellowT;

    /// <summary>
    /// Both Init methods set this to true right after subscribing to the countdown, so it is
    /// already true during the 3-2-1 count. It goes back to false when the result callback runs.
    /// </summary>
    public bool canPlay = false;//能点

    public Text countText;

    /// <summary>
    /// Unity's Slider clamps value to maxValue, so the equality test passes once currLevelCoin
    /// reaches or passes the target. At that point the label is pinned to "100%".
    /// </summary>
    public void UpgradeProgressChange()
    {
        if (upgradeProgress.value == upgradeProgress.maxValue)
        {
            SetText();
            textProgress.text = "100%";
            this.StopCoroutine("CountDown");
            return;
        }
        SetText();
    }

    public void SetText()
    {
        // The value is refreshed from GameManager.Instance.currLevelCoin before the percentage is
        // computed.
        upgradeProgress.value = GameManager.Instance.currLevelCoin;
        // For example, a value of 650 against a maxValue of 1300 gives 50 and shows "50.00%".
        textProgress.text = (upgradeProgress.value / upgradeProgress.maxValue * 100).ToString("F2") + "%";
    }

    /// <summary>
    /// On the device models listed below, the top panel is moved to anchored Y -200 at once
    /// (duration 0). Other devices leave it where it is.
    /// </summary>
    void SetTopPanel()
    {
        string deviceType = SystemInfo.deviceModel;
        if (deviceType.Equals("iPhone10,3")
            || deviceType.Equals("iPhone10,6")
            || deviceType.Equals("iPhone11,8")
            || deviceType.Equals("iPhone11,2")
            || deviceType.Equals("iPhone11,6"))
        {
            //iphone X
            topPanel.GetComponent<RectTransform>().DOAnchorPosY(-200, 0, false);
        }
    }

    /// <summary>
    /// When Util.SystemLanguage() returns false, the Chinese labels here and in the methods below
    /// are swapped for English text.
    /// </summary>
    private void Start()
    {
        SetTopPanel();

        if (!Util.SystemLanguage())
        {
            textTips.GetComponent<Text>().text = "Slide To Start";
            topPanel.transform.Find("BtnStop/Text").GetComponent<Text>().text = "Stop";
        }

        // Observable.First completes after the first matching frame, so this handler runs only for
        // the first press. The ray is cast at Input.mousePosition.
        Observable.First(Observable.EveryUpdate(),
         _ => Input.GetMouseButtonDown(0) || (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began)) //只有按下的那一瞬间才算
         .Subscribe(_ =>
         {
             PointerEventData eventData = new PointerEventData(EventSystem.current);
             eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y); //这里因是我是测试电脑用的鼠标，所以用的鼠标的坐位置，如果是手机用input.touches[0].position吗  射线碰撞方法从摄像机发射一条射线，射线和碰撞检测的2D图像相交
             List<RaycastResult> results = new List<RaycastResult>();  //如果碰撞多个对象，这里都会返回容器中
             EventSystem.current.RaycastAll(eventData, results);  //当前射线所碰撞的对象
             // The tip is hidden once for each UI object the ray hits. When nothing is hit, the
             // tip stays visible.
             foreach (RaycastResult result in results)
             {
                 textTips.SetActive(false);
             }
         })
         .AddTo(this);
    }

    /// <summary>
    /// Sets up the 15-second reward challenge. It resets the progress slider, computes the coin
    /// target, fills the level labels and starts the countdown, whose completion decides the
    /// result.
    /// </summary>
    public void InitNormalTiaozhan()
    {
        upgradeProgress.value = 0;
        // The target grows with the player level and the crop index. At level 1 with cropsType 0
        // it is (1 + 200) * 1 * 1.3 = 261.3.
        upgradeProgress.maxValue = (Mathf.Pow(PlayerPrefs.GetInt("playerLevel", 1), 3.22f) + 200) * (PlayerPrefs.GetInt("cropsType", 0) + 1) * 1.3f;
        // Measured in milliseconds, because CountTime writes the remaining TotalMilliseconds into
        // this slider.
        timeProgress.maxValue = 15 * 1000;
        timeProgress.value = timeProgress.maxValue;
        SetText();
        textCurrLv.GetComponent<Text>().text = "等级" + GameManager.Instance.playerLevel;
        textNextLv.GetComponent<Text>().text = "等级" + (GameManager.Instance.playerLevel + 1);
        if (!Util.SystemLanguage())
        {
            textCurrLv.GetComponent<Text>().text = "Lv" + GameManager.Instance.playerLevel;
            textNextLv.GetComponent<Text>().text = "Lv" + (GameManager.Instance.playerLevel + 1);
        }
        //倒计时
        Observable.FromCoroutine(CountTime).Subscribe(x =>
        {
            // FromCoroutine emits once the CountTime enumerator has finished, so this block runs a
            // single time per challenge. It runs after the timer has expired, or at once if no
            // mode flag is set.
            canPlay = false;

            print("奖励挑战结束");
            //销毁刷出来的作物
            Destroy(GameManager.Instance.targetRoot);

            // The clamped slider makes equality mean the target was reached. Success increments
            // the jltzTimes counter and reports the next level through TiantiScript.
            if (upgradeProgress.value == upgradeProgress.maxValue)
            {
                //成功
                textTips.SetActive(false);

                PlayerPrefs.SetInt("firstTzSuccess", 1);
                //记录挑战成功 打点统计
                PlayerPrefs.SetInt("jltzTimes", PlayerPrefs.GetInt("jltzTimes", 0) + 1);
                print("奖励挑战成功");
                GameObject.Find("UmengManager").GetComponent<TiantiScript>().ArrivedLv(PlayerPrefs.GetInt("playerLevel", 1) + 1);
                jlSuccess = true;

                //已购去广告 按钮显示变化
                if (PlayerPrefs.GetInt("removeads", 0) == 1)
                {
                    // When ads have been removed, the video and plain claim buttons are hidden and
                    // only the double button remains.
                    normalSuccessPanel.transform.Find("SuccessBg/BtnWatchVideo").gameObject.SetActive(false);
                    normalSuccessPanel.transform.Find("SuccessBg/BtnGo").gameObject.SetActive(false);
                    normalSuccessPanel.transform.Find("SuccessBg/BtnDouble").gameObject.SetActive(true);
                }

                if (!Util.SystemLanguage())
                {
                    normalSuccessPanel.transform.Find("SuccessBg/TextLv").GetComponent<Text>().text = "Challenge Success";
                    normalSuccessPanel.transform.Find("SuccessBg/TextDesctiption").GetComponent<Text>().text = "You've won";
                    normalSuccessPanel.transform.Find("SuccessBg/BtnWatchVideo/Text").GetComponent<Text>().text = "X3 COINS";
                    normalSuccessPanel.transform.Find("SuccessBg/BtnDouble/Text").GetComponent<Text>().text = "CLAIM";
                    normalSuccessPanel.transform.Find("SuccessBg/BtnGo/Text").GetComponent<Text>().text = "CLAIM";
                }

                // The offered reward is half of GameManager.Instance.totalCoin. For example, 1000
                // shows 500, which OneTimeJL later adds.
                normalSuccessCoinText.text = Util.Decimal2String((decimal)(GameManager.Instance.totalCoin / 2), true);
                normalSuccessPanel.transform.Find("SuccessBg").localScale = Vector3.zero;
                normalSuccessPanel.SetActive(true);
                normalSuccessPanel.transform.Find("SuccessBg").DOScale(1, 0.3f).SetEase(Ease.OutBack);

                SoundManager.Instance.PlaySound((int)ESoundType.clickbtn3);
            }
            else
            {
                textTips.SetActive(false);

                print("奖励挑战失败");
                jlSuccess = false;

                if (!Util.SystemLanguage())
                {
                    normalFialPanel.transform.Find("FailBg/TextLv").GetComponent<Text>().text = "Challenge Failed";
                    normalFialPanel.transform.Find("FailBg/TextDesctiption").GetComponent<Text>().text = "It's a pity that you failed to challenge.";
                    normalFialPanel.transform.Find("FailBg/Text").GetComponent<Text>().text = "Upgrade your crops and try again.";
                    normalFialPanel.transform.Find("FailBg/BtnGo/Text").GetComponent<Text>().text = "GOT IT";
                }

                normalFialCoinText.text = "0";
                normalFialPanel.transform.Find("FailBg").localScale = Vector3.zero;
                normalFialPanel.SetActive(true);
                normalFialPanel.transform.Find("FailBg").DOScale(1, 0.3f).SetEase(Ease.OutBack);

                SoundManager.Instance.PlaySound((int)ESoundType.lose);
            }
        }).AddTo(this);

        // Raised only after subscribing. The callback above lowers it again when the challenge
        // ends.
        canPlay = true;

    }

    /// <summary>
    /// Sets up the 30-second advanced challenge. The steps mirror InitNormalTiaozhan, but the
    /// target is larger, and success leads either to the proficiency choice or straight to
    /// levelling up.
    /// </summary>
    public void InitTiaozhan()
    {
        upgradeProgress.value = 0;
        // At level 1 with cropsType 0 the target is (1 + 200) * 1 * 3 = 603. With cropsType 1 it
        // doubles to 1206.
        upgradeProgress.maxValue = (Mathf.Pow(PlayerPrefs.GetInt("playerLevel", 1), 3.7f) + 200) * (PlayerPrefs.GetInt("cropsType", 0) + 1) * 3;
        timeProgress.maxValue = 30 * 1000;
        timeProgress.value = timeProgress.maxValue;
        SetText();
        textCurrLv.GetComponent<Text>().text = "等级" + GameManager.Instance.playerLevel;
        textNextLv.GetComponent<Text>().text = "等级" + (GameManager.Instance.playerLevel + 1);
        if (!Util.SystemLanguage())
        {
            textCurrLv.GetComponent<Text>().text = "Lv" + GameManager.Instance.playerLevel;
            textNextLv.GetComponent<Text>().text = "Lv" + (GameManager.Instance.playerLevel + 1);
        }
        //倒计时
        Observable.FromCoroutine(CountTime).Subscribe(x =>
        {
            // CountTime ends this mode early once progress reaches the target, so the comparison
            // here uses >=.
            canPlay = false;

            print("进阶挑战结束");
            //销毁刷出来的作物
            Destroy(GameManager.Instance.targetRoot);

            if (upgradeProgress.value >= upgradeProgress.maxValue)
            {
                //挑战成功---进阶成功---显示熟练度选择界面
                print("进阶挑战成功");
                GameObject.Find("UmengManager").GetComponent<TiantiScript>().ArrivedLv(PlayerPrefs.GetInt("playerLevel", 1) + 1);
                PlayerPrefs.SetInt("getnewcrop", 1);

                jinjieSuccess = true;

                // When all three proficiency keys are already at SensibilityType.full, there is
                // nothing left to choose. The player goes straight to GotoStartScene, which levels
                // up because jinjieSuccess is true.
                if (PlayerPrefs.GetInt("offlinesensibility", 1) == (int)SensibilityType.full &&
                        PlayerPrefs.GetInt("moreoutputsensibility", 1) == (int)SensibilityType.full &&
                        PlayerPrefs.GetInt("doubleoutputsensibility", 1) == (int)SensibilityType.full)
                {
                    //下一个作物的熟练度已经跟当前作物满级，没有选择项，直接进入下一个作物
                    GotoStartScene();
                }
                else
                {
                    // Fills the proficiency options before the panel pops in from scale zero with
                    // an OutBack ease.
                    InitSpriteInfo();
                    successPanel.transform.Find("SpriteBg").localScale = Vector3.zero;
                    successPanel.SetActive(true);
                    successPanel.transform.Find("SpriteBg").DOScale(1, 0.3f).SetEase(Ease.OutBack);

                    SoundManager.Instance.PlaySound((int)ESoundType.clickbtn3);
                }
            }
            else
            {
                //挑战失败---显示失败界面
                print("进阶挑战失败");
                // Failure is reported through TiantiScript, and jinjieSuccess is cleared so that a
                // later GotoStartScene sets tzfail to 1.
                GameObject.Find("UmengManager").GetComponent<TiantiScript>().TiaozhanFail();

                jinjieSuccess = false;
                failPanel.transform.Find("FailBg").localScale = Vector3.zero;

                if (!Util.SystemLanguage())
                {
                    failPanel.transform.Find("FailBg/TextLv").GetComponent<Text>().text = "Challenge Failed";
                    failPanel.transform.Find("FailBg/TextDesctiption").GetComponent<Text>().text = "Upgrade your crops and try again.";
                    failPanel.transform.Find("FailBg/BtnGo/Text").GetComponent<Text>().text = "GOT IT";
                }

                failPanel.SetActive(true);
                failPanel.transform.Find("FailBg").DOScale(1, 0.3f).SetEase(Ease.OutBack);

                SoundManager.Instance.PlaySound((int)ESoundType.lose);
            }
        }).AddTo(this);

        canPlay = true;

    }

    /// <summary>
    /// Builds the three proficiency options from their PlayerPrefs levels. The text shows the
    /// current percentage as 6 + (level - 1) * 8. For example, level 1 shows 6% and level 3 shows
    /// 22%, each followed by "+ 8%".
    /// </summary>
    public void InitSpriteInfo()
    {
        //offlinesensibility
        redText.text = "提升至" + (6 + (PlayerPrefs.GetInt("offlinesensibility", 1) - 1) * 8) + "% + 8%";
        // Turns on the first N pips for level N. The pip container needs at least that many
        // children, or GetChild throws.
        for (int i = 0; i < PlayerPrefs.GetInt("offlinesensibility", 1); i++)
        {
            redT.GetChild(i).gameObject.SetActive(true);
        }


        //moreoutputsensibility
        greenText.text = "提升至" + (6 + (PlayerPrefs.GetInt("moreoutputsensibility", 1) - 1) * 8) + "% + 8%";
        for (int i = 0; i < PlayerPrefs.GetInt("moreoutputsensibility", 1); i++)
        {
            greenT.GetChild(i).gameObject.SetActive(true);
        }


        //doubleoutputsensibility
        yellowText.text = "提升至" + (6 + (PlayerPrefs.GetInt("doubleoutputsensibility", 1) - 1) * 8) + "% + 8%";
        for (int i = 0; i < PlayerPrefs.GetInt("doubleoutputsensibility", 1); i++)
        {
            yellowT.GetChild(i).gameObject.SetActive(true);
        }

        if (!Util.SystemLanguage())
        {
            redText.text = "Upgrade to" + (6 + (PlayerPrefs.GetInt("offlinesensibility", 1) - 1) * 8) + "% + 8%";
            greenText.text = "Upgrade to" + (6 + (PlayerPrefs.GetInt("moreoutputsensibility", 1) - 1) * 8) + "% + 8%";
            yellowText.text = "Upgrade to" + (6 + (PlayerPrefs.GetInt("doubleoutputsensibility", 1) - 1) * 8) + "% + 8%";
            successPanel.transform.Find("SpriteBg/BtnGo/Text").GetComponent<Text>().text = "UPGRADE";
            successPanel.transform.Find("SpriteBg/TextLv").GetComponent<Text>().text = "Upgrade Proficiency";

            redT.parent.Find("Label").GetComponent<Text>().text = "Offline reward";
            greenT.parent.Find("Label").GetComponent<Text>().text = "Crops price";
            yellowT.parent.Find("Label").GetComponent<Text>().text = "Double pick";
        }
        //如果熟练度已满 隐藏选项，判断能不能选
        if (PlayerPrefs.GetInt("offlinesensibility", 1) == (int)SensibilityType.full)
        {
            // A maxed option is locked. Its toggle becomes non-interactable, its icon alpha drops
            // to 125 of 255, its background is hidden and the FullText label is shown. The same
            // steps repeat for the other two options.
            redT.parent.GetComponent<Toggle>().interactable = false;
            Color32 col1 = redT.parent.Find("Icon").GetComponent<Image>().color;
            col1.a = 125;
            redT.parent.Find("Icon").GetComponent<Image>().color = col1;
            redT.parent.Find("Background").gameObject.SetActive(false);
            if (!Util.SystemLanguage())
            {
                redT.parent.Find("FullText").GetComponent<Text>().text = "Full";
            }
            redT.parent.Find("FullText").gameObject.SetActive(true);
        }

        //moreoutputsensibility
        if (PlayerPrefs.GetInt("moreoutputsensibility", 1) == (int)SensibilityType.full)
        {
            greenT.parent.GetComponent<Toggle>().interactable = false;
            Color32 col2 = greenT.parent.Find("Icon").GetComponent<Image>().color;
            col2.a = 125;
            greenT.parent.Find("Icon").GetComponent<Image>().color = col2;
            greenT.parent.Find("Background").gameObject.SetActive(false);
            if (!Util.SystemLanguage())
            {
                greenT.parent.Find("FullText").GetComponent<Text>().text = "Full";
            }
            greenT.parent.Find("FullText").gameObject.SetActive(true);
        }

        //doubleoutputsensibility
        if (PlayerPrefs.GetInt("doubleoutputsensibility", 1) == (int)SensibilityType.full)
        {
            yellowT.parent.GetComponent<Toggle>().interactable = false;
            Color32 col3 = yellowT.parent.Find("Icon").GetComponent<Image>().color;
            col3.a = 125;
            yellowT.parent.Find("Icon").GetComponent<Image>().color = col3;
            yellowT.parent.Find("Background").gameObject.SetActive(false);
            if (!Util.SystemLanguage())
            {
                yellowT.parent.Find("FullText").GetComponent<Text>().text = "Full";
            }
            yellowT.parent.Find("FullText").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Runs after the button pulse. It takes the first toggled option in spriteToggleGroup, raises
    /// that proficiency key by one and leaves via GotoStartScene.
    /// </summary>
    public void ChooseSprite(Transform t)
    {
        SoundManager.Instance.PlaySound((int)ESoundType.clickbtn);
        // Scaling to 1.1 over 0.2 s with two yoyo loops gives a 0.4 s pulse. The callback fires
        // only after it completes, and the other button handlers follow the same pattern.
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo)).AppendCallback(() => {
            foreach (var item in spriteToggleGroup.transform)
            {
                // If no toggle is on, the loop ends and nothing happens. If the active toggle's
                // name matches no case, no level changes but the scene still switches.
                if (((Transform)item).GetComponent<Toggle>().isOn)
                {
                    // A missing key reads as 1, so the first choice stores 2.
                    int currLevel = 1;
                    switch (((Transform)item).name)
                    {
                        case "ToggleOffline":
                            //下一作物
                            currLevel = PlayerPrefs.GetInt("offlinesensibility", 1);
                            currLevel++;
                            PlayerPrefs.SetInt("offlinesensibility", currLevel);

                            break;
                        case "ToggleMoreOutput":
                            currLevel = PlayerPrefs.GetInt("moreoutputsensibility", 1);
                            currLevel++;
                            PlayerPrefs.SetInt("moreoutputsensibility", currLevel);
                            break;
                        case "ToggleDoubleOutput":
                            currLevel = PlayerPrefs.GetInt("doubleoutputsensibility", 1);
                            currLevel++;
                            PlayerPrefs.SetInt("doubleoutputsensibility", currLevel);
                            break;
                        default:
                            break;
                    }

                    //准备开始下一个作物
                    GotoStartScene();
                    return;
                }
            }
        });
    }

    //挑战倒计时
    IEnumerator CountTime()
    {
        // The 3-2-1 count uses WaitForSecondsRealtime, so it lasts three real seconds regardless
        // of Time.timeScale.
        countText.gameObject.SetActive(true);
        countText.text = "3";
        yield return new WaitForSecondsRealtime(1);
        countText.text = "2";
        yield return new WaitForSecondsRealtime(1);
        countText.text = "1";
        yield return new WaitForSecondsRealtime(1);

        //作物可点击
        GameManager.Instance.targetRoot.transform.localScale = Vector3.one;
        // Crops are brought to full scale only after the count, so they cannot be tapped during
        // it.
        countText.gameObject.SetActive(false);

        // The default duration is 15 s. The isTiaozhan flag stretches it to 30 s, matching the
        // slider maxValue set by the Init methods.
        nowTime = DateTime.Now;
        dstTime = nowTime.AddSeconds(15);

        //进阶挑战倒计时30秒
        if (PlayerPrefs.GetInt("isTiaozhan") == 1)
        {
            dstTime = nowTime.AddSeconds(30);
        }

        // The advanced mode stops as soon as either time runs out or the target is reached. The
        // reward mode always runs the full duration.
        bool tiaozhanRunning = false;

        if (PlayerPrefs.GetInt("isTiaozhan", 0) == 1)
        {
            tiaozhanRunning = (DateTime.Now <= dstTime) && (upgradeProgress.value < upgradeProgress.maxValue);
        }
        else if (PlayerPrefs.GetInt("isNormalTiaozhan", 0) == 1)
        {
            tiaozhanRunning = DateTime.Now <= dstTime;
        }


        // If neither the isTiaozhan nor the isNormalTiaozhan flag is 1, tiaozhanRunning stays
        // false. The loop is then skipped and the coroutine ends at once, which fires the result
        // callback.
        while (tiaozhanRunning)
        {
            //未到时间 && 未挑战成功
            if (PlayerPrefs.GetInt("isNormalTiaozhan", 0) == 1 && upgradeProgress.value >= upgradeProgress.maxValue)
            {
                // In reward mode, once the target is met the tip stays on screen encouraging more
                // sliding, since play continues until time runs out.
                textTips.SetActive(true);
                textTips.GetComponent<Text>().text = "继续划，划得越多奖励就越多哦！";
                if (!Util.SystemLanguage())
                {
                    textTips.GetComponent<Text>().text = "Keep Sliding! Win More Gold";
                }
            }

            if (PlayerPrefs.GetInt("isTiaozhan", 0) == 1)
            {
                tiaozhanRunning = (DateTime.Now <= dstTime) && (upgradeProgress.value < upgradeProgress.maxValue);
            }
            else if (PlayerPrefs.GetInt("isNormalTiaozhan", 0) == 1)
            {
                tiaozhanRunning = DateTime.Now <= dstTime;
            }

            // Remaining time in milliseconds drives the time slider. Once the deadline passes, the
            // value goes below zero and the slider clamps it to its minimum.
            TimeSpan ts = dstTime - DateTime.Now;
            timeProgress.value = (float)ts.TotalMilliseconds;
            textProgress.text = (upgradeProgress.value / upgradeProgress.maxValue * 100).ToString("F2") + "%";

            if (dstTime <= DateTime.Now)
            {
                this.StopCoroutine("CountDown");
            }

            // Loops once per frame, re-reading DateTime.Now on every pass.
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Stop button handler. It reports a stop for whichever mode flag is set, then leaves through
    /// GotoStartScene.
    /// </summary>
    public void StartSceneClick(Transform t)
    {
        SoundManager.Instance.PlaySound((int)ESoundType.clickbtn);
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo)).AppendCallback(() => {
            // The reward flag is checked first, so if both flags were 1 only JiangliTiaozhanStop
            // would be reported.
            if (PlayerPrefs.GetInt("isNormalTiaozhan", 0) == 1)
            {
                GameObject.Find("UmengManager").GetComponent<TiantiScript>().JiangliTiaozhanStop();
            }
            else if (PlayerPrefs.GetInt("isTiaozhan", 0) == 1)
            {
                GameObject.Find("UmengManager").GetComponent<TiantiScript>().TiaozhanStop();
            }
            GotoStartScene();
            return;
        });
    }

    public void GotoStartScene()
    {
        //准备作物相关
        PlayerPrefs.SetInt("isTiaozhan", 0);
        PlayerPrefs.SetInt("isNormalTiaozhan", 0);
        // Both mode flags are cleared before this branch. jinjieSuccess is true only after a
        // passed advanced challenge, so every other exit records tzfail = 1.
        if (jinjieSuccess)
        {
            TiaozhanSuccess();
            PlayerPrefs.SetInt("tzfail", 0);
        }
        else
        {
            PlayerPrefs.SetInt("tzfail", 1);
        }
        // The scene switch happens in the same call, so the PlayerPrefs writes above come first.
        SceneManager.LoadScene((int)ESceneType.MainScene);
    }

    /// <summary>
    /// Claim button on the reward success panel. Flags are cleared and the half-coin reward is
    /// saved before the pulse animation, and the scene loads only when the animation finishes.
    /// </summary>
    public void NormalSuccess(Transform t)
    {
        SoundManager.Instance.PlaySound((int)ESoundType.clickbtn);
        PlayerPrefs.SetInt("getnewcrop", 0);
        PlayerPrefs.SetInt("isTiaozhan", 0);
        PlayerPrefs.SetInt("isNormalTiaozhan", 0);
        PlayerPrefs.SetInt("tzfail", 0);
        OneTimeJL();
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo)).AppendCallback(
            () => {
                GameObject.Find("UmengManager").GetComponent<TiantiScript>().SingleJiangli();
                SceneManager.LoadScene((int)ESceneType.MainScene);
            });
    }

    /// <summary>
    /// With ads removed, no video is needed. The button set switches and the label shows the
    /// tripled amount, for example 1000 / 2 * 3 = 1500.
    /// </summary>
    public void WatchVideo(Transform t)
    {
        SoundManager.Instance.PlaySound((int)ESoundType.clickbtn);
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo)).AppendCallback(
            () => {
                if (PlayerPrefs.GetInt("removeads", 0) == 1)
                {
                    normalSuccessPanel.transform.Find("SuccessBg/BtnWatchVideo").gameObject.SetActive(false);
                    normalSuccessPanel.transform.Find("SuccessBg/BtnGo").gameObject.SetActive(false);
                    normalSuccessPanel.transform.Find("SuccessBg/BtnDouble").gameObject.SetActive(true);

                    normalSuccessCoinText.text = Util.Decimal2String((decimal)(GameManager.Instance.totalCoin / 2 * 3), true);
                }
                else
                {
                    // The "scene" key is written before requesting the ad, and the ad is only
                    // requested when the device reports some network reachability.
                    PlayerPrefs.SetString("scene", "doublecoinscene");
                    if (Application.internetReachability != NetworkReachability.NotReachable)
                    {
                        ShowAdManager.Instance.ShowAd();
                    }
                    else
                    {
                        print("弹出无网络对话框");
                        if (!Util.SystemLanguage())
                        {
                            noconnectDialog.transform.Find("NoNetBg/Text").GetComponent<Text>().text = "Network error";
                            noconnectDialog.transform.Find("NoNetBg/Text (1)").GetComponent<Text>().text = "Advertising load failed.Please try again later.";
                            noconnectDialog.transform.Find("NoNetBg/Text (2)").GetComponent<Text>().text = "Tips: Check whether the network is connected properly";
                            noconnectDialog.transform.Find("NoNetBg/BtnGo/Text").GetComponent<Text>().text = "OK";
                        }
                        // The dialog's first child is scaled up to 1. CloseNoConnect resets it to
                        // zero so the next opening pops in again.
                        noconnectDialog.gameObject.SetActive(true);
                        noconnectDialog.GetChild(0).DOScale(1, 0.2f).SetEase(Ease.OutBack);
                    }
                }
            });

    }

    /// <summary>
    /// Rewarded-video claim. It saves the tripled reward via DoubleJL immediately, then loads the
    /// main scene after the pulse.
    /// </summary>
    public void WatchVideoSuccess(Transform t)
    {
        SoundManager.Instance.PlaySound((int)ESoundType.successcoins);
        //重置挑战状态
        PlayerPrefs.SetInt("isTiaozhan", 0);
        PlayerPrefs.SetInt("isNormalTiaozhan", 0);
        PlayerPrefs.SetInt("tzfail", 0);
        DoubleJL();
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo)).AppendCallback(
            () => {
                SceneManager.LoadScene((int)ESceneType.MainScene);
            });
    }

    public void NormalFial(Transform t)
    {
        SoundManager.Instance.PlaySound((int)ESoundType.clickbtn);
        PlayerPrefs.SetInt("isTiaozhan", 0);
        PlayerPrefs.SetInt("isNormalTiaozhan", 0);
        // A failed reward challenge leaves tzfail at 1 and grants no coins.
        PlayerPrefs.SetInt("tzfail", 1);
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo)).AppendCallback(() => {
            SceneManager.LoadScene((int)ESceneType.MainScene);
        });
    }

    //看视频三倍领取
    public void DoubleJL()
    {
        // Adds to the stored total rather than replacing it. A missing key reads as 0.
        float totalCoin = PlayerPrefs.GetFloat("totalCoin");
        // Three times half the session total, so 1000 session coins add 1500.
        totalCoin += (GameManager.Instance.totalCoin / 2 * 3);
        PlayerPrefs.SetFloat("totalCoin", totalCoin);
    }

    //领取
    public void OneTimeJL()
    {
        float totalCoin = PlayerPrefs.GetFloat("totalCoin");
        // Half the session total, so 1000 session coins add 500.
        totalCoin += GameManager.Instance.totalCoin / 2;
        PlayerPrefs.SetFloat("totalCoin", totalCoin);
    }


    //挑战成功
    public void TiaozhanSuccess()
    {
        //开始下一个作物
        //升级
        PlayerPrefs.SetInt("playerLevel", PlayerPrefs.GetInt("playerLevel", 1) + 1);
        // Moves to the next level and crop type and clears the current coin count. The cropsType
        // key defaults to 0 when missing.
        PlayerPrefs.SetFloat("currCoin", 0);
        // The new cropsType must be a valid index into GameManager.Instance.cropsPrefabs for the
        // Instantiate below to succeed.
        PlayerPrefs.SetInt("cropsType", PlayerPrefs.GetInt("cropsType") + 1);

        //作物属性全部重置
        PlayerPrefs.SetInt("cropLevel", 1);
        PlayerPrefs.SetInt("speedLevel", 1);
        PlayerPrefs.DeleteKey("growthCycle");
        PlayerPrefs.SetInt("offlineLevel", 1);
        PlayerPrefs.SetInt("moreoutputLevel", 1);
        PlayerPrefs.SetInt("doubleoutputLevel", 1);
        PlayerPrefs.SetInt("offlineValue", 1);
        PlayerPrefs.SetInt("moreoutputValue", 1);
        PlayerPrefs.SetInt("doubleoutputValue", 1);

        // A temporary copy of the next crop prefab is created only to read growthCycle from the
        // Crops component on its first child, then destroyed.
        GameObject targetInstance = Instantiate(GameManager.Instance.cropsPrefabs[PlayerPrefs.GetInt("cropsType")]);
        PlayerPrefs.SetFloat("growthCycle", targetInstance.transform.GetChild(0).GetComponent<Crops>().growthCycle);

        Destroy(targetInstance);
    }

    //隐藏弹窗 点击关闭按钮
    public void CloseNoConnect(Transform t)
    {
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo)).AppendCallback(
            () => {
                // Resetting the scale to zero lets the next WatchVideo call animate the dialog in
                // from nothing.
                noconnectDialog.GetChild(0).localScale = Vector3.zero;
                noconnectDialog.gameObject.SetActive(false);
            });
    }
}
