using UnityEngine;

/// <summary>
/// Shows the rewarded video of the "GDT" object, or asks it to load one when none is ready.
/// </summary>
public class ShowAdManager : MonoBehaviour
{
    private static ShowAdManager _instance;

    public static ShowAdManager Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        _instance = this;
    }

    public void ShowAd()
    {
        GDTReward reward = GameObject.Find("GDT").GetComponent<GDTReward>();
        if (reward.IsReady())
        {
            reward.ShowReward();
        }
        else
        {
            reward.LoadReward();
        }
    }
}
