using UnityEngine;

/// <summary>
/// 穿山甲 rewarded video wrapper: AndroidJavaObject needs the Android runtime.
/// </summary>
public class CSJManager : MonoBehaviour
{
    public string codeId;
    AndroidJavaObject jo;

    private void Awake()
    {
        jo = new AndroidJavaObject("com.valroro.valrorolib.CSJRewardActivity");
    }

    public void LoadRewardAd()
    {
        jo.Call("loadRewardAd", codeId);
    }
}
