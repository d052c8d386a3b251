/*
 * Forwards banner calls to an Android Java object created in Awake, passing the Inspector's appId
 * and posId when loading. Every call method needs Awake to have run first. OnNoAD takes an error
 * string and shows it in the Text on the scene object named Information.
 */
using UnityEngine;
using UnityEngine.UI;

public class GDTBanner : MonoBehaviour {

    public string appId;
    public string posId;

    private GDTBanner _instance;
    AndroidJavaObject jo;

    public GDTBanner Instance {
        get {
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            _instance = this;
            jo = new AndroidJavaObject("com.valroro.valrorolib.BannerAdActivity");
        }
    }

    /// <summary>
    /// 销毁Banner
    /// </summary>
    public void DestoryBannerAd() {
        jo.Call("destoryBannerAd");
    }

    public void LoadBanner() {
        jo.Call("loadBanner", appId, posId);
    }
    
   
    /// <summary>
    /// 显示Banner广告
    /// </summary>
    public void ShowBanner()
    {
        jo.Call("showBannerAd");
    }

    /// <summary>
    /// 广告加载失败后调用
    /// </summary>
    /// <param name="err"></param>
    public void OnNoAD(string err) {
        // GameObject.Find returns only active objects, so an inactive Information object makes
        // this line fail.
        GameObject.Find("Information").GetComponent<Text>().text = err;
    }
}
