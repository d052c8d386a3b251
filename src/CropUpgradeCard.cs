/*
 * Drives the crop upgrade button. Init loads the saved crop level, works out the next price and
 * fills the labels, then subscribes two per-frame UniRx checks that restyle the price button
 * against GameManager's coin total. A press reaches Upgrade either on release or, while held,
 * about every 0.15 seconds from Update. An affordable Upgrade spends the coins, raises the level,
 * saves it under "cropLevel" and pushes it to every ground's CropsParent. An unaffordable one
 * counts toward opening the coin-free panel.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;

public class CropUpgradeCard : MonoBehaviour
{
    public string cropName;
    /// <summary>
    /// Mirrors the "cropLevel" PlayerPrefs key, which defaults to 1; Upgrade increments both
    /// together.
    /// </summary>
    public int level;
    /// <summary>
    /// Cost of the next level, always recomputed from level through Util.CropsNextLevelNeedCoin.
    /// </summary>
    public float upgradePrice;

    public Sprite unableBtnImage;
    public Sprite BtnImage;

    /// <summary>
    /// Counts unaffordable presses since the last panel popup or successful upgrade; both reset it
    /// to 0.
    /// </summary>
    private int clickTime;

    /// <summary>
    /// Seconds the pointer has been held since the last repeated Upgrade.
    /// </summary>
    private float holdTime;
    /// <summary>
    /// isIn tracks the pointer being over the card and isDown a press in progress; Update repeats
    /// upgrades only while both are true.
    /// </summary>
    private bool isIn, isDown;

    /// <summary>
    /// Each call adds another pair of EveryUpdate subscriptions, so it is meant to run once per
    /// card; AddTo(this) disposes them when this object is destroyed.
    /// </summary>
    public void Init()
    {
        level = PlayerPrefs.GetInt("cropLevel", 1);
        // The crop name comes from the first child of the first ground, so groundList must be
        // non-empty with a CropsParent there.
        cropName = GameManager.Instance.groundList[0].transform.GetChild(0).GetComponent<CropsParent>().cropsName;
        upgradePrice = Util.CropsNextLevelNeedCoin(level);
        // The icon is taken from the crop prefab indexed by "cropsType", which is 0 when never
        // saved.
        transform.Find("Icon").GetComponent<Image>().sprite = GameManager.Instance.cropsPrefabs[PlayerPrefs.GetInt("cropsType")].GetComponent<Image>().sprite;
        transform.Find("TitleText").GetComponent<Text>().text = cropName + "出价";
        transform.Find("LvText").GetComponent<Text>().text = "等级" + PlayerPrefs.GetInt("cropLevel", 1);
        transform.Find("Price/Text").GetComponent<Text>().text = Util.Decimal2String((decimal)upgradePrice, true);
        // When Util.SystemLanguage() is false, the Chinese labels just written are overwritten
        // with English ones.
        if (!Util.SystemLanguage())
        {
            cropName = GameManager.Instance.groundList[0].transform.GetChild(0).GetComponent<CropsParent>().enName;
            transform.Find("TitleText").GetComponent<Text>().text = cropName + " Price";
            transform.Find("LvText").GetComponent<Text>().text = "Lv " + PlayerPrefs.GetInt("cropLevel", 1);
        }

        // Checked every frame: once coins cover the price, the button is made interactable and
        // given the enabled sprite.
        Observable.EveryUpdate().Where(_ => upgradePrice <= GameManager.Instance.totalCoin)
            .Subscribe(_ =>
            {
                GetComponent<Button>().interactable = true;
                transform.Find("Price").GetComponent<Image>().sprite = BtnImage;
                // The Tips hint shows only the first time this card becomes affordable, keyed by
                // the GameObject's name in PlayerPrefs; its yoyo scale loop (-1) repeats until the
                // object is gone.
                if (PlayerPrefs.GetInt(gameObject.name, 0) == 0)
                {
                    PlayerPrefs.SetInt(gameObject.name, 1);
                    if (!Util.SystemLanguage())
                    {
                        transform.Find("Tips").GetComponent<Text>().text = "Upgrade";
                    }
                    transform.Find("Tips").gameObject.SetActive(true);
                    transform.Find("Tips").DOScale(new Vector3(1.05f,1.05f,1.05f),0.15f).SetLoops(-1,LoopType.Yoyo);
                }
            }).AddTo(this);

        // Only the sprite is swapped here; interactable is not reset, so presses still reach
        // Upgrade and take its else branch.
        Observable.EveryUpdate().Where(_ => upgradePrice > GameManager.Instance.totalCoin)
            .Subscribe(_ =>
            {
                transform.Find("Price").GetComponent<Image>().sprite = unableBtnImage;
            }).AddTo(this);
    }

    public void Upgrade()
    {
        if (transform.Find("Tips").gameObject.activeSelf) {
            transform.Find("Tips").gameObject.SetActive(false);
        }
        Sequence s = DOTween.Sequence();
        // The balance is checked now, but the deduction and level change run inside a DOTween
        // sequence callback.
        if (upgradePrice <= GameManager.Instance.totalCoin)
        {
            clickTime = 0;
            s.AppendCallback(() =>
            {
                SoundManager.Instance.PlaySound((int)SoundManager.Sound.button);
                GameManager.Instance.totalCoin -= upgradePrice;
                level++;
                upgradePrice = Util.CropsNextLevelNeedCoin(level);
                PlayerPrefs.SetInt("cropLevel", level);
                GameManager.Instance.uiCanvas.GetComponent<UICanvas>().SetPlayerText();
                transform.Find("TitleText").GetComponent<Text>().text = cropName + "出价";
                transform.Find("LvText").GetComponent<Text>().text = "等级" + PlayerPrefs.GetInt("cropLevel", 1);
                transform.Find("Price/Text").GetComponent<Text>().text = Util.Decimal2String((decimal)upgradePrice, true);
                if (!Util.SystemLanguage())
                {
                    transform.Find("TitleText").GetComponent<Text>().text = cropName + " Price";
                    transform.Find("LvText").GetComponent<Text>().text = "Lv" + PlayerPrefs.GetInt("cropLevel", 1);
                }

                // Every ground's crop gets the new level and recomputes its output, so all plots
                // stay at one shared level.
                for (int i = 0; i < GameManager.Instance.groundList.Length; i++)
                {
                    GameObject ground = GameManager.Instance.groundList[i];
                    ground.transform.GetChild(0).GetComponent<CropsParent>().level = level;
                    ground.transform.GetChild(0).GetComponent<CropsParent>().SetOutputValue();
                }
            });
        }
        else
        {
            clickTime++;
            // With the default "clickTimes" of 5, the fifth unaffordable press opens the coin-free
            // panel, sets "nomoneyupgrade" and logs CoinNotEnougthShow, then the count starts
            // over.
            if (clickTime >= PlayerPrefs.GetInt("clickTimes", 5))
            {
                print("不够钱升级，弹出看广告");
                clickTime = 0;
                if (!Util.SystemLanguage())
                {
                    GameManager.Instance.uiCanvas.GetComponent<UICanvas>().coinFreeBg.Find("TextTitle").GetComponent<Text>().text = "More Coin";
                    GameManager.Instance.uiCanvas.GetComponent<UICanvas>().coinFreeBg.Find("Image/Text (1)").GetComponent<Text>().text = "You'll get";
                    GameManager.Instance.uiCanvas.GetComponent<UICanvas>().coinFreeBg.Find("TextTips").GetComponent<Text>().text = "Watch a video to earn some coins.";
                    GameManager.Instance.uiCanvas.GetComponent<UICanvas>().coinFreeBg.Find("BtnWatchVideo/Text").GetComponent<Text>().text = "OK";
                }
                GameManager.Instance.uiCanvas.GetComponent<UICanvas>().ShowCoinFree();
                PlayerPrefs.SetInt("nomoneyupgrade", 1);
                GameObject.Find("UmengManager").GetComponent<TiantiScript>().CoinNotEnougthShow();
            }
        }
    }

    /// <summary>
    /// Unity raises these mouse callbacks only for objects with a collider.
    /// </summary>
    void OnMouseDown()
    {
        transform.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 0.15f).SetEase(Ease.Linear);
        isDown = true;
    }

    void OnMouseEnter()
    {
        isIn = true;
    }

    void OnMouseUp()
    {
        transform.DOScale(new Vector3(1f, 1f, 1f), 0.15f).SetEase(Ease.Linear);
        // A release counts as a press only when the pointer is still over the card and no dialog
        // panel is open.
        if (!GameManager.Instance.uiCanvas.GetComponent<UICanvas>().dialogPanel.gameObject.activeSelf && isIn)
        {
            holdTime = 0;
            Upgrade();
        }
        isDown = false;
    }

    void OnMouseExit()
    {
        isIn = false;
    }

    /// <summary>
    /// While the pointer is held inside, holdTime builds up, and each time it passes 0.15 seconds
    /// Upgrade repeats with a haptic tap. At 60 fps that is every 10th frame (10 × 1/60 ≈ 0.167 s).
    /// While the dialog panel is open, repeats are skipped and holdTime keeps growing.
    /// </summary>
    void Update()
    {
        if (isIn && isDown)
        {
            holdTime += Time.deltaTime;
            if (holdTime > 0.15f)
            {
                if (!GameManager.Instance.uiCanvas.GetComponent<UICanvas>().dialogPanel.gameObject.activeSelf)
                {
                    holdTime = 0;
                    Util.Taptic(1);
                    Upgrade();
                }
            }
        }
    }
}
