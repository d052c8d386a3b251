/*
 * Saves and loads progress as JSON in Data/gamedata.json under Application.dataPath, using
 * LitJson. ReadData parses an existing file into a GameData and copies level, coins and upgrade
 * progress into the UICanvas reached through GameManager.Instance. If the Data folder is missing,
 * it writes a default file instead. WriteData rebuilds the whole file from GameManager's fields
 * and the crop under each ground, using the key names ReadData maps back.
 */
using System.IO;
using LitJson;
using UnityEngine;

public class DataManager : MonoBehaviour {

    // Use this for initialization
    void Start () {
	}
    public void ReadData() {
        // An existing file is only read here, and the return below skips the branch that writes
        // defaults.
        if (File.Exists(Application.dataPath + "/Data/gamedata.json")) {
            string path = Application.dataPath + "/Data/gamedata.json";
            string str = File.ReadAllText(path);
            print(str);
            // JsonMapper fills public fields whose names match the JSON keys, so the keys written
            // in this file must keep these exact names.
            GameData data = JsonMapper.ToObject<GameData>(str);
            GameManager.Instance.uiCanvas.GetComponent<UICanvas>().textPlayerLevel.text = "等级" + data.playerLevel;
            GameManager.Instance.uiCanvas.GetComponent<UICanvas>().textTotalCoin.text = data.totalCoin.ToString();
            GameManager.Instance.uiCanvas.GetComponent<UICanvas>().textProgress.text = data.currLevelCoin + " / " + data.nextLevelNeedCoin;
            // The slider runs from 0 to nextLevelNeedCoin with currLevelCoin as its value, so 30
            // of 120 fills a quarter of it.
            GameManager.Instance.uiCanvas.GetComponent<UICanvas>().upgradeProgress.maxValue = (float) data.nextLevelNeedCoin;
            GameManager.Instance.uiCanvas.GetComponent<UICanvas>().upgradeProgress.minValue = 0;
            GameManager.Instance.uiCanvas.GetComponent<UICanvas>().upgradeProgress.value = (float) data.currLevelCoin;
            foreach (CropsAttribute attribute in data.cropsList) {
                print(Util.UnicodeToString(attribute.cropsName));
            }
            return;
        }
        // Defaults are written only when the Data folder itself is missing; a folder without the
        // file leaves everything unchanged.
        if (!Directory.Exists(Application.dataPath + "/Data")) {
            Directory.CreateDirectory(Application.dataPath + "/Data");
            JsonData json = new JsonData();
            json["playerLevel"] = 1;
            json["totalCoin"] = 0;
            json["currLevelCoin"] = 0;
            json["nextLevelNeedCoin"] = 0;
            json["cropsList"] = new JsonData();

            // Writes one placeholder crop entry per ground, each with the same fixed id and zeroed
            // stats.
            foreach (GameObject obj in GameManager.Instance.groundList) {
                JsonData cropJson = new JsonData();
                cropJson["id"] = "fadfadsfadsfasdf";
                cropJson["state"] = 0;
                cropJson["cropsName"] = "";
                cropJson["level"] = 0;
                cropJson["growthCycle"] = 0;
                cropJson["outputValue"] = 0;
                cropJson["autoHarvestTimes"] = 0;
                cropJson["upgradeNeedCoin"] = 0;
                json["cropsList"].Add(cropJson);
            }
            string str = json.ToJson();
            using (StreamWriter sw = new StreamWriter(Application.dataPath + "/Data/gamedata.json")) {
                sw.Write(str);
            }
        }        
    }

    public void WriteData() {
        JsonData json = new JsonData();
        json["playerLevel"] = GameManager.Instance.playerLevel;
        // The casts are needed because JsonData converts implicitly from int, long, double, bool
        // and string, not from float.
        json["totalCoin"] = (double) GameManager.Instance.totalCoin;
        json["currLevelCoin"] = (double)GameManager.Instance.currLevelCoin;
        json["nextLevelNeedCoin"] = (double)GameManager.Instance.nextLevelNeedCoin;
        json["cropsList"] = new JsonData();
        // Each ground must hold a CropsParent as child 0, which in turn holds a Crops as its own
        // child 0, or GetChild fails.
        foreach (GameObject obj in GameManager.Instance.groundList) {
            CropsParent parent = obj.transform.GetChild(0).GetComponent<CropsParent>();
            Crops crops = parent.transform.GetChild(0).GetComponent<Crops>();
            JsonData cropJson = new JsonData();
            cropJson["id"] = obj.name;
            cropJson["state"] = (int) crops.state;
            cropJson["cropsName"] = parent.cropsName;
            cropJson["level"] = parent.level;
            cropJson["growthCycle"] = (double) crops.growthCycle;
            cropJson["outputValue"] = (double) crops.outputValue;
            cropJson["autoHarvestTimes"] = (double) crops.autoHarvestTimes;
            // The cost is recomputed from the level on every save rather than copied from a stored
            // value.
            cropJson["upgradeNeedCoin"] = (double) Util.CropsNextLevelNeedCoin(parent.level);
            json["cropsList"].Add(cropJson);
        }
        string str = json.ToJson();
        // Replaces the file's whole contents.
        using (StreamWriter sw = new StreamWriter(Application.dataPath + "/Data/gamedata.json")) {
            sw.Write(str);
        }
    }
}
