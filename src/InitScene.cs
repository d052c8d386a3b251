/*
 * Runs once at startup. It optionally wipes all saved data, resets per-session PlayerPrefs flags,
 * and writes defaults only for keys that are missing. It also picks English or Chinese, fades in a
 * randomly chosen icon, and starts the ad and analytics components.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class InitScene : MonoBehaviour
{
    public bool clearData;
    public GameObject unityAds;
    public GameObject GDTAds;
    public GameObject umeng;
    private void Awake()
    {
        // DeleteAll runs first, so every default written below lands on an empty store.
        if (clearData)
            PlayerPrefs.DeleteAll();

        PlayerPrefs.SetInt("clickTimes", 5);
        PlayerPrefs.SetInt("isTiaozhan", 0);
        PlayerPrefs.SetInt("isNormalTiaozhan", 0);
        PlayerPrefs.SetInt("offlinelocked", 1);
        // Reading with a default and writing it back keeps any saved value and writes 1 only when
        // the key is absent.
        PlayerPrefs.SetInt("offlinesensibility", PlayerPrefs.GetInt("offlinesensibility", 1));
        PlayerPrefs.SetInt("moreoutputsensibility", PlayerPrefs.GetInt("moreoutputsensibility", 1));
        PlayerPrefs.SetInt("doubleoutputsensibility", PlayerPrefs.GetInt("doubleoutputsensibility", 1));
        PlayerPrefs.SetInt("tzfail", 0);
        PlayerPrefs.SetInt("knifeIndex0state", PlayerPrefs.GetInt("knifeIndex0state", 2));

        // Util.SystemLanguage returning false selects English.
        if (!Util.SystemLanguage())
        {
            I2.Loc.LocalizationManager.CurrentLanguage = "English";
        }
        else
        {
            I2.Loc.LocalizationManager.CurrentLanguage = "Chinese";
        }
        // The int overload of Random.Range excludes the maximum, so the index runs from 0 to
        // Length − 1.
        icon.sprite = iconList[Random.Range(0, iconList.Length)];
        Color32 c1 = new Color32(255, 255, 255, 255);
        icon.gameObject.SetActive(true);
        icon.DOColor(c1, 0.2f);

        // Recreates the Java object on the ad component and then requests permissions through that
        // new object.
        GDTAds.GetComponent<GDTReward>().GetJO();
        GDTAds.GetComponent<GDTReward>().ApplyPermission();

        umeng.GetComponent<TiantiScript>().Init();
        unityAds.GetComponent<UnityAdsScripte>().Init();
        TapDB.onStart("YOUR_TAPDB_APP_ID", "Taptap", "", false);

    }
    public Sprite[] iconList;
    public Image icon;

}
