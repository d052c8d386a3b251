/*
 * Keeps a persistent object that fetches a date as JSON from a web endpoint and stores it in dj.
 * InitDate starts the fetch, and dj stays null until a response without error is parsed.
 */
using System.Collections;
using LitJson;
using UnityEngine;

public class DateObject : MonoBehaviour
{
    private static DateObject _instance;
    public DateJson dj;

    public static DateObject Instance
    {
        get { return _instance; }
    }

    private IEnumerator GetTime()
    {
        using WWW www = new WWW("http://valrorogames.example/Date.php");
        yield return www;
        // On failure, dj keeps its previous value.
        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
            print(www.text);
            dj = JsonMapper.ToObject<DateJson>(www.text);
            StopCoroutine("GetTime");
        }   
    }

    /// <summary>
    /// Kept across scene loads.
    /// </summary>
    private void Awake()
    {
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void InitDate()
    {
        StartCoroutine("GetTime");   
    }
}
