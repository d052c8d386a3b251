using UnityEngine;

/// <summary>
/// Shape of gamedata.json; field names are the JSON keys LitJson maps.
/// </summary>
public class GameData {

    /// <summary>
    /// 等级
    /// </summary>
    public int playerLevel;
    /// <summary>
    /// 金币
    /// </summary>
    public double totalCoin;
    /// <summary>
    /// 经验
    /// </summary>
    public double currLevelCoin;
    /// <summary>
    /// 距离升级需要的经验
    /// </summary>
    public double nextLevelNeedCoin;
    /// <summary>
    /// 农作物列表
    /// </summary>
    public CropsAttribute[] cropsList;

}
