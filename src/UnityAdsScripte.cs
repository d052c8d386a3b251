/*
 * Init passes the Inspector-set gameId and testMode to Advertisement.Initialize; nothing happens
 * until it is called.
 */
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Unity Ads wrapper.
/// </summary>
public class UnityAdsScripte : MonoBehaviour
{
    public string gameId;
    public bool testMode;

    public void Init()
    {
        Advertisement.Initialize(gameId, testMode);
    }
}
