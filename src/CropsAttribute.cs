using UnityEngine;

/// <summary>
/// Plain data holder for one crop slot; public fields so LitJson can map JSON keys of the same
/// names onto it by reflection.
/// </summary>
public class CropsAttribute {
    /// <summary>
    /// 等级
    /// </summary>
    public int level = 1;
    /// <summary>
    /// 产出
    /// </summary>
    public double outputValue;
    /// <summary>
    /// 生长时间
    /// </summary>
    public double growthCycle;
    /// <summary>
    /// 自动收获次数
    /// </summary>
    public double autoHarvestTimes;
    /// <summary>
    /// 升级消耗
    /// </summary>
    public double upgradeNeedCoin;
    public string id;
    public int state;
    /// <summary>
    /// 农作物名字
    /// </summary>
    public string cropsName;

    public CropsAttribute() {
    }

    /// <summary>
    /// Leaves id and state unset; only name, level and the four numeric stats are filled here.
    /// </summary>
    public CropsAttribute(string name, int level, double outputValue, double growthCycle, double autoHarvestTimes, double upgradeNeedCoin) {
        cropsName = name;
        this.level = level;
        this.outputValue = outputValue;
        this.growthCycle = growthCycle;
        this.autoHarvestTimes = autoHarvestTimes;
        this.upgradeNeedCoin = upgradeNeedCoin;
    }
}
