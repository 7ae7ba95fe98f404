/*
 * Drives the in-game HUD: it shows or hides the selection, flight and crash control groups as
 * GameplayManager reports state changes, and feeds the throttle and rudder joysticks (or the arrow
 * keys) into the Aircraft. It also runs a one-time tutorial sequence from a queue. Steps advance
 * on a timer, on a key press or after enough stick travel, and both sticks draw on one shared
 * travel budget. When the queue runs out, play starts and a PlayerPrefs flag is written so later
 * sessions skip the steps. A crash or the reset button leads to a cycling ad panel, whose button
 * opens the order panel; closing that panel resets play.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[AddComponentMenu("FlightSys/Components/HUD Manager")]
public class HUDManager : MonoBehaviour {
	private const float k_resetRudderTime = 0.25f;
	
	/// <summary>
	/// Seconds of game time between entering the Crashed state and Update calling ShowAd.
	/// </summary>
	private const float k_crashedTime = 2f;
	
	/// <summary>
	/// PlayerPrefs int key: 0 or absent means the tutorials still run, and NextTutorial writes 1
	/// once the queue is empty.
	/// </summary>
	private const string k_tutorialsDoneKey = "TutorialsDone";
	
	[Serializable]
	public class Tutorial {
		public string Text;
		public float Time;
		public GameObject[] Components;
		public TutorialCondition Condition;
		public GameObject[] HiddenComponents;
		public float ConditionAmount = 2;
		public float TimeScale = 1;
	}
	
	[Serializable]
	public enum TutorialCondition {
		None,
		Rudder,
		Throttle,
	}

	public Texture[] Ads;

	public Tutorial[] Tutorials;

	public UILabel TutorialText;
	
	public GameObject OrderPanel;
	
	public UITexture CouponBackground;
	
	public UILabel CouponText;
	
	private UIButton m_cameraSwapButton;
	
	private bool m_swapButtonEnabled = true;
	
	private UIButton m_playButton;
	
	private UIButton m_resetButton;
	
	private UILabel m_crashedLabel;
	
	private UILabel m_scoreLabel;
	
	private UIButton m_adButton;
	
	private UIButton m_replayButton;
	
	private UIButton m_exitButton;
	
	private UIButton m_exit2Button;
	
	private Toggle m_throttleToggle;
	
	private Toggle m_rudderToggle;
	
	private Joystick m_rudderJoystick;
	
	private Joystick m_throttleJoystick;
	
	private GameObject m_throttleBase;
	
	private GameObject m_rudderBase;
	
	private int m_adIndex = 0;
	
	private OrderManager m_orderManager;
	
	private bool m_rudderDrag = false;
	
	/// <summary>
	/// Starts at float.MinValue so the first Update passes the timer check and shows the first step
	/// at once.
	/// </summary>
	private float m_tutorialTimer = float.MinValue;
	
	/// <summary>
	/// Time at which the post-crash ad is due; null when none is pending.
	/// </summary>
	private float? m_crashedTimer = null;
	
	private Aircraft m_aircraft;
	
	private GameplayManager m_gameplayManager;
	
	private UITexture m_ad;
	
	private GameObject m_adPanel;
	
	/// <summary>
	/// Re-read from PlayerPrefs every frame in Update, so it stays false once the done flag is
	/// saved.
	/// </summary>
	private bool m_playTutorials = true;
	
	private Queue<Tutorial> m_tutorialQueue;
	
	private Tutorial m_currentTutorial = null;
	
	/// <summary>
	/// Last stick value seen by either condition check. It is reset to 0 for each step, and both
	/// sticks write it, so moving the other stick also changes it.
	/// </summary>
	private float m_previousValue = 0;
	
	/// <summary>
	/// Remaining stick travel for the current step; both condition checks subtract from it.
	/// </summary>
	private float m_conditionAmount = 2;
	
	public string Website = "http://www.shop.example/ad.html?acc=YOUR_ACCOUNT_ID";

	private void Awake () {
		m_aircraft = GameObject.FindObjectOfType<Aircraft>();
		m_gameplayManager = GameObject.FindObjectOfType<GameplayManager>();
		m_ad = ComponentHelper.GetGameObjectComponent<UITexture>("AdButton");
		m_adPanel = GameObject.Find("AdPanel");
		m_cameraSwapButton = ComponentHelper.GetGameObjectComponent<UIButton>("CameraSwapButton");
		// The swap button needs more than one StartPoint and a mode other than Landings;
		// ShowSelectionControls obeys this flag.
		m_swapButtonEnabled = GameObject.FindObjectsOfType<StartPoint>().Length > 1 &&
			GameOptions.TypeOfGameplay != GameplayType.Landings;
		if(!m_swapButtonEnabled) {
			m_cameraSwapButton.gameObject.SetActive(false);
		}
		m_scoreLabel = ComponentHelper.GetGameObjectComponent<UILabel>("ScoreLabel");
		// The label has to be fetched first; a score of 0 clears its text.
		UpdateScore(0);
		m_playButton = ComponentHelper.GetGameObjectComponent<UIButton>("PlayButton");
		m_resetButton = ComponentHelper.GetGameObjectComponent<UIButton>("ResetButton");
		m_crashedLabel = ComponentHelper.GetGameObjectComponent<UILabel>("CrashedLabel");
		m_exitButton = ComponentHelper.GetGameObjectComponent<UIButton>("ExitButton");
		m_replayButton = ComponentHelper.GetGameObjectComponent<UIButton>("ReplayButton");
		m_adButton = ComponentHelper.GetGameObjectComponent<UIButton>("AdButton");
		m_exit2Button = ComponentHelper.GetGameObjectComponent<UIButton>("Exit2Button");
		m_throttleToggle = ComponentHelper.GetGameObjectComponent<Toggle>("ThrottleToggle");
		m_rudderToggle = ComponentHelper.GetGameObjectComponent<Toggle>("RudderToggle");
		m_throttleJoystick = ComponentHelper.GetGameObjectComponent<Joystick>("ThrottleControl");
		m_rudderJoystick = ComponentHelper.GetGameObjectComponent<Joystick>("RudderControl");
		m_throttleBase = GameObject.Find("ThrottleBase");
		m_rudderBase = GameObject.Find("RudderBase");
		// Static events: OnDestroy removes these handlers so a destroyed HUD is not called later.
		GameplayManager.OnGameStateChanged += GameStateChangedEvent;
		MiniGame.OnScoreUpdated += UpdateScore;

		// Steps play in the order of the Tutorials array.
		m_tutorialQueue = new Queue<Tutorial>();
		foreach(var tutorial in this.Tutorials) {
			m_tutorialQueue.Enqueue(tutorial);
		}
		
		m_adPanel.SetActive(false);
		m_orderManager = OrderPanel.GetComponent<OrderManager>();
		m_orderManager.OnClose += OrderManagerClosed;
		OrderPanel.SetActive(false);

		CodeManager.OnCodeRetrieved += ShowCoupon;
		HideCoupon();
	}

	// Use this for initialization
	private void Start () {
	}

	public void Restart() {
		m_throttleJoystick.Restart();
		m_rudderJoystick.Restart();
		m_throttleToggle.Value = m_throttleJoystick.Normalized.y;
		m_rudderToggle.Value = m_rudderJoystick.Normalized.x;
		UpdateScore(0);
	}
	
	void OnDestroy() {
		GameplayManager.OnGameStateChanged -= GameStateChangedEvent;
		MiniGame.OnScoreUpdated -= UpdateScore;
		CodeManager.OnCodeRetrieved -= ShowCoupon;
	}
	// Update is called once per frame
	private void Update () {
		// Fires once, because the timer is cleared before ShowAd, so the ad opens 2 seconds of
		// game time after the crash.
		if(m_crashedTimer != null && Time.time > m_crashedTimer.Value) {
			m_crashedTimer = null;
			ShowAd();
		}
		
		m_playTutorials = PlayerPrefs.GetInt(k_tutorialsDoneKey, 0) == 0;
		ProcessTutorials();
		
		// Steps without a stick condition can be skipped by any key; stick steps ignore keys.
		if(m_currentTutorial != null && 
			m_currentTutorial.Condition == TutorialCondition.None) {
			if(Input.anyKeyDown) {
				NextTutorial();
			}
		}
		// Each step drops the volume to 0.1, and once tutorials are over it climbs by 0.5 per
		// second, going from 0.1 to 1 in 1.8 seconds.
		if(!m_playTutorials) {
			if(AudioListener.volume < 1f) {
				AudioListener.volume = Mathf.Clamp01(AudioListener.volume + Time.deltaTime * 0.5f);
			}
		}
		
		// Arrow keys push the sticks through Joystick.Force, whose force is clamped to 0..1 and
		// overrides touch while non-zero. Holding Up for one second takes the throttle from 0 to
		// full. Up wins over Down, and Left wins over Right.
		if(m_gameplayManager && m_gameplayManager.CurrentGameState == GameState.Flight) {
			if(Input.GetKey(KeyCode.UpArrow)) {
				m_throttleJoystick.Force(Vector2.up * Time.deltaTime);
				m_throttleToggle.Value = m_throttleJoystick.Normalized.y;
			} 
			else if(Input.GetKey(KeyCode.DownArrow)) {
				m_throttleJoystick.Force(-Vector2.up * Time.deltaTime);
				m_throttleToggle.Value = m_throttleJoystick.Normalized.y;
			}

			if(Input.GetKey(KeyCode.LeftArrow)) {
				m_rudderJoystick.Force(-Vector2.right * Time.deltaTime);
				m_rudderToggle.Value = m_rudderJoystick.Normalized.x;
			}
			else if(Input.GetKey(KeyCode.RightArrow)) {
				m_rudderJoystick.Force(Vector2.right * Time.deltaTime);
				m_rudderToggle.Value = m_rudderJoystick.Normalized.x;
			}
		}
	}
	
	private void FixedUpdate() {
		// Also runs while a step shows outside flight, so stick moves drive the aircraft and count
		// toward the step. Travel only counts while a stick reads above 0.01.
		if(m_currentTutorial != null || 
			(m_gameplayManager && m_gameplayManager.CurrentGameState == GameState.Flight)) {
			if(m_rudderJoystick.Normalized.x > 0.01f) {
				RudderTutorialConditionMet();
			}
			RudderControlUpdated();
		
			if(m_throttleJoystick.Normalized.y > 0.01f) {
				ThrottleTutorialConditionMet();
			}
			ThrottleControlUpdated();
		}
	}
	
	private void ProcessTutorials() {
		if(m_playTutorials) {
			if(Time.time > m_tutorialTimer) {
				NextTutorial();
			}
		}
	}
	
	private void NextTutorial() {
		if(m_currentTutorial != null) {
			foreach(var comp in m_currentTutorial.Components) {
				comp.SetActive(false);
			}
			foreach(var comp in m_currentTutorial.HiddenComponents) {
				comp.SetActive(true);
			}
		}
		
		// Speed returns to normal between steps and after the last one.
		Time.timeScale = 1;
		
		// Queue exhausted: end the tutorials, start play and save the done flag.
		if(m_tutorialQueue.Count == 0) {
			m_currentTutorial = null;
			m_playTutorials = false;
			m_gameplayManager.Play();
			PlayerPrefs.SetInt(k_tutorialsDoneKey, 1);
		} else {
			m_currentTutorial = m_tutorialQueue.Dequeue();
			this.TutorialText.text = m_currentTutorial.Text;
			
			Time.timeScale = m_currentTutorial.TimeScale;
			// Time.time runs at timeScale, so this scaled deadline is Time real seconds away. Time
			// 4 at TimeScale 0.5 gives Time.time + 2, which is reached after 4 real seconds. At
			// TimeScale 0 the deadline is never passed, so only a key (None steps) or the stick
			// condition advances.
			m_tutorialTimer = Time.time + m_currentTutorial.Time * Time.timeScale;
			
			m_conditionAmount = m_currentTutorial.ConditionAmount;
			m_previousValue = 0;
			
			AudioListener.volume = 0.1f;
			
			foreach(var comp in m_currentTutorial.Components) {
				comp.SetActive(true);
			}
			foreach(var comp in m_currentTutorial.HiddenComponents) {
				comp.SetActive(false);
			}
		}
	}
	
	public void ThrottleTutorialConditionMet() {
		if(!m_playTutorials) {
			return;
		}
		
		// Spends the absolute change since the last reading. With ConditionAmount 2, moving from 0
		// to 1, back to 0.2, then up to 0.9 spends 1 + 0.8 + 0.7 = 2.5 and leaves -0.5. The step
		// then counts only while the throttle is above 0.75.
		m_conditionAmount -= Math.Abs(m_throttleJoystick.Normalized.y - m_previousValue);
		m_previousValue = m_throttleJoystick.Normalized.y;
		
		if(m_conditionAmount < 0) {
			if(m_throttleJoystick.Normalized.y > 0.75f) {
				TutorialConditionMet(TutorialCondition.Throttle);
			}
		}
	}
	
	public void RudderTutorialConditionMet() {
		if(!m_playTutorials) {
			return;
		}
		
		// Same shared budget as the throttle check, but no end position is required once it drops
		// below zero.
		m_conditionAmount -= Math.Abs(m_rudderJoystick.Normalized.x - m_previousValue);
		m_previousValue = m_rudderJoystick.Normalized.x;
		
		if(m_conditionAmount < 0) {
			// Sends the rudder once more while the current step is still set, so the value goes
			// through FakeRudder before NextTutorial may clear the step.
			RudderControlUpdated();
			TutorialConditionMet(TutorialCondition.Rudder);
		}
	}
	
	public void TutorialConditionMet(TutorialCondition condition) {
		// None steps advance only through the timer or a key press in Update, never through stick
		// travel.
		if(m_currentTutorial == null || m_currentTutorial.Condition == TutorialCondition.None) {
			return;
		}
		
		// A condition for the other stick is ignored, so its travel is spent without advancing.
		if(m_currentTutorial.Condition == condition) {
			NextTutorial();
		}
	}
	
	IEnumerator StartNextTutorial() {
		yield return new WaitForSeconds(2);
		
		NextTutorial();
	}
	
	private void GameStateChangedEvent(GameState state) {
		switch(state) {
			case GameState.Start:
			{
				HideFlightControls();
				HideCrashedControls();
				ShowSelectionControls();
			}
			break;
			
			case GameState.Flight:
			{
				HideSelectionControls();
				HideCrashedControls();
				ShowFlightControls();
			}
			break;
			
			case GameState.Crashed:
			{
				HideFlightControls();
				HideSelectionControls();
				ShowCrashedControls();
				
				// Update shows the ad once this time passes.
				m_crashedTimer = Time.time + k_crashedTime;
			}
			break;
		}
	}
	
	private void ShowCrashedControls() {
		m_crashedLabel.gameObject.SetActive(true);
	}
	
	private void HideCrashedControls() {
		m_crashedLabel.gameObject.SetActive(false);
	}
	
	public void ExitButtonPressed() {
		m_gameplayManager.Exit();
	}
	
	private void ShowSelectionControls() {
		if(m_swapButtonEnabled) {
			m_cameraSwapButton.gameObject.SetActive(true);
		}
		m_playButton.gameObject.SetActive(true);
		m_exit2Button.gameObject.SetActive(true);
	}
	
	private void HideSelectionControls() {
		m_cameraSwapButton.gameObject.SetActive(false);
		m_playButton.gameObject.SetActive(false);
		m_exit2Button.gameObject.SetActive(false);
	}
	
	public void SwapCameraButtonPressed() {
		m_gameplayManager.NextCameraPosition();
	}
	
	public void PlayButtonPressed() {
		m_gameplayManager.Play();
	}
	
	private void ShowFlightControls() {
		m_throttleJoystick.gameObject.SetActive(true);
		m_rudderJoystick.gameObject.SetActive(true);
		m_resetButton.gameObject.SetActive(true);
		// The score label shows for every gameplay type except the enum's default value.
		if(GameOptions.TypeOfGameplay != default(GameplayType)) {
			m_scoreLabel.gameObject.SetActive(true);
		}
		m_throttleToggle.gameObject.SetActive(true);
		m_rudderToggle.gameObject.SetActive(true);
		m_throttleBase.SetActive(true);
		m_rudderBase.SetActive(true);
	}
	
	private void HideFlightControls() {
		// Sticks are restarted before hiding, so they come back with no force and their start
		// values.
		m_throttleJoystick.Restart();
		m_rudderJoystick.Restart();
		m_throttleJoystick.gameObject.SetActive(false);
		m_rudderJoystick.gameObject.SetActive(false);
		m_resetButton.gameObject.SetActive(false);
		m_scoreLabel.gameObject.SetActive(false);
		m_throttleToggle.gameObject.SetActive(false);
		m_rudderToggle.gameObject.SetActive(false);
		m_throttleBase.SetActive(false);
		m_rudderBase.SetActive(false);
	}
	
	public void ResetButtonPressed() {
		m_throttleJoystick.Restart();
		m_rudderJoystick.Restart();
		ShowAd();
	}
	
	public void ThrottleControlUpdated() {
		m_throttleToggle.Value = m_throttleJoystick.Normalized.y;
		m_aircraft.SetThrottle(m_throttleJoystick.Normalized.y);
	}
	
	public void RudderControlUpdated() {
		// Inverted: a stick reading of 0.25 sends 0.75 to the aircraft, while the toggle shows the
		// raw 0.25. While a step shows, the value goes to FakeRudder instead of SetRudder.
		float newRudder = 1 - m_rudderJoystick.Normalized.x;
		if(m_currentTutorial == null) {
			m_aircraft.SetRudder(newRudder);
		} else {
			m_aircraft.FakeRudder(newRudder);
		}
		m_rudderToggle.Value = m_rudderJoystick.Normalized.x;
	}
	
	private void RudderDraggingFinishedEvent() {
		m_rudderDrag = false;
	}
	
	public void UpdateScore(int score) {
		// Positive scores show as Score: n, and 0 or less clears the label.
		if(score > 0) {
			score = Mathf.Clamp(score, 0, int.MaxValue);
			m_scoreLabel.text = "Score: " + score.ToString();
		}
		else {
			m_scoreLabel.text = string.Empty;
		}
	}

	private void OrderManagerClosed() {
		// Turns back on what WebButtonPressed disabled, then closes the ad and resets play.
		m_exitButton.enabled = true;
		m_replayButton.enabled = true;
		m_adButton.enabled = true;
		CloseAd();
	}
	
	public void WebButtonPressed() {
		// ShowAd has already advanced m_adIndex, so the logged number is the index after the shown
		// texture, or 0 after the last one.
		Analytics.LogEvent("AdInGame", "Clicked", "Ad showing " + m_adIndex, 1L);
		OrderPanel.SetActive(true);
		m_orderManager.Show();
		// Only the UIButton components are disabled, not their GameObjects, until
		// OrderManagerClosed enables them again.
		m_exitButton.enabled = false;
		m_replayButton.enabled = false;
		m_adButton.enabled = false;
	}
	
	public void ShowAd() {
		HideFlightControls();
		HideSelectionControls();
		HideCrashedControls();
		
		m_adPanel.SetActive(true);
		// Ads must hold at least one texture. The index cycles, so with three ads successive calls
		// show 0, 1, 2, 0.
		m_ad.mainTexture = Ads[m_adIndex];
		m_adIndex++;
		if(m_adIndex >= Ads.Length) {
			m_adIndex = 0;
		}
	}
	
	public void CloseAd() {
		m_adPanel.SetActive(false);
		m_gameplayManager.ResetPlay();
	}

	private static bool InternetAvailable {
		get {
			return Application.internetReachability != NetworkReachability.NotReachable;
		}
	}
	
	public void ShowCoupon(string code) {
		// Ignored unless the landing mission is complete. Every XXXXX in the label text is
		// replaced by the code, so a later call finds none and the first code stays.
		if(m_gameplayManager.LandingMissionComplete) {
			CouponBackground.gameObject.SetActive(true);
			CouponText.gameObject.SetActive(true);

			CouponText.text = CouponText.text.Replace("XXXXX", code);
		}
	}

	public void HideCoupon() {
		CouponBackground.gameObject.SetActive(false);
		CouponText.gameObject.SetActive(false);
	}
}
