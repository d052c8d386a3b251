/*
 * Drives a button that shows the remaining free challenge chances as "n/3". Start compares the
 * saved "offline" time with today and clears the daily flags when a new day has begun. Three UniRx
 * watchers then each grant one chance the first time their condition holds: a new-day login, three
 * rewarded views, or a first challenge success. A tap plays a press animation. With chances left
 * it opens the challenge; otherwise it shows a dialog that dims the sources already claimed.
 */
using DG.Tweening;
using I2.Loc;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class JLTiaozhanBtn : MonoBehaviour
{
    
    /// <summary>
    /// In-memory copy of PlayerPrefs "tzTimes". It is reloaded from prefs before each increment, so
    /// the prefs value stays authoritative.
    /// </summary>
    [HideInInspector]
    public int tzTimes;

    public System.DateTime dstTime;
    [HideInInspector]
    public int todayWatchTimes;

    public Transform dialog;
    Button btn;
    void Start()
    {
        btn = GetComponent<Button>();

        if (!Util.SystemLanguage())
        {
            transform.Find("Text (1)").GetComponent<Text>().text = "Free Rewards";
            transform.Find("Image (1)/Text").GetComponent<Text>().text = "CLAIM";
        }


        // An empty value means no saved time exists. That case starts at one chance and sets
        // loginGet to 1, so the login watcher will not add a second chance the same day.
        if (PlayerPrefs.GetString("offline", "") != "")
        {
            dstTime = DateTimeUtil.GetTime(PlayerPrefs.GetString("offline", ""));
        }
        else
        {
            dstTime = System.DateTime.Now;
            tzTimes = 1;
            PlayerPrefs.SetInt("tzTimes", tzTimes);
            PlayerPrefs.SetInt("loginGet", 1);
        }

        // Compares dates only. A time saved at 23:59 yesterday against now at 00:01 still counts
        // as a new day.
        if (dstTime.Date < System.DateTime.Now.Date)
        {
            PlayerPrefs.SetInt("loginGet", 0);
            PlayerPrefs.SetInt("watchget", 0);
            PlayerPrefs.SetInt("tzget", 0);

            PlayerPrefs.SetInt("tzTimes", 0);
            PlayerPrefs.SetInt("todayWatchTimes", 0);
            PlayerPrefs.SetInt("firstTzSuccess", 0);

        }

        // Checks the predicate every frame and emits once, then completes. AddTo ends the
        // subscription when this component is destroyed. dstTime stays fixed, so a day rollover
        // during play also triggers it.
        Observable.First(Observable.EveryUpdate(), _ => dstTime.Date < System.DateTime.Now.Date && PlayerPrefs.GetInt("loginGet", 0) == 0
        ).Subscribe(_ =>
        {
            PlayerPrefs.SetInt("loginGet", 1);
            tzTimes = PlayerPrefs.GetInt("tzTimes");
            tzTimes++;
            PlayerPrefs.SetInt("tzTimes", tzTimes);
            SetText();
        }).AddTo(this);



        // Needs exactly 3. GDTReward.OnADClose raises todayWatchTimes by one per rewarded view, so
        // this fires on the third view.
        Observable.First(Observable.EveryUpdate(), _ => PlayerPrefs.GetInt("watchget", 0) == 0 && PlayerPrefs.GetInt("todayWatchTimes") == 3
        ).Subscribe(_ =>
        {
            PlayerPrefs.SetInt("watchget", 1);
            tzTimes = PlayerPrefs.GetInt("tzTimes");
            tzTimes++;
            PlayerPrefs.SetInt("tzTimes", tzTimes);
            SetText();
        }).AddTo(this);

        Observable.First(Observable.EveryUpdate(), _ => PlayerPrefs.GetInt("tzget", 0) == 0 && PlayerPrefs.GetInt("firstTzSuccess", 0) == 1
        ).Subscribe(_ =>
        {
            PlayerPrefs.SetInt("tzget", 1);
            tzTimes = PlayerPrefs.GetInt("tzTimes");
            tzTimes++;
            PlayerPrefs.SetInt("tzTimes", tzTimes);
            SetText();
        }).AddTo(this);

        Init();
    }

    void SetText()
    {
        // Shows the current count over a fixed 3, for example "2/3".
        btn.GetComponentInChildren<Text>().text = tzTimes + "/" + 3;
    }

    public void Init()
    {
        tzTimes = PlayerPrefs.GetInt("tzTimes");
        SetText();
    }

    public void GotoNormalTiaozhan()
    {
        // Disabled until the animation callback re-enables it, which blocks repeated taps during
        // the 0.3 s press.
        btn.interactable = false;
        SoundManager.Instance.PlaySound((int)SoundManager.Sound.button);
        Sequence itemSequence = DOTween.Sequence();
        // Scales down to 0.8 over 0.15 s and back over another 0.15 s through the two yoyo loops.
        itemSequence.Append(transform.DOScale(0.8f, 0.15f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        itemSequence.AppendCallback(() =>
        {
            btn.interactable=true;
            if (PlayerPrefs.GetInt("tzTimes") > 0)
            {
                GameManager.Instance.uiCanvas.GetComponent<UICanvas>().ShowNormalTiaozhan();
            }
            else
            {
                if(!Util.SystemLanguage())
                {
                    dialog.Find("Bg/TitleText").GetComponent<Text>().text = "Free Reward Challenge";
                    dialog.Find("Bg/ContentText").GetComponent<Text>().text = "Out of chance? Don't worry!";
                    dialog.Find("Bg/Items/Text1").GetComponent<Text>().text = "Watched 3 videos a day"; 
                    dialog.Find("Bg/Items/Text2").GetComponent<Text>().text = "First time enter the game";
                    dialog.Find("Bg/Items/Text3").GetComponent<Text>().text = "Completed Free Reward Challenge";
                    dialog.Find("Bg/OkBtn/Text").GetComponent<Text>().text = "OK";
                    dialog.Find("Bg/Text").GetComponent<Text>().text = "3 chances top everyday";
                }


                if (PlayerPrefs.GetInt("watchget", 0) == 1)
                {
                    // Alpha 120 out of 255 dims a claimed source, and its Image child is shown
                    // beside it.
                    Color32 c=dialog.Find("Bg/Items/Text1").GetComponent<Text>().color;
                    c.a = 120;
                    dialog.Find("Bg/Items/Text1").GetComponent<Text>().color = c;
                    dialog.Find("Bg/Items/Text1/Image").gameObject.SetActive(true);
                     
                }
                if (PlayerPrefs.GetInt("loginGet",0)==1)
                {
                    Color32 c = dialog.Find("Bg/Items/Text2").GetComponent<Text>().color;
                    c.a = 120;
                    dialog.Find("Bg/Items/Text2").GetComponent<Text>().color = c;
                    dialog.Find("Bg/Items/Text2/Image").gameObject.SetActive(true);
                }
                if (PlayerPrefs.GetInt("tzget",0)==1)
                {
                    Color32 c = dialog.Find("Bg/Items/Text3").GetComponent<Text>().color;
                    c.a = 120;
                    dialog.Find("Bg/Items/Text3").GetComponent<Text>().color = c;
                    dialog.Find("Bg/Items/Text3/Image").gameObject.SetActive(true);
                }


                // When all three sources are claimed, the content text says to come back tomorrow:
                // Chinese by default, English when the system language check fails.
                if (PlayerPrefs.GetInt("watchget") == 1 && PlayerPrefs.GetInt("loginGet") == 1 && PlayerPrefs.GetInt("tzget") == 1)
                {
                    dialog.Find("Bg/ContentText").GetComponent<Text>().text = "次数领完了，等明天再来吧！";
                    if (!Util.SystemLanguage())
                    {
                        dialog.Find("Bg/ContentText").GetComponent<Text>().text = "Out of chance, Come back tomorrow";
                    }

                }


                // Starts the panel at zero scale so that DOScale grows it to 1, with OutBack
                // overshooting slightly before settling.
                dialog.Find("Bg").localScale = Vector3.zero;

                dialog.gameObject.SetActive(true);
                dialog.Find("Bg").DOScale(1, 0.3f).SetEase(Ease.OutBack);
            }
        });

    }

    public void CloseDialog(Transform target)
    {
        target.GetComponent<Button>().interactable = false;
        SoundManager.Instance.PlaySound((int)SoundManager.Sound.button);
        Sequence itemSequence = DOTween.Sequence();
        // Pops the close button to 1.1 and back before the dialog hides, with the button disabled
        // meanwhile.
        itemSequence.Append(target.DOScale(1.1f, 0.15f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        itemSequence.AppendCallback(() =>
        {
            dialog.Find("Bg").localScale = Vector3.zero;
            dialog.gameObject.SetActive(false);
            target.GetComponent<Button>().interactable = true;
        });
    }

    /// <summary>
    /// Hides the dialog at once, with no sound or animation, and resets its scale to zero for the
    /// next open.
    /// </summary>
    public void JLPanelClickClose()
    {
        dialog.Find("Bg").localScale = Vector3.zero;
        dialog.gameObject.SetActive(false);
    }
}    
