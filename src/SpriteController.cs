/*
 * Runs one helper sprite whose progress is kept in PlayerPrefs under keys prefixed by spriteName:
 * "locked" (1 once unlocked), "state" (0 resting, 1 working) and "second" (seconds spent in the
 * current phase). At start it settles the time spent away against GameManager.Instance.dj.Date().
 * Per-frame UniRx watchers then check flag and the stored state, and restart the RestCountDown or
 * CountDown coroutine. These tick "second" and redraw the panel through BtnState. The button
 * handlers only rewrite the stored keys and set flag, so the coroutine switch happens on a later
 * frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;
using UniRx;
using UnityEngine.UI;
using UnityEngine.Advertisements;


public class SpriteController : MonoBehaviour{
	void Start () {
		// Both lock values show the CountDown child. Only a sprite with locked 0 (the default)
		// also shows the Image child, which BtnState and UnlockSprite toggle later.
		if (PlayerPrefs.GetInt(spriteName + "locked",0)==1) {
			transform.Find("CountDown").gameObject.SetActive (true);
		}
		else if(PlayerPrefs.GetInt(spriteName + "locked",0)==0)
		{
			transform.Find("CountDown").gameObject.SetActive (true);
			transform.Find ("Image").gameObject.SetActive (true);
		}
		Init ();
	}
    /// <summary>
    /// Every subscription is tied to this component with AddTo, so it ends when the component is
    /// destroyed.
    /// </summary>
    private void Init()
    {
        //离线结算
        Observable.EveryUpdate().First(_ => GameManager.Instance.dj != null).Subscribe(_ =>
        {
            // First(...) makes this settlement run once, on the first frame where
            // GameManager.Instance.dj exists, because its Date() supplies the current time. An
            // empty "offline" string means no exit time was stored.
            var offlinetime= PlayerPrefs.GetString("offline", "");
            if (offlinetime != "") {
				var offline =DateTimeUtil.GetTime(offlinetime);
				var online=GameManager.Instance.dj.Date();
				// dif is the time away. Adding dif.TotalSeconds to "second" moves the phase clock
				// on as if the coroutine had kept ticking. Example: resting, second 200 and 300 s
				// away gives 500, which BtnState(1) shows as fatigue 16%.
				TimeSpan dif = online- offline;
				if (DateTime.Compare(online, offline) > 0) {
					// A resting sprite away for 600 s or more is fully rested, whatever "second"
					// held. It gets the green view (BtnState 3), while the time is still added.
					if ((dif.TotalSeconds>= 600) && PlayerPrefs.GetInt (spriteName + "locked", 0) == 1 && PlayerPrefs.GetInt(spriteName + "state",0)==0) {
						transform.Find ("CountDown/Text").GetComponent<UnityEngine.UI.Text> ().text = "状态极佳";
						workbg.Find ("TimePick/Text2").GetComponent<Text> ().text = "已休息";
						if (!Util.SystemLanguage()) {
							transform.Find ("CountDown/Text").GetComponent<UnityEngine.UI.Text> ().text = "PERFECT STATE";
							workbg.Find ("TimePick/Text2").GetComponent<Text> ().text = "Have rested";
						}
						BtnState (3);
						PlayerPrefs.SetInt (spriteName + "second", PlayerPrefs.GetInt (spriteName + "second", 0) + (int)dif.TotalSeconds);
						spriteObj.SetActive (false);
						flag = true;	
					} else if (PlayerPrefs.GetInt (spriteName + "locked", 0) == 1 && PlayerPrefs.GetInt(spriteName + "state",0)==0) {
						transform.Find ("CountDown/Text").GetComponent<UnityEngine.UI.Text> ().text = "休息中";
						workbg.Find ("TimePick/Text2").GetComponent<Text> ().text = "已休息";
						if (!Util.SystemLanguage()) {
							transform.Find ("CountDown/Text").GetComponent<UnityEngine.UI.Text> ().text = "Resting";
							workbg.Find ("TimePick/Text2").GetComponent<Text> ().text = "Have rested";
						}
						BtnState (1);
						PlayerPrefs.SetInt (spriteName + "second", PlayerPrefs.GetInt (spriteName + "second", 0) + (int)dif.TotalSeconds);
						spriteObj.SetActive (false);
						flag = true;
					}
					// A working sprite only has its away time added and the work view drawn.
					// Setting flag hands it to the work watcher, whose CountDown moves to
					// BtnState(4) once the total reaches 3600.
					if (PlayerPrefs.GetInt (spriteName + "locked", 0) == 1 && PlayerPrefs.GetInt(spriteName + "state",0)==1) {
						BtnState (2);
						PlayerPrefs.SetInt (spriteName + "second", PlayerPrefs.GetInt (spriteName + "second", 0) + (int)dif.TotalSeconds);
						flag = true;
						return;
					}
				} else if (PlayerPrefs.GetInt (spriteName + "locked", 0) == 1){
						transform.Find ("CountDown/Text").GetComponent<UnityEngine.UI.Text> ().text = "休息中";
						workbg.Find ("TimePick/Text2").GetComponent<Text> ().text = "已休息";
					if (!Util.SystemLanguage()) {
							transform.Find ("CountDown/Text").GetComponent<UnityEngine.UI.Text> ().text = "Resting";
							workbg.Find ("TimePick/Text2").GetComponent<Text> ().text = "Have rested";
					}
					BtnState (1);
						spriteObj.SetActive (false);	
						PlayerPrefs.SetInt(spriteName + "state",0);
						PlayerPrefs.SetInt(spriteName + "second",0);
						flag = true;	
						_bHx = false;
						_bIsPlaying = false;
						return;
				}
			} else if(PlayerPrefs.GetInt(spriteName + "locked",0) == 1)
			{
					transform.Find ("CountDown/Text").GetComponent<UnityEngine.UI.Text> ().text = "状态极佳";
					workbg.Find ("TimePick/Text2").GetComponent<Text> ().text = "已休息";
					if (!Util.SystemLanguage()) {
						transform.Find ("CountDown/Text").GetComponent<UnityEngine.UI.Text> ().text = "PERFECT STATE";
						workbg.Find ("TimePick/Text2").GetComponent<Text> ().text = "Have rested";
					}
					BtnState (3);
				PlayerPrefs.SetInt(spriteName + "state",0);
				PlayerPrefs.SetInt(spriteName + "second",600);
					spriteObj.SetActive (false);	
					flag = true;	
			}
        }).AddTo(this);
		//离线结算
		if (PlayerPrefs.GetInt(spriteName + "locked",0)==0) {
			transform.Find ("CountDown/Text").GetComponent<UnityEngine.UI.Text> ().text = "未解锁";
			if (!Util.SystemLanguage()) {
				transform.Find ("CountDown/Text").GetComponent<UnityEngine.UI.Text> ().text = "LOCK";
			}
		}
        // Rest watcher: fires on a frame where flag is set and the stored sprite is unlocked and
        // resting. It clears flag so it acts once per request. It stops every other coroutine
        // before restarting RestCountDown, so only one clock runs. Named StopCoroutine only stops
        // coroutines started with the same name string, and all of them are started that way here.
        Observable.EveryUpdate().Where(_ => flag && PlayerPrefs.GetInt(spriteName + "state",0)==0&&PlayerPrefs.GetInt(spriteName + "locked",0) == 1).Subscribe(_ =>
        {
			flag = false;
			StopCoroutine ("IPlayLight");
			StopCoroutine ("CountDown");
			StopCoroutine ("RestCountDown");
			StartCoroutine("RestCountDown");
		}).AddTo(this);
		// Work watcher: the same handshake for state 1. It also kills the running glow tween and
		// makes the light transparent before CountDown starts. If flag is set while neither
		// watcher's condition holds, flag stays set until one does.
		Observable.EveryUpdate().Where(_ => flag &&PlayerPrefs.GetInt(spriteName + "state",0)==1 && PlayerPrefs.GetInt(spriteName + "locked",0) == 1).Subscribe(_ =>
        {
			flag = false;
			//第一次采集 开启暂停灯光
			glowTween.Pause().Kill(false);
			lightImage.color=new Color32(255,255,255,0);
			StopCoroutine ("IPlayLight");
			StopCoroutine ("RestCountDown");
			StopCoroutine ("CountDown");
			StartCoroutine("CountDown");
			
		}).AddTo(this);
		// Starts the glow loop for a locked sprite. isPlay is only ever set to true, so this
		// watcher fires at most once per component.
		Observable.EveryUpdate().Where(_ =>PlayerPrefs.GetInt(spriteName + "locked",0) == 0 &&!isPlay).Subscribe(_ =>
        {
            spriteObj.SetActive(false);
            isPlay = true;
            //第一次碰上 开启灯光
			this.StopPlay();
			StartCoroutine("IPlayLight");

		}).AddTo(this);

		// Fatigue glow trigger: CountDown sets _bHx once work reaches 3600 s. _bIsPlaying stops
		// the loop from restarting every frame. Rest and the offline reset clear both flags, so
		// the next fatigue can trigger it again.
		Observable.EveryUpdate().Where(_ => _bHx && !_bIsPlaying).Subscribe(_ => {
			_bIsPlaying = true;
			//第一次碰上 开启灯光
			this.StopPlay();
			StartCoroutine("IPlayLight");
		}).AddTo(this);
	}

	/// <summary>
	/// Stops the glow coroutine and fades lightImage to alpha 0 over one second.
	/// </summary>
	public void StopPlay(){
		StopCoroutine ("IPlayLight");
		lightImage.DOColor(new Color32 (255, 255, 255, 0), 1f);
	}
	//播放灯光
	IEnumerator IPlayLight(){
		// Endless 42-second cycle: 30 s dark, then 12 one-second yoyo loops (6 brightening, 6
		// dimming, so the tween ends at its starting colour), then a one-second fade to alpha 0.
		// Realtime waits keep this timing independent of Time.timeScale. glowTween is stored so
		// the work watcher can kill it.
		while (true) {
			//每30秒亮一次灯光
			yield return new WaitForSecondsRealtime (30f);
			glowTween = lightImage.DOColor(new Color32 (255, 255, 255, 255), 1f).SetEase(Ease.Linear).SetLoops(12, LoopType.Yoyo);
			//灯光亮12秒
			yield return new WaitForSecondsRealtime (12);
			//指定颜色
			lightImage.DOColor (new Color32 (255, 255, 255, 0), 1f);
		}
	}
	//播放灯光

	public void BtnState(int index)
    {
        // index picks a view: 1 resting, 2 working, 3 fully rested, 4 fatigued; any other value
        // changes nothing. Each view shows a different one of OKBtn, WorkBtn and RestBtn and sets
        // pl (fatigue) and xl (efficiency) as whole percents.
        if(index==1)
        {
		transform.Find ("Image").gameObject.SetActive (false);
		workbg.Find ("OKBtn").gameObject.SetActive (true);
		workbg.Find ("WorkBtn").gameObject.SetActive (false);
		workbg.Find ("RestBtn").gameObject.SetActive (false);
		workbg.Find ("TimePick/Text2").GetComponent<Text> ().text = "已休息";
		workbg.Find ("DesText").GetComponent<UnityEngine.UI.Text> ().text = "";
			workbg.Find ("StateText").GetComponent<UnityEngine.UI.Text> ().color = new Color32 (144, 125, 101, 255);
			var lastsec = PlayerPrefs.GetInt (spriteName + "second", 0);
			// In the rest view, fatigue falls linearly over 600 s. Example: second 150 gives pl 75
			// and xl 25. The (int) cast truncates, so 500 s gives 16 and 83.
			var pl = 1 - (lastsec*1.0f) / 600f;
			var xl = lastsec*1.0f / 600f;
			this.pl = (int)( pl * 100);
			this.xl = (int)(xl * 100);
			workbg.Find ("StateText").GetComponent<UnityEngine.UI.Text> ().text = "疲劳度"+ this.pl + "%，采集效率"+this.xl+"%";
			if (!Util.SystemLanguage()) {
				//英文
				workbg.Find ("TimePick/Text2").GetComponent<Text> ().text = "Have rested";
				workbg.Find ("StateText").GetComponent<UnityEngine.UI.Text> ().text = "Fatigue "+ this.pl + "%，Efficiency "+this.xl+"%";
			}
        }
        else if(index == 2)
        {
			transform.Find ("Image").gameObject.SetActive (false);
			workbg.Find ("OKBtn").gameObject.SetActive(true);
			workbg.Find ("WorkBtn").gameObject.SetActive (false);
			workbg.Find ("RestBtn").gameObject.SetActive (false);
			workbg.Find ("TimePick/Text2").GetComponent<Text> ().text ="已工作";
			// Each letter n in this string becomes a line break, and it holds exactly one.
			string str = "采集超过1小时，会陷入n疲劳，记得让小精灵休息哦";
			str=str.Replace ("n","\n");
			workbg.Find ("DesText").GetComponent<UnityEngine.UI.Text> ().text =str;
			var lastsec = PlayerPrefs.GetInt (spriteName + "second", 0);
			// In the work view, fatigue rises over 3600 s. Example: second 900 gives xl 75 and pl
			// 25.
			var xl = 1 - (lastsec*1.0f) / 3600f;
			var pl = lastsec*1.0f / 3600f;
			this.xl = (int)(xl * 100);
			this.pl = (int)(pl * 100);
			workbg.Find ("StateText").GetComponent<UnityEngine.UI.Text> ().text = "疲劳度"+ this.pl+ "%，采集效率"+this.xl+"%";
			workbg.Find ("StateText").GetComponent<UnityEngine.UI.Text> ().color = new Color32 (144, 125, 101, 255);
			if (!Util.SystemLanguage()) {
				//英文
				workbg.Find ("TimePick/Text2").GetComponent<Text> ().text = "Have worked";
				str = "Working over an hour will be tired! _Don't forget to give helper some rest!";
				str=str.Replace ("_","\n");
				workbg.Find ("DesText").GetComponent<UnityEngine.UI.Text> ().text =str;
				workbg.Find ("StateText").GetComponent<UnityEngine.UI.Text> ().text = "Fatigue "+ this.pl + "%，Efficiency "+this.xl+"%";
			}
        }
        else if(index==3)
        {
			// Fully rested: fixed 0% fatigue and 100% efficiency in green, with WorkBtn the only
			// button shown.
			transform.Find ("Image").gameObject.SetActive (true);
			workbg.Find ("OKBtn").gameObject.SetActive (false);
			workbg.Find ("WorkBtn").gameObject.SetActive(true);
			workbg.Find ("RestBtn").gameObject.SetActive (false);
			workbg.Find ("TimePick/Text2").GetComponent<Text> ().text = "已休息";
			workbg.Find ("DesText").GetComponent<UnityEngine.UI.Text> ().text ="";
			pl =0;xl = 100;
			workbg.Find ("StateText").GetComponent<UnityEngine.UI.Text> ().text ="疲劳度"+ pl + "%，采集效率"+xl+"%";
		 	workbg.Find ("StateText").GetComponent<UnityEngine.UI.Text> ().color = new Color32 (0, 200, 0, 255);
			if (!Util.SystemLanguage()) {
				//英文
				workbg.Find ("TimePick/Text2").GetComponent<Text> ().text = "Have rested";
				workbg.Find ("StateText").GetComponent<UnityEngine.UI.Text> ().text ="Fatigue "+ pl + "%，Efficiency "+xl+"%";
			}
        }
		else if(index==4)
		{
			// Fatigued: fixed 100%/0% in orange, with RestBtn the only button shown. It also sets
			// speed 0.05 on the SpriteLerp of spriteObj's first child.
			transform.Find ("Image").gameObject.SetActive (false);
			workbg.Find ("OKBtn").gameObject.SetActive (false);
			workbg.Find ("WorkBtn").gameObject.SetActive(false);
			workbg.Find ("RestBtn").gameObject.SetActive (true);
			workbg.Find ("TimePick/Text2").GetComponent<Text> ().text = "已工作";
			pl =100;xl = 0;
			workbg.Find ("StateText").GetComponent<UnityEngine.UI.Text> ().text ="疲劳度100%，好累啊";
			string str = "让小精灵休息10分钟，n能恢复满体力哦";
			str=str.Replace ("n","\n");
			workbg.Find ("DesText").GetComponent<UnityEngine.UI.Text> ().text =str;
			workbg.Find ("StateText").GetComponent<UnityEngine.UI.Text> ().color = new Color32 (255, 85, 0, 255);

			spriteObj.transform.GetChild (0).GetComponent<SpriteLerp> ().speed = 0.05f;
			if (!Util.SystemLanguage()) {
				//英文
				workbg.Find ("TimePick/Text2").GetComponent<Text> ().text ="Have worked";
				str = "Rest for 10 minutes to restore HP!";
				str=str.Replace ("_","\n");
				workbg.Find ("DesText").GetComponent<UnityEngine.UI.Text> ().text =str;
				workbg.Find ("StateText").GetComponent<UnityEngine.UI.Text> ().text ="Fatigue "+ pl + "%，So tired";
			}
		}
	}

	//状态倒计时
	IEnumerator RestCountDown(){
			// Resting clock: hides the sprite and resumes from the stored second. Each pass adds
			// one, redraws, saves the value and waits one scaled second, so a restart continues
			// from where it stopped. Incrementing keeps the count non-negative, so the loop runs
			// until stopped by name.
			spriteObj.SetActive (false);
			int nowsec = PlayerPrefs.GetInt(spriteName + "second",0);
			while (nowsec>=0) {
				nowsec++;
			// Example: starting from 598, the next pass shows 599 with BtnState(1). The pass after
			// reaches 600 and switches to the green perfect state, redrawn every second from then
			// on.
			if (nowsec >= 600) {
				transform.Find ("CountDown/Text").GetComponent<UnityEngine.UI.Text> ().text = "状态极佳";
				workbg.Find ("TimePick/Text").GetComponent<UnityEngine.UI.Text> ().text = "状态极佳";
				if (!Util.SystemLanguage()) {
					transform.Find ("CountDown/Text").GetComponent<UnityEngine.UI.Text> ().text = "PERFECT STATE";
					workbg.Find ("TimePick/Text").GetComponent<UnityEngine.UI.Text> ().text = "PERFECT STATE";
				}
				BtnState (3); workbg.Find ("TimePick/Text").GetComponent<Text> ().color = new Color32 (0, 200, 0, 255);
			} else {
				workbg.Find ("TimePick/Text").GetComponent<UnityEngine.UI.Text> ().text = DateTimeUtil.ParseTimeSeconds (nowsec, 0);
				workbg.Find ("TimePick/Text").GetComponent<Text> ().color = new Color32 (255, 255, 255, 255);
				BtnState (1);
			}
				PlayerPrefs.SetInt(spriteName + "second",nowsec);
				yield return new WaitForSeconds (1);
			}
	}
		/// <summary>
		/// Working clock: shows the sprite, and each pass re-reads second from PlayerPrefs. This
		/// means a 0 written by WorkSprite or Rest takes effect without a restart. The labels show
		/// the stored value, then the incremented value is saved. Waits use real time, unlike
		/// RestCountDown.
		/// </summary>
		IEnumerator CountDown(){
			spriteObj.SetActive (true);
			var nowsec = PlayerPrefs.GetInt(spriteName + "second",0);
			while (nowsec>=0) {
			string time = "";
			nowsec = PlayerPrefs.GetInt(spriteName + "second",0);
			nowsec++;
			time = DateTimeUtil.ParseTimeSeconds (PlayerPrefs.GetInt(spriteName + "second",0), 0);
				transform.Find ("CountDown/Text").GetComponent<UnityEngine.UI.Text> ().text = time;
				workbg.Find ("TimePick/Text").GetComponent<UnityEngine.UI.Text> ().text = time;
				// Example: stored 3599 is displayed, nowsec becomes 3600, BtnState(4) and orange
				// apply, and 3600 is saved. _bHx is raised only while no fatigue glow is pending
				// or playing.
				if (nowsec >= 3600) {
					BtnState (4);
					workbg.Find ("TimePick/Text").GetComponent<Text> ().color = new Color32 (255, 85, 0, 255);
					 if(!_bHx && !_bIsPlaying){
						_bHx = true;
					}
				} else {
					BtnState (2);
					workbg.Find ("TimePick/Text").GetComponent<Text> ().color = new Color32 (255, 255, 255, 255);
				}				PlayerPrefs.SetInt (spriteName + "second",nowsec);
				yield return new WaitForSecondsRealtime (1);
			}
	}
	//状态倒计时

	//解锁精灵
	public void UnlockSprite()
	{
		// flag is raised first, so a watcher starts the matching clock once locked and state hold
		// their new values. With removeads at 1 the sprite unlocks straight into working.
		// Otherwise it shows an ad when the network is reachable, or the localized no-connection
		// dialog, scaled in with OutBack, when it is not.
		flag = true;
		transform.Find ("Image").gameObject.SetActive (false);
		workbg.Find("UnlockBtn").DOScale (1.1f, 0.2f).SetEase(Ease.Linear).SetLoops (2, LoopType.Yoyo);
		SoundManager.Instance.PlaySound((int)SoundManager.Sound.button);
		PlayerPrefs.SetString ("scene",spriteName);
		ClosePanel (closeBtn);
		if (PlayerPrefs.GetInt("removeads", 0) == 1) {
			PlayerPrefs.SetInt(spriteName + "state",1);
			PlayerPrefs.SetInt(spriteName + "locked",1);
			SoundManager.Instance.PlaySound(21);
		} else {
			if(Application.internetReachability==NetworkReachability.NotReachable)
			{
				print ("弹出无网络对话框");
				if (!Util.SystemLanguage()) {
					//英文
					GameManager.Instance.uiCanvas.GetComponent<UICanvas>().noconnectDialog.Find("NoNetBg/Text").GetComponent<UnityEngine.UI.Text>().text="Network error";
					GameManager.Instance.uiCanvas.GetComponent<UICanvas>().noconnectDialog.Find("NoNetBg/Text (1)").GetComponent<UnityEngine.UI.Text>().text="Advertising load failed.Please try again later.";
					GameManager.Instance.uiCanvas.GetComponent<UICanvas>().noconnectDialog.Find("NoNetBg/Text (2)").GetComponent<UnityEngine.UI.Text>().text="Tips: Check whether the network is connected properly";
					GameManager.Instance.uiCanvas.GetComponent<UICanvas>().noconnectDialog.Find("NoNetBg/BtnGo/Text").GetComponent<UnityEngine.UI.Text>().text="OK";
				}
				GameManager.Instance.uiCanvas.GetComponent<UICanvas>().noconnectDialog.gameObject.SetActive(true);
				GameManager.Instance.uiCanvas.GetComponent<UICanvas>().noconnectDialog.GetChild(0).DOScale(1,0.2f).SetEase(Ease.OutBack);
			}
			else
			{
				ShowAdManager.Instance.ShowAd ();
			}

		}
	}
	//解锁精灵
	//打工拣宝石精灵
	public void WorkSprite(Transform btn)
	{
		// The button stays disabled during the 0.4 s pulse (two 0.2 s yoyo loops) to block repeat
		// taps. The callback then starts a fresh work phase with state 1 and second 0, and flag
		// lets the work watcher restart CountDown on a later frame.
		Sequence s= DOTween.Sequence();
        btn.GetComponent<Button>().interactable = false;
        s.Append(btn.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
		s.AppendCallback (()=>{
			ClosePanel(btn);
			flag=true;
			workbg.Find("TimePick/Text2").GetComponent<Text>().text="已工作";
			PlayerPrefs.SetInt(spriteName + "state",1);
			PlayerPrefs.SetInt(spriteName + "second",0);
			SoundManager.Instance.PlaySound((int)SoundManager.Sound.button);
			btn.GetComponent<Button>().interactable=true;
		});
	}
	//打工拣宝石精灵

	//去休息精灵
	public void Rest(Transform btn)
	{
        // Same pattern as WorkSprite for a rest phase. Besides writing state 0 and second 0, it
        // fades the light and clears _bHx and _bIsPlaying, so the next hour of work can trigger
        // the fatigue glow again.
        btn.GetComponent<Button>().interactable = false;
        Sequence s = DOTween.Sequence();
        s.Append(btn.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
		s.AppendCallback (()=>{
			ClosePanel(btn);
			StopPlay();
			flag=true;
			_bHx = false;
			_bIsPlaying = false;
			workbg.Find("TimePick/Text2").GetComponent<Text>().text="已休息";
			transform.Find ("CountDown/Text").GetComponent<UnityEngine.UI.Text> ().text = "休息中";
			if (!Util.SystemLanguage()) {
				//英文
				workbg.Find ("TimePick/Text2").GetComponent<Text> ().text = "Have Rested";
				transform.Find ("CountDown/Text").GetComponent<UnityEngine.UI.Text> ().text = "Resting";
			}
		PlayerPrefs.SetInt(spriteName + "state",0);
		PlayerPrefs.SetInt(spriteName + "second",0);
		SoundManager.Instance.PlaySound (17);
        btn.GetComponent<Button>().interactable = true;
        });
	}
	//去休息精灵

		public void WatchVideoSuccessFor(){
			// Hides Image and restarts CountDown directly, without going through flag and the
			// watchers, then closes the panel through closeBtn.
			transform.Find ("Image").gameObject.SetActive (false);
			StopCoroutine ("IPlayLight");
			StopCoroutine ("CountDown");
			StartCoroutine("CountDown");
			ClosePanel (closeBtn);
		}
    /// <summary>
    /// 打开面板
    /// </summary>
    public void OpenPanel()
    {
        // The same 0.4 s pulse guards the sprite's own button. After it, an unlocked sprite gets
        // the status panel workbg and a locked one the unlock panel bg, each scaled up from zero
        // with OutBack.
        GetComponent<Button>().interactable = false;
        SoundManager.Instance.PlaySound((int)SoundManager.Sound.button);
        Sequence s = DOTween.Sequence();
        s.Append(transform.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        s.AppendCallback(() =>
        {
			if (PlayerPrefs.GetInt(spriteName + "locked",0)==1) {
				workbg.localScale = Vector3.zero;
				bg.gameObject.SetActive(false);
				workbg.gameObject.SetActive(true);
				panel.gameObject.SetActive(true);
				workbg.DOScale(1, 0.3f).SetEase(Ease.OutBack);
				if (spriteName == "offline") {
					// Bonus percent is 6 + (sensibility - 1) * 8, with sensibility defaulting to
					// 1. Level 1 gives 6% and level 3 gives 22%.
					workbg.Find ("PriceText").GetComponent<Text> ().text = "离线收益+"+(6+(PlayerPrefs.GetInt(spriteName + "sensibility", 1)-1) *8) + "%";
					if (!Util.SystemLanguage()) {
						//英文
						workbg.Find ("TitleText").GetComponent<Text> ().text = "Helper Emma";
						workbg.Find ("Text").GetComponent<Text> ().text = "Proficiency";
						workbg.Find ("Text (1)").GetComponent<Text> ().text = "Permanent Ability";
						workbg.Find ("WorkBtn/Text").GetComponent<Text> ().text = "Start working";
						workbg.Find ("RestBtn/Text").GetComponent<Text> ().text = "REST NOW";
						workbg.Find ("OKBtn/Text").GetComponent<Text> ().text = "OK";
						workbg.Find ("PriceText").GetComponent<Text> ().text = "Offline reward+"+(6+(PlayerPrefs.GetInt(spriteName + "sensibility", 1)-1) *8) + "%";
					}
				} else if (spriteName == "moreoutput") {
					workbg.Find ("PriceText").GetComponent<Text> ().text = "出售价格+"+(6+(PlayerPrefs.GetInt(spriteName + "sensibility", 1)-1) *8) + "%";
					if (!Util.SystemLanguage()) {
						//英文
						workbg.Find ("TitleText").GetComponent<Text> ().text = "Helper CHACHA";
						workbg.Find ("Text").GetComponent<Text> ().text ="Proficiency";
						workbg.Find ("Text (1)").GetComponent<Text> ().text = "Permanent Ability";
						workbg.Find ("WorkBtn/Text").GetComponent<Text> ().text = "Start working";
						workbg.Find ("RestBtn/Text").GetComponent<Text> ().text ="REST NOW";
						workbg.Find ("OKBtn/Text").GetComponent<Text> ().text ="OK";
						workbg.Find ("PriceText").GetComponent<Text> ().text ="Sale price+"+ (6+(PlayerPrefs.GetInt(spriteName + "sensibility", 1)-1) *8) + "%";
					}
				} else if (spriteName == "doubleoutput") {
					workbg.Find ("PriceText").GetComponent<Text> ().text = "双倍采集概率+"+(6+(PlayerPrefs.GetInt(spriteName + "sensibility", 1)-1) *8) + "%";
					if (!Util.SystemLanguage()) {
						//英文
						workbg.Find ("TitleText").GetComponent<Text> ().text = "Helper Luacs";
						workbg.Find ("Text").GetComponent<Text> ().text ="Proficiency";
						workbg.Find ("Text (1)").GetComponent<Text> ().text = "Permanent Ability";
						workbg.Find ("WorkBtn/Text").GetComponent<Text> ().text ="Start working";
						workbg.Find ("RestBtn/Text").GetComponent<Text> ().text ="REST NOW";
						workbg.Find ("OKBtn/Text").GetComponent<Text> ().text = "OK";
						workbg.Find ("PriceText").GetComponent<Text> ().text = "Double pick+"+(6+(PlayerPrefs.GetInt(spriteName + "sensibility", 1)-1) *8) + "%";
					}
				}
				// Shows the first sensibility children of SensibilityRoot. sensibility must not
				// exceed that child count, because GetChild throws on an out-of-range index.
				for (int i = 0; i < PlayerPrefs.GetInt (spriteName + "sensibility", 1); i++) {
					workbg.Find ("SensibilityRoot").GetChild (i).gameObject.SetActive (true);
				}
			} else if(PlayerPrefs.GetInt(spriteName + "locked",0)==0)
			{
				if (spriteName == "offline") {
				}
				else if (spriteName == "moreoutput") {
					if (!Util.SystemLanguage()) {
						//英文
						bg.Find ("TitleText").GetComponent<Text> ().text =  "Unlock Helper CHACHA";
						bg.Find ("Tips").GetComponent<UnityEngine.UI.Text>().text= "Watch a video to unlock CHACHA permanent";
						bg.Find ("PriceText").GetComponent<Text> ().text ="More sell price";
						bg.Find ("Text").GetComponent<Text> ().text = "Auto collect";
						bg.Find ("Text (1)").GetComponent<Text> ().text =  "First unlock auto collect 10 min";
						bg.Find ("UnlockBtn/Text").GetComponent<Text> ().text = "UNLOCK";
					}
				} else if (spriteName == "doubleoutput") {
					if (!Util.SystemLanguage()) {
						//英文
						bg.Find ("TitleText").GetComponent<Text> ().text =  "Unlock Helper Lucas";
						bg.Find ("Tips").GetComponent<UnityEngine.UI.Text>().text= "Watch a video to unlock Lucas permanent";
						bg.Find ("PriceText").GetComponent<Text> ().text ="Double price";
						bg.Find ("Text").GetComponent<Text> ().text = "Auto collect";
						bg.Find ("Text (1)").GetComponent<Text> ().text = "First unlock auto collect 10 min";
						bg.Find ("UnlockBtn/Text").GetComponent<Text> ().text = "UNLOCK";
					}
				}
				// For a locked sprite, only English overrides are applied, for moreoutput and
				// doubleoutput; otherwise the texts on bg are left as they are.
				bg.localScale = Vector3.zero;
				bg.gameObject.SetActive(true);
				workbg.gameObject.SetActive(false);
				panel.gameObject.SetActive(true);
				bg.DOScale(1, 0.3f).SetEase(Ease.OutBack);
			}
				
				GetComponent<Button>().interactable = true;
        });
    }

	/// <summary>
	/// 关闭面板
	/// </summary>
	public void ClosePanel(Transform target)
	{
		// Pulses the pressed target, then hides panel and sets both inner panels to scale zero, so
		// the next OpenPanel grows them from nothing. target must carry a Button.
		target.GetComponent<Button>().interactable = false;
		SoundManager.Instance.PlaySound((int)SoundManager.Sound.button);
		Sequence s = DOTween.Sequence();
		s.Append(target.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
		s.AppendCallback(() =>
			{
				bg.localScale = Vector3.zero;
				workbg.localScale = Vector3.zero;
				panel.gameObject.SetActive(false);
				target.GetComponent<Button>().interactable = true;
			});
	}

    public void SpritePanelClickClose()
	{
		// Closes at once, with no pulse or sound, leaving the same zero scales as ClosePanel.
		bg.localScale = Vector3.zero;
		workbg.localScale = Vector3.zero;
		panel.gameObject.SetActive(false);
	}
    /// <summary>
    /// Prefix for all of this sprite's PlayerPrefs keys, and the value OpenPanel compares with
    /// "offline", "moreoutput" and "doubleoutput".
    /// </summary>
    public string spriteName;
	public Transform closeBtn;
	public Transform panel;
	public GameObject spriteObj;
    /// <summary>
    /// One-shot request for the Init watchers to restart the clock that matches the stored state;
    /// the watcher that acts clears it.
    /// </summary>
    private bool flag;
    public Image lightImage;
    private bool isPlay;
	public Transform bg;
	public Transform workbg;
	public Text countDownText;
	/// <summary>
	/// Fatigue and efficiency percents last set by BtnState.
	/// </summary>
	public int pl;
	public int xl;
	/// <summary>
	/// _bHx asks for the fatigue glow to start, and _bIsPlaying records that it has started.
	/// </summary>
	private bool _bHx = false;
	private bool _bIsPlaying = false;
	/// <summary>
	/// Tween from the latest IPlayLight cycle, killed when the work watcher fires.
	/// </summary>
	private Tween glowTween;
}
