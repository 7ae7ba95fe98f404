/*
 * Drives the main menu. Awake hides the game panel, the order panel, the full-screen video and the
 * "MenuPcb" aircraft, and caches buttons and tweens by object name. Start then shows or hides the
 * coupon, depending on whether the CodeManager already holds a code. Opening the order panel, game
 * panel or video disables the other buttons and hides the aircraft; OrderManager's OnClose and the
 * VideoOff coroutine restore them. A one-time pop-up is gated by a PlayerPrefs flag, and each play
 * method stores a gameplay type and target level before loading the loading scene.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu ("FlightSys/Components/Menu Manager")]
public class MenuManager : MonoBehaviour {
	
	/// <summary>
	/// Every play method loads this scene after putting the real target level name in
	/// LoadingManager.NextLevel.
	/// </summary>
	const string k_loadingScene = "Loading";
	/// <summary>
	/// PlayerPrefs key set to 1 once the pop-up has been fully shown; Start reads it, and Shift+P
	/// in Update resets it to 0.
	/// </summary>
	const string k_popupKey = "PopUp";
	
	public string LevelToLoad = "Interior_Lit";
	
	public string Website = "http://shop.example/product.html?acc=YOUR_ACCOUNT_ID";

	public MMT.MobileMovieTexture Movie;
	public GameObject FullVideo;
	public GameObject GamePanel;
	public GameObject OrderPanel;
	public UIWidget[] ColorChangers;
	public SwitchingAd Ad;
	
	public UITexture CouponBackground;
	
	public UILabel CouponText;
	
	public UITexture PopUp;
	public string PopUpTextWithCode;
	
	UIButton m_adButton;
	UIButton m_playButton;
	UIButton m_videoButton;
	
	public UIButton PlayOpenFlightButton;
	public UIButton PlayLandingButton;
	public UIButton GameAdButton;
	
	TweenAlpha m_playAlpha;
	TweenAlpha m_movieAlpha;
	TweenAlpha m_flyLabelAlpha;
	
	int m_adIndex=0;
	
	GameObject m_aircraft;
	
	OrderManager m_orderManager;
	CodeManager m_codeManager;
	
	/// <summary>
	/// True while the pop-up is open; Update then uses all input only for closing it.
	/// </summary>
	bool m_showingPopUp;
	bool m_shownPopUp;
	
	void Awake ()
	{
		GamePanel.SetActive(false);
		
		m_orderManager = OrderPanel.GetComponent<OrderManager>();
		// OrderManager raises OnClose at the end of its Close, which brings the menu buttons back
		// here.
		m_orderManager.OnClose += OrderManagerClosed;
		
		OrderPanel.SetActive(false);
		
		m_adButton = ComponentHelper.GetGameObjectComponent<UIButton>("AdButton");
		m_playButton = ComponentHelper.GetGameObjectComponent<UIButton>("PlayButton");
		m_videoButton = ComponentHelper.GetGameObjectComponent<UIButton>("VideoPlay");
		
		//Tweens
		m_playAlpha = ComponentHelper.GetGameObjectComponent<TweenAlpha>("PlayButton");
		m_movieAlpha = ComponentHelper.GetGameObjectComponent<TweenAlpha>("VideoPlay");
		m_flyLabelAlpha = ComponentHelper.GetGameObjectComponent<TweenAlpha>("FlyLabel");
		
		if(FullVideo)
		{
			FullVideo.SetActive(false);	
		}
		
		// GameObject.Find does not return inactive objects, so the lookup has to happen before the
		// object is deactivated.
		m_aircraft = GameObject.Find("MenuPcb");
		m_aircraft.SetActive(false);
		
		m_codeManager = GameObject.FindObjectOfType<CodeManager>();
		// The event is static, so OnDestroy removes this handler again.
		CodeManager.OnCodeRetrieved += CodeManagerCodeRetrievedEvent;
	}
	
	void Start()
	{
		Analytics.LogScreen("MainMenu");

		if(m_codeManager.IsCodeAvailable)
		{
			ShowCoupon (m_codeManager.Code);
		}
		else
		{
			HideCoupon();
		}
		
		// Any value but 1, including the default 0 when the key is absent, counts as not shown
		// yet.
		m_shownPopUp = PlayerPrefs.GetInt(k_popupKey, 0) == 1;
		
		if(m_shownPopUp)
		{
			// On later visits, the scale tween is disabled and the scale is zeroed so the pop-up
			// stays hidden, and the aircraft appears at once.
			PopUp.GetComponent<TweenScale>().enabled = false;
			PopUp.transform.localScale = Vector3.zero;
			
			m_aircraft.SetActive(true);	
		}
	}
	
	void OnDestroy()
	{
		CodeManager.OnCodeRetrieved -= CodeManagerCodeRetrievedEvent;
	}
	
	void Update ()
	{
		// While the pop-up is open, any key starts closing it, and the return skips the video and
		// reset checks below.
		if(m_showingPopUp)
		{
			if(Input.anyKeyDown)
			{
				StartCoroutine(HidePopUp());
			}
			
			return;
		}
		
		if(Input.anyKeyDown)
		{
			if(FullVideo && FullVideo.activeSelf)
			{
				StartCoroutine(VideoOff());
			}
		}
		
			// Shift+P clears the stored flag so the pop-up appears again on the next Start.
			if(Input.GetKeyDown(KeyCode.P) && Input.GetKey(KeyCode.LeftShift))
			{
				PlayerPrefs.SetInt(k_popupKey, 0);
			}
		
	}
	
	public void PopUpShown()
	{
		// Counts only once the pop-up is nearly full size (y scale above 0.9), so calls during
		// shrinking change nothing.
		if(PopUp.transform.localScale.y > 0.9f)
		{
			m_shownPopUp = true;
			PlayerPrefs.SetInt(k_popupKey, 1);
			
			m_showingPopUp = true;
		
			m_adButton.enabled = false;
			m_playButton.enabled = false;

			m_aircraft.SetActive(false);
			m_videoButton.enabled = false;
		}
	}
	
	IEnumerator HidePopUp()
	{
		yield return new WaitForSeconds(0.25f);
		
		m_showingPopUp = false;
		
		TweenScale tween = PopUp.GetComponent<TweenScale>();
		// Re-enables the tween that Start may have disabled, so the reverse play works in both
		// cases.
		tween.enabled = true;
		tween.PlayReverse();
		
		m_adButton.enabled = true;
		m_playButton.enabled = true;
			
		m_aircraft.SetActive(true);
		m_videoButton.enabled = true;
	}
	
	public void OrderManagerClosed()
	{
		PlayOpenFlightButton.enabled = true;
		PlayLandingButton.enabled = true;
		
		GameAdButton.enabled = true;
	
		// The game-mode and ad buttons are always restored, but the menu buttons, aircraft and ad
		// rotation come back only if the game panel was not opened meanwhile.
		if(GamePanel.activeSelf == false)
		{
			m_playButton.enabled = true;
			m_adButton.enabled = true;
			m_videoButton.enabled = true;
			
			m_aircraft.SetActive(true);
		
			Ad.Resume();
		}
	}
	
	public void AdButtonPressed()
	{
		Analytics.LogEvent("AdInMenu","Clicked", "Ad showing "+m_adIndex, 1);
		
		PlayOpenFlightButton.enabled = false;
		PlayLandingButton.enabled = false;
		GameAdButton.enabled = false;
		
		m_playButton.enabled = false;
		m_videoButton.enabled = false;
		m_adButton.enabled = false;
		
		m_aircraft.SetActive(false);
		
		// Activating the panel runs OrderManager.OnEnable, which fills in the coupon text, before
		// Show plays its fade-in tweens.
		OrderPanel.SetActive(true);
		
		m_orderManager.Show();
		
		Ad.Pause();
	}
	
	public void PlayButtonPressed()
	{
		m_adButton.enabled = false;
		
		m_playAlpha.enabled = true;
		m_movieAlpha.enabled = true;
		m_flyLabelAlpha.enabled = true;
		
		m_aircraft.SetActive(false);
		
		GamePanel.SetActive(true);
	
		// Every widget in ColorChangers becomes white with zero alpha, so it is fully transparent.
		Color c = Color.white;
		c.a = 0.0f;
		foreach(UIWidget w in ColorChangers)
		{
			w.color = c;	
		}
		
		Ad.Pause();
	}
	
	public void VideoButtonPreseed()
	{
		m_aircraft.SetActive(false);
		m_adButton.enabled = false;
		
		Movie.Stop();
	
		if(FullVideo)
		{
			Analytics.LogEvent("MainMenu", "VideoClicked", "Video full screened", 1);
			FullVideo.SetActive(true);
		}
		
		Movie.Play();
	}
	
	IEnumerator VideoOff()
	{
		// The video is hidden after 0.1 s, but the aircraft and ad button return only 1 s later.
		yield return new WaitForSeconds(0.1f);
		
		if(FullVideo)
		{
			FullVideo.SetActive(false);
		}
		
		yield return new WaitForSeconds(1.0f);
		
		m_aircraft.SetActive(true);
		m_adButton.enabled = true;
	}
	
	public void PlayOpenFlightButtonPressed()
	{
		// The three play methods differ only in the gameplay type they store; all go to
		// LevelToLoad through the loading scene.
		GameOptions.TypeOfGameplay = GameplayType.OpenFlight;
		LoadingManager.NextLevel = LevelToLoad;
		Application.LoadLevel(k_loadingScene);
	}
	
	public void PlayHoopGameButtonPressed()
	{
		GameOptions.TypeOfGameplay = GameplayType.Hoops;
		LoadingManager.NextLevel = LevelToLoad;
		Application.LoadLevel(k_loadingScene);
	}
	
	public void PlayLandingGameButtonPressed()
	{
		GameOptions.TypeOfGameplay = GameplayType.Landings;
		LoadingManager.NextLevel = LevelToLoad;
		Application.LoadLevel(k_loadingScene);
	}

	private static bool InternetAvailable
	{
		get
		{ 
			return Application.internetReachability != NetworkReachability.NotReachable;
		}
	}
	
	void CodeManagerCodeRetrievedEvent(string code)
	{
		// A null or empty code leaves the coupon unchanged.
		if(!string.IsNullOrEmpty(code))
		{
			ShowCoupon(code);
		}
		
		if(m_showingPopUp)
		{
			// Only an open pop-up gets new text, built by replacing the "XXXXX" token in
			// PopUpTextWithCode.
			PopUp.GetComponentInChildren<UILabel>().text = PopUpTextWithCode.Replace("XXXXX", code);
		}
	}
	
	public void ShowCoupon(string code)
	{
		CouponBackground.gameObject.SetActive(true);
		CouponText.gameObject.SetActive(true);
		
		// Replaces the token in the label's current text; once it has been replaced, later calls
		// find no token and change nothing.
		CouponText.text = CouponText.text.Replace("XXXXX",code);
	}
	
	public void HideCoupon()
	{
		CouponBackground.gameObject.SetActive(false);
		CouponText.gameObject.SetActive(false);
	}
}
