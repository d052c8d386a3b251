/*
 * Test hooks: Change sets crop growth cycles from an input field, and HarvestChange stores a
 * toggle value in isDouble.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
public class Test : MonoBehaviour
{
    public InputField input;

    public bool isDouble;

    public void Change() {
        for (int i = 0; i < GameManager.Instance.groundList.Length; i++) {
            // Only grounds in the Empty state are changed. int.Parse throws on text that is not a
            // whole number.
            if (GameManager.Instance.groundList[i].GetComponent<Ground>().groundState == GroundState.Empty)
            {
                foreach (Transform trans in GameManager.Instance.groundList[i].transform.GetChild(0))
                {
                    trans.GetComponent<Crops>().growthCycle = int.Parse(input.text);
                }
            }
        }
    }

    public void HarvestChange(bool b)
    {
        isDouble = b;
    }

}
