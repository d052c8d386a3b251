/*
 * Runs the main farm scene. Awake configures language, screen and frame rate, picks one of three
 * modes from PlayerPrefs flags, and plants the saved crop prefab at the saved level under every
 * ground; the normal mode also restores coins, fetches the time and schedules a one-time hint.
 * Start wires UniRx per-frame streams for press, hold and release, where Pet-layer presses call
 * ClickAccelerate and raise the count that PlaySound reads. The leave time is saved on quit and on
 * focus loss, and OfflineCtl waits for GetTime to fill dj before turning the elapsed time into
 * coins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using LitJson;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class GameManager : MonoBehaviour
{
	private static GameManager _instance;
	/// <summary>
	/// 玩家等级
	/// </summary>
	public int playerLevel;
	/// <summary>
	/// 玩家拥有的总金币
	/// </summary>
	public float totalCoin;
	/// <summary>
	/// 玩家在当前等级拥有的金币
	/// </summary>
	public float currLevelCoin;
	/// <summary>
	/// 玩家升级至下一级需要的金币
	/// </summary>
	public float nextLevelNeedCoin;
	
	public GameObject targetRoot;
	public GameObject[] cropsPrefabs;
	/// <summary>
	/// 充当作物种植地
	/// </summary>
	public GameObject[] groundList;
	/// <summary>
	/// UI界面
	/// </summary>
	public GameObject uiCanvas;
	public GameObject gameCanvas;
	/// <summary>
	/// 挑战界面
	/// </summary>
	public GameObject tiaozhanCanvas;
	/// <summary>
	/// 快速点击的时候使作物快速生长的开关
	/// </summary>
	public bool bTapAddSpeed;
	/// <summary>
	/// 快速点击的时候使作物快速生长的时间
	/// </summary>
	public float tapAddSpeedTime;
	/// <summary>
	/// 升级需要跳转到的动物的父物体
	/// </summary>
	public GameObject aiRoot;

	/// <summary>
	/// 离线X2按钮
	/// </summary>
	public GameObject offlineSprite;

	/// <summary>
	/// 解锁xxx后X2产量
	/// </summary>
	public GameObject moreOutputSprite;

	/// <summary>
	/// 看广告X2产量按钮
	/// </summary>
	public GameObject doubleOutputSprite;
	public float offlineTotalCoin;
	public Image bgImage;
	public Sprite[] bgList;
	/// <summary>
	/// 快招悬浮窗
	/// </summary>
	public Text comingSoonText;
	/// <summary>
	/// 穿山甲
	/// </summary>
	public CSJManager csj;

	public static GameManager Instance {
		get { return _instance; }
	}

	public string offlineStr;
	/// <summary>
	/// Scales targetRoot to 90% and lifts BottomPanel to anchored Y 220 only when the device model
	/// matches a listed identifier.
	/// </summary>
	public void SetGridLayoutAlignment()
	{
		string deviceModel = SystemInfo.deviceModel;
		bool bIphoneX = deviceModel.Equals("iPhone10,3") ||
		                deviceModel.Equals("iPhone10,6") ||
		                deviceModel.Equals("iPhone11,8") ||
		                deviceModel.Equals("iPhone11,2") ||
		                deviceModel.Equals("iPhone11,6");
		int index = deviceModel.IndexOf("iPad");
		if (bIphoneX) {
			targetRoot.transform.localScale = Vector3.one * 0.9f;
			uiCanvas.transform.Find("BottomPanel").GetComponent<RectTransform>().DOAnchorPosY(220f, 0);
		}
	}

	/// <summary>
	/// 截图按键
	/// </summary>
	private void Update() {
		if (Input.GetKeyDown(KeyCode.Space)) {
			ScreenCapture.CaptureScreenshot("img.png");
		}
	}
	
	/// <summary>
	/// 弹出超人评论窗口
	/// </summary>
	public void OnShowAppReview()
	{
		GJCNativeShare.Instance.ShowAppStoreReview();
	}
	
	/// <summary> 
	/// 原生回调消息处理 
	/// </summary> 
	/// <param name="msg"></param> 
	private void OnNativeEvent(string msg)
	{
		print("OnNativeEvent: " + msg);
	}


	/// <summary>
	/// startTime is the Unix epoch shifted to local time, and ticks are 100 ns, so one second past
	/// it gives 10,000,000 ticks and returns 1000.
	/// </summary>
	public long ConvertDateTimeToInt(System.DateTime time) {
		System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0, 0));
		long t = (time.Ticks - startTime.Ticks) / 10000; //除10000调整为13位     
		return t;
	} 

	/// <summary>
	/// 字符串转日期格式
	/// </summary>
	/// <param name="timeStamp"></param>
	/// <returns></returns>
	public DateTime ConvertStringToDateTime(string timeStamp) {
		DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
		// Appending four zeros turns a millisecond stamp into ticks, reversing
		// ConvertDateTimeToInt: "1000" becomes one second. long.Parse throws on a non-numeric
		// stamp.
		long lTime = long.Parse(timeStamp + "0000");
		TimeSpan toNow = new TimeSpan(lTime);
		return dtStart.Add(toNow);
	}

	public GameObject finger;
	private void Awake() {
		if (!Util.SystemLanguage()) {
			I2.Loc.LocalizationManager.CurrentLanguage = "English";
		} else {
			I2.Loc.LocalizationManager.CurrentLanguage = "Chinese";
		}
		//震动初始化
		MoreMountains.NiceVibrations.MMVibrationManager.iOSInitializeHaptics();
		InitKnife();
		//一直保持常亮
		Screen.sleepTimeout = SleepTimeout.NeverSleep;     
		//设置帧率
		Application.targetFrameRate = 60;
		knife.transform.position = new Vector3(1, 2, 0);
		// The setup above runs even on a duplicate, before it is destroyed here.
		if (_instance != null && _instance != this) {
			Destroy(gameObject);
			return;
		} else {
			_instance = this;
		}
		SetGridLayoutAlignment();
		playerLevel = PlayerPrefs.GetInt("playerLevel", 1);
		//获取最后种的作物,从而确定背景图片
		bgImage.sprite = bgList[Mathf.Clamp(PlayerPrefs.GetInt("cropsType", 0), 0, bgList.Length - 1)];
		
		// With neither flag set, the normal mode runs; if both are set, isTiaozhan wins because
		// its branch is tested first.
		if (PlayerPrefs.GetInt("isTiaozhan", 0) == 0 && PlayerPrefs.GetInt("isNormalTiaozhan", 0) == 0 ) {
			//获取当前游戏时间
			StartCoroutine("GetTime");
			//一开局就解锁了作物的时候会放ta的音效
			if (PlayerPrefs.GetInt("getnewcrop", 0) == 1) {
				PlayerPrefs.SetInt("getnewcrop", 0);
				SoundManager.Instance.PlaySound(SOUNDDATAENUM.解锁农作物);
				SoundManager.Instance.PlayMusic(Random.Range(1, 5), true);
			}
			aiRoot.SetActive(true);
			totalCoin = PlayerPrefs.GetFloat("totalCoin", 0);
			currLevelCoin = PlayerPrefs.GetFloat("currCoin", 0);
			nextLevelNeedCoin = Util.PlayerNextLevelNeedCoin(playerLevel);
			uiCanvas.SetActive(true);
			tiaozhanCanvas.SetActive(false);
			//若通关
			if (PlayerPrefs.GetInt("cropsType", 0) == cropsPrefabs.Length) {
				print("解锁所有农作物了");
				comingSoonText.text = "你已解锁所有农作物";
				if (!Util.SystemLanguage()) {
					comingSoonText.text = "You've unlocked all the crops.";
				}
				comingSoonText.gameObject.SetActive(true);
				Color32 c1 = comingSoonText.color;
				c1.a = 255;
				comingSoonText.color = c1;
				return;
			}
			//初始化作物
			for (int i = 0; i < groundList.Length; i++) {
				// Each ground gets its own instance, renamed to drop the (Clone) suffix; level is
				// set before Init so that Init sees it.
				GameObject obj = Instantiate(cropsPrefabs[PlayerPrefs.GetInt("cropsType", 0)]);
				obj.name = cropsPrefabs[PlayerPrefs.GetInt("cropsType", 0)].name;
				obj.transform.SetParent(groundList[i].transform, false);
				obj.transform.localPosition = Vector3.zero;
				obj.GetComponent<CropsParent>().level = PlayerPrefs.GetInt("cropLevel", 1);
				obj.GetComponent<CropsParent>().Init();
			}

			//指引
			Observable.First(Observable.EveryUpdate(),  
					_ => Time.time > 8 && PlayerPrefs.GetInt("first", 0) == 0)  
				.Subscribe(_ => {
					PlayerPrefs.SetInt("first", 1);
					comingSoonText.gameObject.SetActive(true);
					var content = Util.SystemLanguage() ? "点击屏幕种植农作物" : "Click the screen to plant crops";
					comingSoonText.text = content;
					finger.SetActive(true);
					Color32 c = comingSoonText.color;
					c.a = 255;
					comingSoonText.DOColor(c, 0.2f);
					Observable.First(Observable.EveryUpdate(), 
							x => Time.time > 8 + 8)
						.Subscribe(i => {
							comingSoonText.gameObject.SetActive(false);
							finger.SetActive(false);
						}).AddTo(this);
				}).AddTo(this);
				
		}
		else if (PlayerPrefs.GetInt("isTiaozhan", 0) == 1) {
			// This mode hides aiRoot, shrinks targetRoot to zero, and calls SetGrowthCycle before
			// Init.
			aiRoot.SetActive(false);
			targetRoot.transform.localScale = Vector3.zero;
			//初始化作物
			for (int i = 0; i < groundList.Length; i++) {
				GameObject obj = Instantiate(cropsPrefabs[PlayerPrefs.GetInt("cropsType", 0)]);
				obj.name = cropsPrefabs[PlayerPrefs.GetInt("cropsType", 0)].name;
				obj.transform.SetParent(groundList[i].transform, false);
				obj.transform.localPosition = Vector3.zero;
				obj.GetComponent<CropsParent>().level = PlayerPrefs.GetInt("cropLevel", 1);
				obj.GetComponent<CropsParent>().SetGrowthCycle();
				obj.GetComponent<CropsParent>().Init();
			}
			uiCanvas.SetActive(false);
			// Only this branch moves BottomPanel, jumping it to local Y -500.
			uiCanvas.transform.Find("BottomPanel").DOLocalMoveY(-500, 0);
			tiaozhanCanvas.SetActive(true);
			tiaozhanCanvas.GetComponent<TiaozhanCanvas>().InitTiaozhan();
		}
		else if (PlayerPrefs.GetInt("isNormalTiaozhan", 0) == 1) {
			aiRoot.SetActive(false);
			targetRoot.transform.localScale = Vector3.zero;
			for (int i = 0; i < groundList.Length; i++) {
				GameObject obj = Instantiate(cropsPrefabs[PlayerPrefs.GetInt("cropsType", 0)]);
				obj.name = cropsPrefabs[PlayerPrefs.GetInt("cropsType", 0)].name;
				obj.transform.SetParent(groundList[i].transform, false);
				obj.transform.localPosition = Vector3.zero;
				obj.GetComponent<CropsParent>().level = PlayerPrefs.GetInt("cropLevel", 1);
				obj.GetComponent<CropsParent>().SetGrowthCycle();
				obj.GetComponent<CropsParent>().Init();
			}
			uiCanvas.SetActive(false);
			tiaozhanCanvas.SetActive(true);
			tiaozhanCanvas.GetComponent<TiaozhanCanvas>().InitNormalTiaozhan();
		}
	}

	/// <summary>
	/// Text setup and the offline check run only in the normal mode with crops left, and the check
	/// only when the network is reachable.
	/// </summary>
	private void Start() {
		if (PlayerPrefs.GetInt("isTiaozhan", 0) == 0 && PlayerPrefs.GetInt("isNormalTiaozhan", 0) == 0 && PlayerPrefs.GetInt("cropsType", 0) != cropsPrefabs.Length) {
			//初始化文本
			uiCanvas.GetComponent<UICanvas>().InitText();
			//如果网络可用
			if (Application.internetReachability != NetworkReachability.NotReachable) {
				OfflineCtl();
			}
		}
		//初始化激励视频广告
		GameObject.Find("GDT").GetComponent<GDTReward>().InitReward();
		// Two seconds after start, reward ads are requested once, because First completes after
		// its first match.
		Observable.First(Observable.EveryUpdate(), 
				_ => Time.time > 2)  
			.Subscribe(_ => {
				//tt加载激励视频广告
				csj.GetComponent<CSJManager>().LoadRewardAd();
				GameObject.Find("GDT").GetComponent<GDTReward>().LoadReward();
			}).AddTo(this);
		//事件：按下
		Observable.Where(Observable.EveryUpdate(),    
				_ => Input.GetMouseButtonDown(0) || (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began))  
			.Subscribe(_ => {
				PointerEventData pointerEventData = new PointerEventData(EventSystem.current){
					position = new Vector2(Input.mousePosition.x, Input.mousePosition.y)
				};
				List<RaycastResult> results = new List<RaycastResult>();
				//Raycast using the Graphics Raycaster and mouse click position
				EventSystem.current.RaycastAll (pointerEventData, results);
				// The first UI-layer hit swallows the press; in the normal mode, a first Pet-layer
				// hit speeds up crops and may start the tap sound.
				foreach (RaycastResult result in results) {
					if (result.gameObject.layer == LayerMask.NameToLayer("UI")) {
						return;
					}
					if (result.gameObject.layer == LayerMask.NameToLayer("Pet")) {
						if(PlayerPrefs.GetInt("isTiaozhan", 0) == 0 && PlayerPrefs.GetInt("isNormalTiaozhan", 0) == 0) {
							ClickAccelerate();
							// isPlaySound keeps at most one PlaySound coroutine alive, so taps in
							// the meantime only raise count.
							if (!isPlaySound) {
								StartCoroutine("PlaySound");
							}
						}
						return;
					}
				}
			}).AddTo(this);
		//事件：按着不放
		Observable.Where(Observable.EveryUpdate(),    
				_ => Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Stationary)  
			.Subscribe(_ => {
				PointerEventData pointerEventData = new PointerEventData(EventSystem.current){
					position = new Vector2(Input.mousePosition.x, Input.mousePosition.y)
				};
				List<RaycastResult> results = new List<RaycastResult>();
				//Raycast using the Graphics Raycaster and mouse click position
				EventSystem.current.RaycastAll (pointerEventData, results);
				foreach (RaycastResult result in results) {
					if (result.gameObject.layer == LayerMask.NameToLayer("UI")) {
						return;
					}
					if (result.gameObject.layer == LayerMask.NameToLayer("Pet")) {
						if(PlayerPrefs.GetInt("isTiaozhan", 0) == 0 && PlayerPrefs.GetInt("isNormalTiaozhan", 0) == 0) {
							finger.SetActive(false);
						}
						Vector2 localPos;
						// Converts the screen point into the canvas's local space, then raises the
						// knife 100 units above the pointer.
						RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas,
							Input.mousePosition, Camera.main, out localPos);
						localPos = new Vector2(localPos.x, localPos.y + 100);
						knife.transform.localPosition = localPos;
						knife.SetActive(true);
						return;
					}
				}
			}).AddTo(this);
		//事件:松开
		Observable.Where(Observable.EveryUpdate(),    
				_ => Input.GetMouseButtonUp(0) || (Input.touchCount == 1 && (Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled)))  
			.Subscribe(_ => {
				// The knife hides on every release, whatever is under the pointer.
				knife.SetActive(false);
				PointerEventData pointerEventData = new PointerEventData(EventSystem.current){
					position = new Vector2(Input.mousePosition.x, Input.mousePosition.y)
				};
				List<RaycastResult> results = new List<RaycastResult>();
				//Raycast using the Graphics Raycaster and mouse click position
				EventSystem.current.RaycastAll (pointerEventData, results);
				foreach (RaycastResult result in results) {
					if (result.gameObject.layer == LayerMask.NameToLayer("UI")) {
						return;
					}
					if (result.gameObject.layer == LayerMask.NameToLayer("Pet")) { 
						return;
					}
				}
			}).AddTo(this);
	}
	
	/// <summary>
	/// Taps since the last sound burst; ClickAccelerate raises it and PlaySound resets it.
	/// </summary>
	public int count;
	private bool isPlaySound;
	//点击作物时播放的音效,如果连续点击则不播放
	private IEnumerator PlaySound() {
		isPlaySound = true;
		// Random.Range(2, 4) is drawn again at each loop check: i=0 and i=1 always pass, and i=2
		// passes only on a draw of 3, giving 2 or 3 sounds 0.15 s apart.
		if (count >= 3) {
			//播放2-3次
			for (int i = 0; i < Random.Range(2, 4); i++) {
				SoundManager.Instance.PlaySound(SOUNDDATAENUM.丢粮食);
				yield return new WaitForSeconds(0.15f);
			}
			count = 0;
		}
		//间隔某个时间,再连续点击才会播放音效
		yield return  new WaitForSeconds(0.3f);
		// Cleared only after the 0.3 s cooldown, so taps during the cooldown just add to count.
		isPlaySound = false;
		StopCoroutine("PlaySound");
	}
	/// <summary>
	/// 获取当前时间
	/// </summary>
	/// <returns></returns>
	private IEnumerator GetTime()
	{
		using WWW www = new WWW("http://valrorogames.example/Date.php");
		yield return www;
		// A failed request leaves dj as it was, so a pending OfflineCtl keeps waiting.
		if (www.isDone && string.IsNullOrEmpty(www.error))
		{
			dj = JsonMapper.ToObject<DateJson>(www.text);
			StopCoroutine("GetTime");
		} 
	}
	private IDisposable off;
	public DateJson dj;
	/// <summary>
	/// 离线，计算某段时间内的收益
	/// </summary>
	public void OfflineCtl() {
		// Runs once, on the first frame dj is set; an empty offline key, as on first launch,
		// grants nothing.
		off = Observable.First(Observable.EveryUpdate(),  
			_ => dj != null)  
			.Subscribe(_ => {
				offlineStr = PlayerPrefs.GetString("offline", "");
				if (offlineStr != "") {
					DateTime offline = DateTimeUtil.GetTime(offlineStr);
					DateTime online = dj.Date();
					TimeSpan span = online - offline;
					//>900秒=15分钟
					if (span.TotalSeconds > 900 && DateTime.Compare(online,offline) > 0) {
						dj = null;
						// From offlinesensibility level L the bonus is (6 + 8(L - 1))%: level 1
						// gives 0.06 and level 3 gives 0.22.
						float percent = (6 + (PlayerPrefs.GetInt("offlinesensibility", 1) - 1) * 8) / 100f;
						// The first ground's crop stands in for all grounds.
						float growth = groundList[0].transform.GetChild(0).GetChild(0).GetComponent<Crops>().growthCycle;
						float times = groundList[0].transform.GetChild(0).GetChild(0).GetComponent<Crops>().autoHarvestTimes;
						float output = groundList[0].transform.GetChild(0).GetChild(0).GetComponent<Crops>().outputValue;
						// One cycle lasts growthCycle, plus autoHarvestTimes when that is nonzero.
						float chamberTime = times == 0 ? growth : growth + times;
						// Whole cycles are capped at 5000. For 3600 s with a 10 s cycle, output 2
						// and level 1, that gives 360 cycles and a value of 360 × 2 × 1.06 =
						// 763.2.
						float value = Mathf.Clamp((int)(span.TotalSeconds / chamberTime), 0, 5000) * output * (1 + percent);
						// For a positive value the upper bound wins, giving value × 40, so 763.2
						// becomes 30,528 coins.
						offlineTotalCoin = Mathf.Clamp(value * 80, 0, value * 80 * 0.5f);
						totalCoin += offlineTotalCoin;
						
						uiCanvas.GetComponent<UICanvas>().offLineText.text = Util.Decimal2String((decimal) offlineTotalCoin, true);
						uiCanvas.GetComponent<UICanvas>().ShowOffline();
						GameObject.Find("UmengManager").GetComponent<TiantiScript>().OfflineGetCoin();
						off.Dispose();
					}
				}
			}).AddTo(this);
	}

	//刀的图片
	public Sprite[] knifeSpriteList;
	public RectTransform canvas;
	public GameObject knife;

	/// <summary>
	/// 初始化刀的图片
	/// </summary>
	private void InitKnife() {
		// The saved index must be below knifeSpriteList.Length, because it is used without
		// clamping.
		knife.GetComponent<Image>().sprite = knifeSpriteList[PlayerPrefs.GetInt("currKnifeIndex", 0)];
	}

	private void OnApplicationQuit() {
		Observable.First(Observable.EveryUpdate(),   
			_ => true)  
			.Subscribe(_ => {
			}).AddTo(this);
		// Stored in the format that DateTimeUtil.GetTime parses back in OfflineCtl.
		PlayerPrefs.SetString("offline",DateTimeUtil.GetTimeStamp());
	}

	/// <summary>
	/// Losing focus stores the leave time; regaining it refetches server time and reruns the
	/// offline check in the modes Start runs it in.
	/// </summary>
	private void OnApplicationFocus(bool focus) {
		if (!focus) {
			PlayerPrefs.SetString("offline",DateTimeUtil.GetTimeStamp());
		}
		else {
			// The check waits for the refetched time, not the one from before the leave.
			dj = null;
			StartCoroutine("GetTime");
			// Unlike Start, this reruns the check without testing network reachability.
			if (PlayerPrefs.GetInt("isTiaozhan", 0) == 0 && PlayerPrefs.GetInt("isNormalTiaozhan", 0) == 0 && PlayerPrefs.GetInt("cropsType", 0) != cropsPrefabs.Length) {
				OfflineCtl();
			}
		}
	}
	
	/// <summary>
	/// 点击屏幕会使作物快速生长
	/// </summary>
	public void ClickAccelerate() {
		// Restarting the coroutine moves the 0.2 s window to the latest tap, and tapAddSpeedTime
		// keeps growing because the stopped run never reset it.
		count++;
		StopCoroutine("IAccelerate");
		StartCoroutine("IAccelerate");
	}

	/// <summary>
	/// 点击屏幕会使作物快速生长的协程
	/// </summary>
	private IEnumerator IAccelerate() {
		// Adds 0.01 per tap up to 0.04, so five quick taps give 0.01, 0.02, 0.03, 0.04, 0.04.
		tapAddSpeedTime += 0.01f;
		tapAddSpeedTime = Mathf.Clamp(tapAddSpeedTime, 0, 0.04f);
		bTapAddSpeed = true;
		yield return new WaitForSeconds(0.2f);
		tapAddSpeedTime = 0;
		bTapAddSpeed = false;
	}
}
