/*
 * Runs one timed buff whose state is kept in PlayerPrefs under buffName plus "state" (1 means
 * active) and buffName plus "second" (seconds left). On start, an active buff is reduced by the
 * time since the saved "offline" timestamp, or cleared. The button handlers set flag and open a UI
 * panel. A per-frame watcher sees flag with state 1, stops the glow and sends WatchVideoSuccessFor
 * plus buffName. That message only reaches a handler here for "coin" or "profit", and it restarts
 * CountDown. While state is 0, IPlayLight pulses the glow image.
 */
using System;
using System.Collections;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class BuffDouble : MonoBehaviour
{
    public bool flag;
    public string buffName;
    public Image lightImage;
    public Text textTime;

    public bool isPlay;
    public DateTime dstTime;
    private Tween glowTween;

    private void Start()
    {
        if (PlayerPrefs.GetInt(buffName + "state") == 1)
        {
            // First makes this run once, on the first frame GameManager.Instance.dj exists.
            if (!flag)
                Observable.First(Observable.EveryUpdate().Where(l => GameManager.Instance.dj != null))
                    .Subscribe(l =>
                    {
                        string str = PlayerPrefs.GetString("offline");
                        if (str != "")
                        {
                            var timeOld = DateTimeUtil.GetTime(str);
                            var timeNow = GameManager.Instance.dj.Date();
                            var span = timeNow - timeOld;
                            // For example, 600 seconds stored and 605 elapsed clears the buff,
                            // while 200 elapsed leaves 400.
                            if (span.TotalSeconds > PlayerPrefs.GetInt(buffName + "second"))
                            {
                                flag = false;
                                PlayerPrefs.SetInt(buffName + "state", 0);
                                PlayerPrefs.SetInt(buffName + "second", 0);
                            }
                            else
                            {
                                // If the current time is not later than the saved time, the buff
                                // is cleared rather than kept.
                                if (DateTime.Compare(timeNow, timeOld) > 0)
                                {
                                    flag = true;
                                    PlayerPrefs.SetInt(buffName + "second", (int) (PlayerPrefs.GetInt(buffName + "second") - span.TotalSeconds));
                                }
                                else
                                {
                                    flag = false;
                                    PlayerPrefs.SetInt(buffName + "state", 0);
                                    PlayerPrefs.SetInt(buffName + "second", 0);
                                }
                            }
                        }
                    }).AddTo(this);
        }


        // Clearing flag makes this fire once each time flag is set while state is 1.
        Observable.EveryUpdate().Where(l => flag && PlayerPrefs.GetInt(buffName + "state") == 1).Subscribe(l =>
        {
            flag = false;
            glowTween.Pause();
            glowTween.Kill();
            Color color = Color.white;
            color.a = 0;
            lightImage.color = color;
            SendMessage("WatchVideoSuccessFor" + buffName);
        }).AddTo(this);

        // Setting isPlay stops a restart on every frame. Each time IPlayLight clears isPlay, the
        // next frame restarts the glow loop from its 30-second wait.
        Observable.EveryUpdate().Where(l => PlayerPrefs.GetInt(buffName + "state") == 0 && !isPlay).Subscribe(l =>
        {
            isPlay = true;
            StopPlay();
            StartCoroutine("IPlayLight");
        }).AddTo(this);
    }

    public void StopPlay()
    {
        StopCoroutine("IPlayLight");
        lightImage.DOColor(new Color32(255, 255, 255, 0), 1f);
    }

    IEnumerator IPlayLight()
    {
        while (true)
        {
            // Real-time waits ignore Time.timeScale.
            yield return new WaitForSecondsRealtime(30);
            // Twelve one-second yoyo loops last 12 seconds, matching the wait that follows.
            glowTween = lightImage.DOColor(new Color32(255, 255, 255, 255), 1f).SetEase(Ease.Linear).SetLoops(12, LoopType.Yoyo);
            yield return new WaitForSecondsRealtime(12);
            lightImage.DOColor(new Color32(255, 255, 255, 0), 1f);
            isPlay = false;
        }
    }

    IEnumerator CountDown()
    {
        int countTime = PlayerPrefs.GetInt(buffName + "second");
        // If 0 or fewer seconds are stored, the loop never runs.
        var play = countTime > 0;

        while (play)
        {
            string dateStr = "";
            countTime = PlayerPrefs.GetInt(buffName + "second");
            countTime--;
            // This shows the stored value before the decrement. From 3 stored, it shows 3 and
            // saves 2. At 1 stored, countTime becomes 0, and the text resets and state clears.
            dateStr = DateTimeUtil.ParseTimeSeconds(PlayerPrefs.GetInt(buffName + "second"));

            textTime.text = dateStr;
            if (countTime <= 0)
            {
                textTime.text = "00:00:00";
                PlayerPrefs.SetInt(buffName + "state", 0);
                isPlay = false;
                StopCoroutine("CountDown");
            }

            PlayerPrefs.SetInt(buffName + "second", countTime);
            yield return new WaitForSeconds(1f);
        }
    }

    public void ShowWatchVideoForCoin(Transform t)
    {
        SoundManager.Instance.PlaySound((int)SoundManager.Sound.button);

        flag = true;
        Sequence seq = DOTween.Sequence();
        // The target scales to 1.1 and back in 0.4 seconds before the panel opens.
        seq.Append(t.DOScale(1.1f, .2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        seq.AppendCallback(() => { GameManager.Instance.uiCanvas.GetComponent<UICanvas>().ShowBuffDoublecoin(); });
    }

    public void ShowWatchVideoForProfit(Transform t)
    {
        SoundManager.Instance.PlaySound((int)SoundManager.Sound.button);

        flag = true;
        Sequence seq = DOTween.Sequence();
        seq.Append(t.DOScale(1.1f, .2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        seq.AppendCallback(() => { GameManager.Instance.uiCanvas.GetComponent<UICanvas>().ShowBuffDoubleprofit(); });
    }

    public void WatchVideoSuccessForcoin()
    {
        PlayerPrefs.SetInt(buffName + "state", 1);
        StopCoroutine("IPlayLight");
        // Stopping any running countdown first keeps two countdowns from each decrementing the
        // same key every second.
        StopCoroutine("CountDown");
        StartCoroutine("CountDown");
    }

    public void WatchVideoSuccessForprofit()
    {
        PlayerPrefs.SetInt(buffName + "state", 1);
        StopCoroutine("IPlayLight");
        StopCoroutine("CountDown");
        StartCoroutine("CountDown");
    }
}
