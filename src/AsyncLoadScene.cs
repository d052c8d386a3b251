/*
 * Shows a loading screen while another scene loads in the background, then switches to it. Start
 * waits one second and begins the load with activation held back. Update then moves a displayed
 * percentage toward the real progress one step per frame. When the percentage reaches 100, it
 * starts background music and lets the new scene activate once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
public class AsyncLoadScene : MonoBehaviour
{
    private AsyncOperation async;
    public bool canGoto = true;
    public int sceneIndex = (int)ESceneType.MainScene;
    /// <summary>
    /// The displayed percentage, from 0 to 100, which rises by one per frame.
    /// </summary>
    public uint _nowprocess;
    public Text progressText;
    public Slider progressSilder;
    void Awake()
    {
    }
    void Start()
    {
        _nowprocess = 0;
        StartCoroutine(LoadScene(sceneIndex));
    }

    void Update()
    {
        if (async == null)
            return;
        // Unity stops reporting progress at 0.9 while activation is held back, so any value from
        // 0.9 up counts as 100. For example, progress 0.45 gives 45.
        uint toProcess = async.progress < 0.9f ? (uint)(async.progress * 100) : 100;
        if (_nowprocess < toProcess)
        {
            ++_nowprocess;
            progressSilder.value = _nowprocess;
            // With a slider maxValue of 100, a value of 45 shows as "45%".
            progressText.text = (_nowprocess / progressSilder.maxValue * 100).ToString("F0") + "%";
        }
        // canGoto makes this block run only once. The random track number is 1 to 4, because the
        // integer upper bound of Random.Range is excluded.
        if (_nowprocess == 100 && canGoto == true)
        {
            progressSilder.value = _nowprocess;
            SoundManager.Instance.PlayMusic(Random.Range(1, 5), true);
            async.allowSceneActivation = true;
            canGoto = false;
        }
    }

    void OnGUI()
    {
        if (_nowprocess < 1)
        {
            return;
        }
    }

    private IEnumerator LoadScene(int index)
    {
        yield return new WaitForSeconds(1f);
        async = SceneManager.LoadSceneAsync(index);
        // Holding activation keeps the new scene from appearing until Update allows it.
        async.allowSceneActivation = false;
        yield return async;
    }
}
