/*
 * Runs one upgrade card in the UI. With propName "grow" it lowers the growth time shared by all
 * crops; otherwise it raises the level of the buff named by buffName, which starts locked until an
 * unlock flow completes. Levels, growth time and lock state live in PlayerPrefs: InitGrowthCycle
 * or InitMoveSpeed reads them back, and the upgrade methods write them after spending
 * GameManager.Instance.totalCoin. After an Init call, UniRx subscriptions tied to this component
 * poll every frame to switch the card between affordable, unaffordable, max-level, locked and
 * unlocked looks. Presses arrive through OnMouseUp for a single upgrade and through Update for
 * repeats while held.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;

public class PropUpgradeCrad : MonoBehaviour
{
    /// <summary>
    /// Chooses the card's behaviour: "grow" routes presses to UpgradeGrowthCycle, and any other
    /// value routes them to UpgradeMoveSpeed.
    /// </summary>
    public string propName;
    /// <summary>
    /// Shared by both card kinds. It is loaded from "speedLevel" for the growth card and from
    /// buffName + "Level" for a buff card, and it is the input to both the price and moveSpeed.
    /// </summary>
    public int level;
    /// <summary>
    /// Always recomputed from Util.PropUpgradeNeedCoin(level) after level changes, so it is the
    /// cost of the next upgrade.
    /// </summary>
    public float upgradePrice;
    public Sprite unableBtnImage;
    public Sprite BtnImage;
    public Sprite unableBg;
    public Sprite bg;
    /// <summary>
    /// Prefix for the PlayerPrefs keys buffName + "Level" and buffName + "locked". It is also the
    /// value ShowUnlockPanel waits for under "sprite". "moreoutput" selects the green texts and
    /// sprite, and any other value selects the yellow ones.
    /// </summary>
    public string buffName;
    /// <summary>
    /// Shown only while the buff is unlocked; InitMoveSpeed's per-frame refresh toggles it with
    /// isLock.
    /// </summary>
    public GameObject buffSprite;
    public GameObject spriteIcon;
    /// <summary>
    /// Lowest growth time allowed. Upgrades clamp growthCycle to exactly this value, which is what lets the
    /// exact equality test in InitGrowthCycle fire.
    /// </summary>
    float minGrow = 0.8f;
    float minHarvest = 0.5f;
    float MaxMoveSpeed = 4.4f;
    /// <summary>
    /// 0.4 a level, so level 11 reaches MaxMoveSpeed exactly.
    /// </summary>
    float moveSpeed => Mathf.Clamp(0.4f * level, 0.4f, MaxMoveSpeed);
    /// <summary>
    /// Working copy of the "growthCycle" pref. Upgrades only ever lower it, down to minGrow.
    /// </summary>
    float growthCycle;
    /// <summary>
    /// True until the buff's "locked" pref is 1. While it is set, a press opens the unlock panel
    /// instead of upgrading.
    /// </summary>
    public bool isLock;
    /// <summary>
    /// Counts presses that could not pay for an upgrade. It is reset on a successful upgrade and
    /// whenever the coin-shortage panel opens.
    /// </summary>
    int clickTime;
    /// <summary>
    /// Time accumulated while the card is held. Update turns each stretch over 0.15 s into one
    /// repeated upgrade.
    /// </summary>
    float holdTime;
    /// <summary>
    /// isIn follows OnMouseEnter/OnMouseExit and isDown follows OnMouseDown/OnMouseUp. Repeats and
    /// the release upgrade need the pointer to still be over the card.
    /// </summary>
    bool isIn;
    bool isDown;
    /// <summary>
    /// The unlock panel's wait for "sprite", replaced on each opening.
    /// </summary>
    System.IDisposable unlockWait;
    /// <summary>
    /// Sets up the growth card: it loads level and growth time, fills the labels, and registers
    /// three per-frame watchers for the max-level, affordable and unaffordable states. Calling it
    /// again registers the watchers again.
    /// </summary>
    public void InitGrowthCycle()
    {
        level = PlayerPrefs.GetInt("speedLevel", 1);
        upgradePrice = Util.PropUpgradeNeedCoin(level);
        transform.Find("LvText").GetComponent<Text>().text = "等级" + PlayerPrefs.GetInt("speedLevel", 1);
        // Chinese labels are written first. When Util.SystemLanguage() is false, English ones
        // overwrite them.
        if (!Util.SystemLanguage())
        {
            transform.Find("LvText").GetComponent<Text>().text = "Lv "+PlayerPrefs.GetInt("speedLevel", 1);
            transform.Find("TitleText").GetComponent<Text>().text = "Growth Speed";
        }
        transform.Find("Price/Text").GetComponent<Text>().text = Util.Decimal2String((decimal)upgradePrice, true);
        // With no saved value, the default comes from the Crops under the first ground's first
        // child, so groundList must hold at least one entry here.
        growthCycle = PlayerPrefs.GetFloat("growthCycle", GameManager.Instance.groundList[0].transform.GetChild(0).GetChild(0).GetComponent<Crops>().growthCycle);
        transform.Find("ValueText").GetComponent<Text>().text = growthCycle.ToString("F2");
        // First completes after one match, so the max-level lock is applied once. Nothing
        // re-enables the button, because Upgrade never raises growthCycle.
        Observable.First(Observable.EveryUpdate(), _ => growthCycle == minGrow).Subscribe(_ =>
        {
                GetComponent<Button>().interactable = false;
                transform.Find("Price").GetComponent<Image>().sprite = unableBtnImage;
                transform.Find("Price/Text").GetComponent<Text>().text = "满级";
                if (!Util.SystemLanguage())
                {
                    transform.Find("Price/Text").GetComponent<Text>().text = "Full";
                }
        }).AddTo(this);

        // Fires on every frame the upgrade is affordable and not maxed. It re-enables the button
        // each time, while the third watcher below only swaps the sprite back and never disables
        // the button.
        Observable.Where(Observable.EveryUpdate(), _ => upgradePrice <= GameManager.Instance.totalCoin&& growthCycle > minGrow).Subscribe(_ =>
        {
                GetComponent<Button>().interactable = true;
                transform.Find("Price").GetComponent<Image>().sprite = BtnImage;
                // The key is the GameObject's name and it is set to 1 before the hint shows, so
                // the pulsing "Tips" hint appears once per card name across sessions.
                if(PlayerPrefs.GetInt(gameObject.name,0)==0)
                {
                    PlayerPrefs.SetInt(gameObject.name, 1);
                    if (!Util.SystemLanguage())
                    {
                        transform.Find("Tips").GetComponent<Text>().text = "Upgrade";
                    }
                    transform.Find("Tips").gameObject.SetActive(true);
                    transform.Find("Tips").DOScale(1.05f, 0.15f).SetLoops(-1,LoopType.Yoyo);
                }

        }).AddTo(this);
        // When both this and the affordable watcher fail (maxed but affordable), neither runs, and
        // the sprite set by the max-level lock stays.
        Observable.Where(Observable.EveryUpdate(), _ => upgradePrice > GameManager.Instance.totalCoin).Subscribe(_ =>
        {
            transform.Find("Price").GetComponent<Image>().sprite = unableBtnImage;
        }).AddTo(this);

    }
    /// <summary>
    /// Spends coins on one growth upgrade if affordable and not at minGrow. Otherwise it counts the
    /// failed press and, every clickTimes presses, opens the coin-shortage panel. Pressing always
    /// hides the first-time hint.
    /// </summary>
    public void UpgradeGrowthCycle()
    {
        if (transform.Find("Tips").gameObject.activeSelf)
        {
            transform.Find("Tips").gameObject.SetActive(false);
        }
        // The upgrade runs as a callback in a DOTween sequence. The affordability check below
        // happens now, but the coin deduction and level change happen when DOTween plays the
        // sequence.
        Sequence s = DOTween.Sequence();
        if (upgradePrice <= GameManager.Instance.totalCoin && growthCycle > minGrow)
        {
            clickTime = 0;
            s.AppendCallback(() =>
            {

                //播放升级音效
                SoundManager.Instance.PlaySound((int)Sound.normalUpgrade);
                GameManager.Instance.totalCoin -= upgradePrice;
                level++;
                upgradePrice = Util.PropUpgradeNeedCoin(level);
                // The level is saved before the labels are rebuilt, because the labels read it
                // back from PlayerPrefs rather than from the field.
                PlayerPrefs.SetInt("speedLevel", level);
                GameManager.Instance.uiCanvas.GetComponent<UICanvas>().SetPlayerText();
                transform.Find("LvText").GetComponent<Text>().text = "等级" + PlayerPrefs.GetInt("speedLevel", 1);
                transform.Find("Price/Text").GetComponent<Text>().text = Util.Decimal2String((decimal)upgradePrice, true);
                if (!Util.SystemLanguage())
                {
                    transform.Find("LvText").GetComponent<Text>().text = "Lv" + PlayerPrefs.GetInt("speedLevel", 1);

                }
                //修改成长周期
                growthCycle = PlayerPrefs.GetFloat("growthCycle", GameManager.Instance.groundList[0].transform.GetChild(0).GetChild(0).GetComponent<Crops>().growthCycle);
                // The step shrinks with the crop type index: type 0 gives 0.1/1 = 0.1, type 1
                // gives 0.1/2 = 0.05, and type 2 gives 0.033, which is raised to the 0.04 floor.
                // Any higher type also gets 0.04.
                growthCycle -= Mathf.Clamp((0.1f / (PlayerPrefs.GetInt("cropsType", 0) + 1)), 0.04f, 0.1f);
                // Clamping lands growthCycle exactly on minGrow, so the equality check in InitGrowthCycle
                // can match.
                growthCycle = Mathf.Clamp(growthCycle, minGrow, 6f);
                // Saved before the loop below, so anything reading "growthCycle" during
                // SetGrowthCycle sees the new value.
                PlayerPrefs.SetFloat("growthCycle", growthCycle);
                transform.Find("ValueText").GetComponent<Text>().text = growthCycle.ToString("F2");
                //刷新地皮上现有作物成长周期
                for (int i = 0; i < GameManager.Instance.groundList.Length; i++)
                {
                    // Each ground's first child must carry a CropsParent; crops already planted
                    // are updated, not just future ones.
                    GameManager.Instance.groundList[i].transform.GetChild(0).GetComponent<CropsParent>().SetGrowthCycle();
                }
            });
        }
        else
        {
            // With the default of 5, the fifth failed press opens the panel and resets the count.
            // Held presses repeat every 0.15 s, so this can happen within about a second of
            // holding.
            clickTime++;
            if (clickTime >= PlayerPrefs.GetInt("clickTimes", 5))
            {
                print("不够钱升级，弹出看广告");
                clickTime = 0;
                if (!Util.SystemLanguage())
                {
                    GameManager.Instance.uiCanvas.GetComponent<UICanvas>().coinFreeBg.Find("TextTitle").GetComponent<Text>().text = "Not enough gold?";
                    GameManager.Instance.uiCanvas.GetComponent<UICanvas>().coinFreeBg.Find("Image/Text (1)").GetComponent<Text>().text = "Gold Coin Award";
                    GameManager.Instance.uiCanvas.GetComponent<UICanvas>().coinFreeBg.Find("TextTips").GetComponent<Text>().text = "Watch a video to get more gold coins.";
                    GameManager.Instance.uiCanvas.GetComponent<UICanvas>().coinFreeBg.Find("BtnWatchVideo/Text").GetComponent<Text>().text = "OK";
                }
                GameManager.Instance.uiCanvas.GetComponent<UICanvas>().ShowCoinFree();

                // Records in PlayerPrefs that a failed upgrade led to the coin-shortage panel.
                PlayerPrefs.SetInt("nomoneyupgrade", 1);
                GameObject.Find("UmengManager").GetComponent<TiantiScript>().CoinNotEnougthShow();

            }
        }
    }
    /// <summary>
    /// Sets up a buff card. If the "locked" pref is still 0, isLock stays true and the upgrade
    /// watchers are not registered until SuccessUnlockSprite runs. The per-frame subscription below
    /// keeps the layout matching isLock.
    /// </summary>
    public void InitMoveSpeed()
    {
        level = PlayerPrefs.GetInt(buffName + "Level", 1);
        upgradePrice = Util.PropUpgradeNeedCoin(level);
        transform.Find("LvText").GetComponent<Text>().text = "等级" + PlayerPrefs.GetInt(buffName + "Level", 1);
        if (!Util.SystemLanguage())
        {
            transform.Find("LvText").GetComponent<Text>().text = "Lv" + PlayerPrefs.GetInt(buffName + "Level", 1);
            transform.Find("TitleText").GetComponent<Text>().text = "Pick rate";
        }
        transform.Find("Price/Text").GetComponent<Text>().text = Util.Decimal2String((decimal)upgradePrice, true);
        transform.Find("ValueText").GetComponent<Text>().text = moveSpeed.ToString("F2");
        // A missing key counts as locked, so a fresh install starts with every buff card locked.
        if (PlayerPrefs.GetInt(buffName+"locked",0) == 0)
        {

            isLock = true;
        }
        else
        {
            isLock = false;
            _InitSpeedEvent();
        }

        // Runs every frame for the card's lifetime, so the layout follows isLock alone. For
        // example, it sets "Up" active again on the frame after SuccessUnlockSprite hides it.
        Observable.EveryUpdate().Subscribe(_ =>
        {
            if (isLock)
            {
                if (transform.Find("WatchVideo"))
                {
                    transform.Find("WatchVideo").gameObject.SetActive(true);
                }
                transform.GetComponent<Image>().sprite = unableBg;
                transform.Find("ValueText").gameObject.SetActive(false);
                transform.Find("Up").gameObject.SetActive(false);
                if (!Util.SystemLanguage())
                {
                    transform.Find("WatchVideo/Text").GetComponent<Text>().text = "Unlock";
                }
                buffSprite.SetActive(false);
            }
            else
            {
                transform.Find("TitleText").GetComponent<Text>().color = new Color32(144, 125, 101, 255);
                transform.GetComponent<Image>().sprite = bg;
                if (transform.Find("WatchVideo"))
                {
                    transform.Find("WatchVideo").gameObject.SetActive(false);
                }
                transform.Find("ValueText").gameObject.SetActive(true);
                transform.Find("Up").gameObject.SetActive(true);
                buffSprite.SetActive(true);
            }
        }
        ).AddTo(this);
    }
    /// <summary>
    /// Registers the buff card's three per-frame watchers, mirroring those in InitGrowthCycle but
    /// keyed on moveSpeed reaching MaxMoveSpeed. It is reached both from InitMoveSpeed for an
    /// already-unlocked buff and from SuccessUnlockSprite.
    /// </summary>
    void _InitSpeedEvent()
    {
        // moveSpeed is 0.4 × level clamped, e.g. level 5 gives 2.0. The lock fires on the first
        // frame the clamp yields MaxMoveSpeed, after which First completes and never runs again.
        Observable.First(Observable.EveryUpdate(), _ => moveSpeed == MaxMoveSpeed).Subscribe(_ =>
        {
                GetComponent<Button>().interactable = false;
                transform.Find("Price").GetComponent<Image>().sprite = unableBtnImage;
                transform.Find("Price/Text").GetComponent<Text>().text = "满级";
                if (!Util.SystemLanguage())
                {
                    transform.Find("Price/Text").GetComponent<Text>().text = "Full";
                }
        }).AddTo(this);

        // Same one-time hint key as the growth card: gameObject.name. Cards sharing a name share
        // the flag.
        Observable.Where(Observable.EveryUpdate(), _ => upgradePrice <= GameManager.Instance.totalCoin&& moveSpeed < MaxMoveSpeed).Subscribe(_ =>
        {
                GetComponent<Button>().interactable = true;
                transform.Find("Price").GetComponent<Image>().sprite = BtnImage;
                if (PlayerPrefs.GetInt(gameObject.name, 0) == 0)
                {
                    PlayerPrefs.SetInt(gameObject.name, 1);
                    if (!Util.SystemLanguage())
                    {
                        transform.Find("Tips").GetComponent<Text>().text = "Upgrade";
                    }
                    transform.Find("Tips").gameObject.SetActive(true);
                    transform.Find("Tips").DOScale(1.05f, 0.15f).SetLoops(-1, LoopType.Yoyo);
                }
        }).AddTo(this);
        Observable.Where(Observable.EveryUpdate(), _ => upgradePrice > GameManager.Instance.totalCoin).Subscribe(_ =>
        {
            transform.Find("Price").GetComponent<Image>().sprite = unableBtnImage;
        }).AddTo(this);

    }
    /// <summary>
    /// A press on a buff card. While locked, it opens the unlock panel and makes one TiantiScript
    /// call picked by buffName. While unlocked, it upgrades or counts the failed press the same way
    /// UpgradeGrowthCycle does.
    /// </summary>
    public void UpgradeMoveSpeed()
    {
        if (transform.Find("Tips").gameObject.activeSelf)
        {
            transform.Find("Tips").gameObject.SetActive(false);
        }
        Sequence s = DOTween.Sequence();
        // The locked check comes before the price check, so a locked card never spends coins or
        // adds to clickTime.
        if (!isLock)
        {
            if (upgradePrice <= GameManager.Instance.totalCoin && moveSpeed < MaxMoveSpeed)
            {
                clickTime = 0;
                s.AppendCallback(() =>
                {
                    SoundManager.Instance.PlaySound((int)Sound.normalUpgrade);
                    GameManager.Instance.totalCoin -= upgradePrice;
                    level++;
                    upgradePrice = Util.PropUpgradeNeedCoin(level);
                    PlayerPrefs.SetInt(buffName + "Level", level);
                    GameManager.Instance.uiCanvas.GetComponent<UICanvas>().SetPlayerText();
                    transform.Find("LvText").GetComponent<Text>().text = "等级" + PlayerPrefs.GetInt(buffName + "Level", 1);
                    if (!Util.SystemLanguage())
                    {
                        transform.Find("LvText").GetComponent<Text>().text = "Lv" + PlayerPrefs.GetInt(buffName + "Level", 1);
                    }
                    transform.Find("Price/Text").GetComponent<Text>().text = Util.Decimal2String((decimal)upgradePrice, true);

                    // The value label reads moveSpeed after level++, so it shows the new rate,
                    // e.g. 2.00 becomes 2.40.
                    transform.Find("ValueText").GetComponent<Text>().text = moveSpeed.ToString("F2");
                });
            }
            else
            {
                clickTime++;
                if (clickTime >= PlayerPrefs.GetInt("clickTimes", 5))
                {
                    print("不够钱升级，弹出看广告");
                    clickTime = 0;
                    if (!Util.SystemLanguage())
                    {
                        GameManager.Instance.uiCanvas.GetComponent<UICanvas>().coinFreeBg.Find("TextTitle").GetComponent<Text>().text = "Not enough gold?";
                        GameManager.Instance.uiCanvas.GetComponent<UICanvas>().coinFreeBg.Find("Image/Text (1)").GetComponent<Text>().text = "Gold Coin Award";
                        GameManager.Instance.uiCanvas.GetComponent<UICanvas>().coinFreeBg.Find("TextTips").GetComponent<Text>().text = "Watch a video to get more gold coins.";
                        GameManager.Instance.uiCanvas.GetComponent<UICanvas>().coinFreeBg.Find("BtnWatchVideo/Text").GetComponent<Text>().text = "OK";
                    }
                    GameManager.Instance.uiCanvas.GetComponent<UICanvas>().ShowCoinFree();

                    PlayerPrefs.SetInt("nomoneyupgrade", 1);

                    //弹出框形式看视频
                    GameObject.Find("UmengManager").GetComponent<TiantiScript>().CoinNotEnougthShow();

                }
            }
        }
        else
        {
            print("看视频解锁");
            ShowUnlockPanel();
            // Only these two buffNames trigger a TiantiScript call; any other name just opens the
            // panel.
            if (buffName == "moreoutput")
            {
                GameObject.Find("UmengManager").GetComponent<TiantiScript>().GreenSpriteShow();
            }
            else if (buffName == "doubleoutput")
            {
                GameObject.Find("UmengManager").GetComponent<TiantiScript>().YellowSpriteShow();
            }
        }

    }
    /// <summary>
    /// Fills the shared unlock dialog for this buff, points its button at WatchVideoUnlockSprite,
    /// and arms a per-frame wait. When PlayerPrefs "sprite" equals buffName, the wait unlocks the
    /// card and starts the matching sprite.
    /// </summary>
    public void ShowUnlockPanel()
    {
        // The subscription completes only on a match. Opening the panel again without unlocking
        // replaces the earlier one, so one match unlocks once.
        unlockWait?.Dispose();
        // It polls PlayerPrefs every frame until the value matches. The ad flow is expected to
        // write buffName there, and WatchVideoUnlockSprite clears the key first.
        unlockWait = Observable.First(Observable.EveryUpdate(), _ => PlayerPrefs.GetString("sprite", "") == buffName).Subscribe(_ =>
        {
            SuccessUnlockSprite();
            // 看视频解锁后精灵立即开始工作计时
            (buffName == "moreoutput" ? GameManager.Instance.moreOutputSprite : GameManager.Instance.doubleOutputSprite).GetComponent<SpriteController>().WatchVideoSuccessFor();
        }).AddTo(this);
        // Any buffName other than "moreoutput" gets the yellow texts, matching the sprite choice
        // in the wait above.
        if (buffName == "moreoutput")
        {
            GameManager.Instance.uiCanvas.GetComponent<UICanvas>().unlockSpriteBg.Find("TextLv").GetComponent<Text>().text = "精灵小绿解锁";
            GameManager.Instance.uiCanvas.GetComponent<UICanvas>().unlockSpriteBg.Find("Image/Text").GetComponent<Text>().text = "出售价格提升";
            GameManager.Instance.uiCanvas.GetComponent<UICanvas>().unlockSpriteBg.Find("Image/CoinText").GetComponent<Text>().text = "自动采集农作物";
            GameManager.Instance.uiCanvas.GetComponent<UICanvas>().unlockSpriteBg.Find("TextTips").GetComponent<Text>().text = "看一小段视频来解锁小绿吧";
            if (!Util.SystemLanguage())
            {
                GameManager.Instance.uiCanvas.GetComponent<UICanvas>().unlockSpriteBg.Find("TextLv").GetComponent<Text>().text = "Green elve";
                GameManager.Instance.uiCanvas.GetComponent<UICanvas>().unlockSpriteBg.Find("Image/Text").GetComponent<Text>().text = "Crops price up";
                GameManager.Instance.uiCanvas.GetComponent<UICanvas>().unlockSpriteBg.Find("Image/CoinText").GetComponent<Text>().text = "auto-crop harvest";
                GameManager.Instance.uiCanvas.GetComponent<UICanvas>().unlockSpriteBg.Find("TextTips").GetComponent<Text>().text = "Watch a video to unlock Green.";
                GameManager.Instance.uiCanvas.GetComponent<UICanvas>().unlockSpriteBg.Find("BtnWatchVideo/Text").GetComponent<Text>().text = "Unlock";
            }
            GameManager.Instance.uiCanvas.GetComponent<UICanvas>().unlockSpriteBg.Find("Image").GetComponent<Image>().sprite = spriteIcon.GetComponent<Image>().sprite;

        }
        else
        {
            GameManager.Instance.uiCanvas.GetComponent<UICanvas>().unlockSpriteBg.Find("TextLv").GetComponent<Text>().text = "精灵小黄解锁";
            GameManager.Instance.uiCanvas.GetComponent<UICanvas>().unlockSpriteBg.Find("Image/Text").GetComponent<Text>().text = "提高双倍采集概率";
            GameManager.Instance.uiCanvas.GetComponent<UICanvas>().unlockSpriteBg.Find("Image/CoinText").GetComponent<Text>().text = "自动采集农作物";
            GameManager.Instance.uiCanvas.GetComponent<UICanvas>().unlockSpriteBg.Find("TextTips").GetComponent<Text>().text = "看一小段视频来解锁小黄吧";
            if (!Util.SystemLanguage())
            {
                GameManager.Instance.uiCanvas.GetComponent<UICanvas>().unlockSpriteBg.Find("TextLv").GetComponent<Text>().text = "Yellow elve";
                GameManager.Instance.uiCanvas.GetComponent<UICanvas>().unlockSpriteBg.Find("Image/Text").GetComponent<Text>().text = "Crops double pick";
                GameManager.Instance.uiCanvas.GetComponent<UICanvas>().unlockSpriteBg.Find("Image/CoinText").GetComponent<Text>().text = "auto-crop harvest";
                GameManager.Instance.uiCanvas.GetComponent<UICanvas>().unlockSpriteBg.Find("TextTips").GetComponent<Text>().text = "Watch a video to unlock Yellow.";
                GameManager.Instance.uiCanvas.GetComponent<UICanvas>().unlockSpriteBg.Find("BtnWatchVideo/Text").GetComponent<Text>().text = "Unlock";
            }
            GameManager.Instance.uiCanvas.GetComponent<UICanvas>().unlockSpriteBg.Find("Image").GetComponent<Image>().sprite = spriteIcon.GetComponent<Image>().sprite;
        
        }
        // The button is shared by both cards: only this card's handler stays on it.
        GameManager.Instance.uiCanvas.GetComponent<UICanvas>().unlockSpriteBg.Find("BtnWatchVideo").GetComponent<Button>().onClick.RemoveAllListeners();
        // The click plays the upgrade sound at once; the rest runs through
        // WatchVideoUnlockSprite's tween.
        GameManager.Instance.uiCanvas.GetComponent<UICanvas>().unlockSpriteBg.Find("BtnWatchVideo").GetComponent<Button>().onClick.AddListener(() =>
        {
            SoundManager.Instance.PlaySound((int)Sound.normalUpgrade);
            WatchVideoUnlockSprite();
        });
        GameManager.Instance.uiCanvas.GetComponent<UICanvas>().ShowUnlockSprite();
    }
    /// <summary>
    /// Handles the dialog's unlock button. It clears "sprite", pulses the button, then records
    /// buffName under "scene" and closes the dialog. After that it unlocks directly when ads are
    /// removed, shows an ad when the network is reachable, and otherwise opens the no-connection
    /// dialog.
    /// </summary>
    public void WatchVideoUnlockSprite()
    {
        // Cleared before anything else, so a value left by an earlier unlock can't satisfy the
        // wait in ShowUnlockPanel.
        PlayerPrefs.SetString("sprite","");
        Transform t = GameManager.Instance.uiCanvas.GetComponent<UICanvas>().unlockSpriteBg.Find("BtnWatchVideo");
        Sequence s = DOTween.Sequence();
        // One 0.2 s scale to 1.1 and one back (2 Yoyo loops), so the callback runs about 0.4 s
        // after the click.
        s.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        s.AppendCallback(() =>
        {
            // Written before the ad is shown, so whatever handles the ad's result can find which
            // buff is being unlocked.
            PlayerPrefs.SetString("scene", buffName);
            GameManager.Instance.uiCanvas.GetComponent<UICanvas>().CloseDialogPanel(GameManager.Instance.uiCanvas.GetComponent<UICanvas>().unlockSpriteBg.gameObject);
            // This path calls SuccessUnlockSprite itself and skips WatchVideoSuccessFor, which
            // only the "sprite" wait calls.
            if (PlayerPrefs.GetInt("removeads", 0) == 1)
            {
                SuccessUnlockSprite();
            }
            else
            {
                // Only a reachability check: a reachable network still lets ShowAd fail without
                // this method knowing.
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    ShowAdManager.Instance.ShowAd();
                }
                else
                {
                    print("弹出无网络对话框");
                    if (!Util.SystemLanguage())
                    {
                        GameManager.Instance.uiCanvas.GetComponent<UICanvas>().noconnectDialog.transform.Find("NoNetBg/Text").GetComponent<Text>().text = "Network error";
                        GameManager.Instance.uiCanvas.GetComponent<UICanvas>().noconnectDialog.transform.Find("NoNetBg/Text (1)").GetComponent<Text>().text = "Advertising load failed.Please try again later.";
                        GameManager.Instance.uiCanvas.GetComponent<UICanvas>().noconnectDialog.transform.Find("NoNetBg/Text (2)").GetComponent<Text>().text = "Tips: Check whether the network is connected properly";
                        GameManager.Instance.uiCanvas.GetComponent<UICanvas>().noconnectDialog.transform.Find("NoNetBg/BtnGo/Text").GetComponent<Text>().text = "OK";
                    }
                    // The dialog's first child is scaled to 1 with OutBack, so it pops in from
                    // whatever scale it had.
                    GameManager.Instance.uiCanvas.GetComponent<UICanvas>().noconnectDialog.gameObject.SetActive(true);
                    GameManager.Instance.uiCanvas.GetComponent<UICanvas>().noconnectDialog.GetChild(0).DOScale(1.0f, 0.2f).SetEase(Ease.OutBack);
                }
                return;
            }
        });
    }
    /// <summary>
    /// Finishes an unlock. It switches the card to the unlocked look, shows the sprite icon,
    /// persists buffName + "locked" = 1 so InitMoveSpeed treats the buff as unlocked on later
    /// loads, and registers the upgrade watchers.
    /// </summary>
    public void SuccessUnlockSprite()
    {
        SoundManager.Instance.PlaySound((int)Sound.UnlockSpriteSuccess);
        isLock = false;
        buffSprite.SetActive(true);
        transform.Find("TitleText").GetComponent<Text>().color = new Color32(144, 125, 101, 255);
        transform.GetComponent<Image>().sprite = bg;
        if (transform.Find("WatchVideo"))
        {
            transform.Find("WatchVideo").gameObject.SetActive(false);
        }
        spriteIcon.SetActive(true);
        spriteIcon.transform.Find("Image").gameObject.SetActive(true);
        transform.Find("ValueText").gameObject.SetActive(true);
        // Hidden here. If InitMoveSpeed's per-frame subscription is active, it turns "Up" back on
        // the next frame.
        transform.Find("Up").gameObject.SetActive(false);


        // Persisted before the watchers are registered. If this runs again, for example through
        // both the removeads path and the "sprite" wait, _InitSpeedEvent registers another set.
        PlayerPrefs.SetInt(buffName + "locked", 1);
        _InitSpeedEvent();
    }
    /// <summary>
    /// Shrinks the card to 0.8 as press feedback and starts the hold that Update measures.
    /// </summary>
    private void OnMouseDown()
    {
        transform.DOScale(0.8f, 0.15f).SetEase(Ease.Linear);
        isDown = true;
    }
    private void OnMouseEnter()
    {
        isIn = true;
    }
    private void OnMouseDrag()
    {

    }
    /// <summary>
    /// Restores the scale and fires one upgrade only if the pointer is still over the card and the
    /// shared dialog panel is closed. Dragging off and releasing cancels the press.
    /// </summary>
    private void OnMouseUp()
    {
        transform.DOScale(1.0f, 0.15f).SetEase(Ease.Linear);
        // The dialog check stops presses from reaching the card while any dialog, such as the
        // unlock or coin-shortage panel, is open.
        if (!GameManager.Instance.uiCanvas.GetComponent<UICanvas>().dialogPanel.gameObject.activeSelf && isIn)
        {
            if (propName == "grow")
            {
                UpgradeGrowthCycle();
            }
            else
            {
                UpgradeMoveSpeed();
            }

        }
        // Resetting here means a new press always waits a full 0.15 s before its first repeat.
        holdTime = 0f;
        isDown = false;
    }
    private void OnMouseExit()
    {
        isIn = false;
    }
    /// <summary>
    /// Turns a held press into repeated upgrades. Each time the hold passes 0.15 s, holdTime resets
    /// to 0 and the extra time is dropped. At 60 fps that is about every ten frames, so holding 0.5
    /// s gives three repeats plus the release upgrade.
    /// </summary>
    private void Update()
    {
        if (isIn && isDown)
        {
            holdTime += Time.deltaTime;
            // The dialog check sits inside the threshold branch, so holdTime still resets while a
            // dialog is open, and repeats resume only once it closes.
            if (holdTime > 0.15f)
            {
                holdTime=0f;
                if (!GameManager.Instance.uiCanvas.GetComponent<UICanvas>().dialogPanel.gameObject.activeSelf )
                {
                    Util.Taptic(1);
                    if (propName == "grow")
                    {
                        UpgradeGrowthCycle();
                    }
                    else
                    {
                        UpgradeMoveSpeed();
                    }
                }
            }
        }
    }
}
