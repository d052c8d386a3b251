using UnityEngine;

/// <summary>
/// Root of a crop prefab (its Image is the crop's icon); every child is a Crops.
/// </summary>
public class CropsParent : MonoBehaviour
{
    public string cropsName;
    public string enName;
    /// <summary>
    /// 出价等级 (PlayerPrefs "cropLevel")
    /// </summary>
    public int level = 1;

    public void Init()
    {
        SetGrowthCycle();
        SetOutputValue();
        foreach (Transform t in transform)
        {
            t.GetComponent<Crops>().state = State.Start;
        }
    }

    /// <summary>
    /// The upgraded growth time, or each crop's own while none is saved.
    /// </summary>
    public void SetGrowthCycle()
    {
        foreach (Transform t in transform)
        {
            Crops crops = t.GetComponent<Crops>();
            crops.growthCycle = PlayerPrefs.GetFloat("growthCycle", crops.growthCycle);
        }
    }

    /// <summary>
    /// Output is the prefab's output times the price level, so repeated calls don't compound.
    /// </summary>
    public void SetOutputValue()
    {
        Transform prefab = GameManager.Instance.cropsPrefabs[PlayerPrefs.GetInt("cropsType", 0)].transform;
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).GetComponent<Crops>().outputValue = prefab.GetChild(i).GetComponent<Crops>().outputValue * level;
        }
    }
}
