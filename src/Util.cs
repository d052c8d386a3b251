using System.Text.RegularExpressions;
using MoreMountains.NiceVibrations;
using UnityEngine;

public static class Util
{
    /// <summary>
    /// 系统语言是否为中文
    /// </summary>
    public static bool SystemLanguage()
    {
        return Application.systemLanguage == UnityEngine.SystemLanguage.Chinese
               || Application.systemLanguage == UnityEngine.SystemLanguage.ChineseSimplified
               || Application.systemLanguage == UnityEngine.SystemLanguage.ChineseTraditional;
    }

    /// <summary>
    /// Coin text: whole coins below 1000, else two decimals and a unit (1.50K, 2.35M) when
    /// shortUnit is true.
    /// </summary>
    public static string Decimal2String(decimal value, bool shortUnit)
    {
        string[] units = { "K", "M", "B", "T" };
        int unit = -1;
        // A unit's value is compared as it will be shown, so 999.999K reads 1.00M, not 1000.00K.
        while (shortUnit && (unit < 0 ? value : decimal.Round(value, 2)) >= 1000 && unit < units.Length - 1)
        {
            value /= 1000;
            unit++;
        }
        return unit < 0 ? decimal.Floor(value).ToString() : value.ToString("F2") + units[unit];
    }

    /// <summary>
    /// 震动, only while vibration is on in the settings
    /// </summary>
    public static void Taptic(int level)
    {
        if (PlayerPrefs.GetInt("vibate", 1) == 1)
        {
            MMVibrationManager.Haptic(level == 1 ? HapticTypes.LightImpact : HapticTypes.MediumImpact);
        }
    }

    /// <summary>
    /// Turns \uXXXX escapes, as LitJson writes them, back into characters.
    /// </summary>
    public static string UnicodeToString(string str)
    {
        return Regex.Replace(str, @"\\u([0-9a-fA-F]{4})", m => ((char)System.Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
    }

    public static float PlayerNextLevelNeedCoin(int level)
    {
        return Mathf.Pow(level, 2.5f) + 20;
    }

    public static float CropsNextLevelNeedCoin(int level)
    {
        return Mathf.Pow(level, 2.2f) + 10;
    }

    public static float PropUpgradeNeedCoin(int level)
    {
        return Mathf.Pow(level, 2.6f) + 15;
    }
}
