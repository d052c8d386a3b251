/*
 * On Awake, copies cropName into the child TitleText's Text label.
 */
using UnityEngine;
using UnityEngine.UI;

public class CropCard : MonoBehaviour
{
    public string cropName;

    private void Awake()
    {
        transform.Find("TitleText").GetComponent<Text>().text = cropName;
    }
}
