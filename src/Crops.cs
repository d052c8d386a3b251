using UnityEngine;

/// <summary>
/// One crop of a crop prefab. It grows for growthCycle seconds (faster while the player taps),
/// is then ripe, and in the normal game harvests itself after autoHarvestTimes seconds.
/// </summary>
public class Crops : MonoBehaviour
{
    public State state;
    public float growthCycle;
    public float autoHarvestTimes;
    public float outputValue;
    /// <summary>
    /// 生长或成熟后已经过的时间
    /// </summary>
    private float time;

    private void Update()
    {
        if (state == State.Start)
        {
            time += Time.deltaTime;
            if (GameManager.Instance.bTapAddSpeed)
            {
                time += GameManager.Instance.tapAddSpeedTime;
            }
            if (time >= growthCycle)
            {
                time = 0;
                state = State.Finish;
            }
        }
        else if (PlayerPrefs.GetInt("isTiaozhan", 0) == 0 && PlayerPrefs.GetInt("isNormalTiaozhan", 0) == 0)
        {
            time += Time.deltaTime;
            // 成熟后自动收获
            if (time >= autoHarvestTimes)
            {
                state = State.Start;
                PlayHarvestEffect();
            }
        }
    }

    /// <summary>
    /// Pays this crop's harvest with the running buffs and working helpers, then lets it grow again.
    /// </summary>
    public void PlayHarvestEffect()
    {
        time = 0;
        bool tiaozhan = PlayerPrefs.GetInt("isTiaozhan", 0) == 1 || PlayerPrefs.GetInt("isNormalTiaozhan", 0) == 1;
        TiaozhanCanvas tiaozhanCanvas = GameManager.Instance.tiaozhanCanvas.GetComponent<TiaozhanCanvas>();
        if (tiaozhan && !tiaozhanCanvas.canPlay)
        {
            return;
        }
        float coin = outputValue;
        //双倍金币
        if (PlayerPrefs.GetInt("coinstate", 0) == 1)
        {
            coin *= 2;
        }
        //小绿工作中，出售价格提升
        if (PlayerPrefs.GetInt("moreoutputstate", 0) == 1)
        {
            coin *= 1 + (6 + (PlayerPrefs.GetInt("moreoutputsensibility", 1) - 1) * 8) / 100f;
        }
        //双倍采集
        if (PlayerPrefs.GetInt("profitstate", 0) == 1 || (PlayerPrefs.GetInt("doubleoutputstate", 0) == 1
            && Random.value < (6 + (PlayerPrefs.GetInt("doubleoutputsensibility", 1) - 1) * 8) / 100f))
        {
            coin *= 2;
        }
        GameManager.Instance.totalCoin += coin;
        GameManager.Instance.currLevelCoin += coin;
        if (tiaozhan)
        {
            tiaozhanCanvas.UpgradeProgressChange();
        }
        else
        {
            UICanvas uiCanvas = GameManager.Instance.uiCanvas.GetComponent<UICanvas>();
            // 先移动进度条（会被限制在最大值），进阶关卡读取的是进度条
            uiCanvas.upgradeProgress.value = GameManager.Instance.currLevelCoin;
            uiCanvas.UpgradeProgressChange();
        }
        SoundManager.Instance.PlaySound(23);
    }
}
