/*
 * Controls the order panel. Show fades in every child TweenAlpha, resumes the ad and grows the
 * pop-up; Close fades them out, pauses the ad and raises OnClose. The pop-up and coupon labels get
 * the CodeManager's code in place of an "XXXXX" token, or a no-code text, both on enable and when
 * a code arrives. Tapping a product image opens it in a scaled full view. While the full view or
 * pop-up is open, the exit and order buttons are disabled and input in Update closes it.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu ("FlightSys/Managers/OrderManager")]
public class OrderManager : MonoBehaviour {
	
	TweenAlpha[] m_tweens;
	
	public string Url;
	
	public UIButton ExitButton;
	public UIButton OrderButton;
	
	public SwitchingAd Ad;
	
	public UITexture FullView;
	
	/// <summary>
	/// PlayerPrefs key; a stored 1 swaps the pop-up text for PostPopUpText, as long as that text is
	/// not empty.
	/// </summary>
	const string k_usePostCodeKey = "PostCode";
	
	bool m_fullViewShown;
	TweenScale m_fullViewScaleTween;

	public UITexture PopUp;
	public UILabel PopUpText;
	
	public string PostPopUpText;
	public string NoCodePopUpText;
	
	public UILabel CouponText;
	
	bool m_showingPopUp;
	
	CodeManager m_codeManager;
	
	/// <summary>
	/// Raised at the end of Close; MenuManager subscribes to it to restore its buttons.
	/// </summary>
	public System.Action OnClose;
	
	void Awake()
	{
		m_codeManager = GameObject.FindObjectOfType<CodeManager>();
		m_fullViewScaleTween = FullView.GetComponent<TweenScale>();
		m_fullViewScaleTween.enabled = false;
		
		m_tweens = GetComponentsInChildren<TweenAlpha>();
		
		// The zero scale keeps the full view invisible until ViewPressed plays the scale tween
		// forward.
		FullView.transform.localScale = Vector3.zero;
		
		bool usePostCode = PlayerPrefs.GetInt(k_usePostCodeKey, 0) == 1;
		
		if(usePostCode && PopUpText && string.IsNullOrEmpty(PostPopUpText) == false)
		{
			PopUpText.text = PostPopUpText;
		}

		CodeManager.OnCodeRetrieved += CodeManagerCodeRetrievedEvent;
		
		Disable();
	}
	
	void OnDestroy()
	{
		CodeManager.OnCodeRetrieved -= CodeManagerCodeRetrievedEvent;
	}
	
	void OnEnable()
	{
		// Runs each time the panel is activated, so the labels reflect whatever code is available
		// at that moment.
		if(m_codeManager.IsCodeAvailable)
		{
			PopUpText.text = PopUpText.text.Replace("XXXXX", m_codeManager.Code);
			CouponText.text = CouponText.text.Replace("XXXXX", m_codeManager.Code);
		}
		else
		{
			PopUpText.text = NoCodePopUpText;
			CouponText.text = string.Empty;
		}
	}
	
	void Update()
	{
		if(m_showingPopUp)
		{
			if(Input.anyKeyDown || Input.GetMouseButtonDown(0))
			{
				StartCoroutine(HidePopUp());
			}
			
			return;
		}
		
		if(m_fullViewShown)
		{
			// Input.anyKey also counts mouse buttons, so holding the left mouse button is enough
			// to close the full view.
			if(Input.anyKey && Input.GetMouseButton(0))
			{
				CloseFullView();
			}
		}
	}
	
	public void ViewPressed(UITexture texture)
	{
		m_fullViewShown = true;
		
		FullView.mainTexture = texture.mainTexture;
		
		m_fullViewScaleTween.enabled = true;
		m_fullViewScaleTween.PlayForward();
	
		ExitButton.enabled = false;
		OrderButton.enabled = false;
	}
	
	void CloseFullView()
	{
		m_fullViewShown = false;
		
		m_fullViewScaleTween.PlayReverse();
		
		ExitButton.enabled = true;
		OrderButton.enabled = true;
	}
	
	void ResetOrderButton()
	{
		// Rewinds and stops the order button's scale and colour tweens so the button looks
		// unchanged the next time the panel opens.
		TweenScale scale = OrderButton.GetComponent<TweenScale>();
		scale.ResetToBeginning();
		scale.enabled = false;
		
		TweenColor color = OrderButton.GetComponent<TweenColor>();
		color.ResetToBeginning();
		color.enabled = false;
	}
	
	public void Disable()
	{
		ResetOrderButton();
		
		foreach(TweenAlpha t in m_tweens)
		{
			t.enabled = false;
		}
	}
	
	public void Close()
	{
		Ad.Pause();
		
		ResetOrderButton();
		
		foreach(TweenAlpha t in m_tweens)
		{
			t.PlayReverse();
		}
	
		if(OnClose != null)
		{
			OnClose();
		}
	}
	
	public void Show()
	{
		Ad.Resume();
		
		foreach(TweenAlpha t in m_tweens)
		{
			t.enabled = true;
			t.PlayForward();
		}	
		
		PopUp.GetComponent<TweenScale>().PlayForward();
	}
	
	public void PlaceOrder()
	{
		Analytics.LogEvent("Order", "Button Pressed", "Order Button Pressed on "+Application.loadedLevelName, 1);
		
		// Without network reachability the press is only logged, and no URL is opened.
		if(InternetAvailable)
		{
			Application.OpenURL(Url);
		}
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
		if(m_codeManager.IsCodeAvailable)
		{
			PopUpText.text = PopUpText.text.Replace("XXXXX", m_codeManager.Code);
			CouponText.text = CouponText.text.Replace("XXXXX", m_codeManager.Code);
		}
		else
		{
			PopUpText.text = NoCodePopUpText;
			CouponText.text = string.Empty;
		}
	}
	
	public void PopUpShown()
	{
		// Counts only when the pop-up is nearly full size (y scale above 0.9), so calls made while
		// it shrinks change nothing.
		if(PopUp.transform.localScale.y > 0.9f)
		{
			m_showingPopUp = true;
		
			ExitButton.enabled = false;
			OrderButton.enabled = false;
		}
	}
	
	IEnumerator HidePopUp()
	{
		yield return new WaitForSeconds(0.25f);
		
		m_showingPopUp = false;
		
		PopUp.GetComponent<TweenScale>().PlayReverse();
		
		ExitButton.enabled = true;
		OrderButton.enabled = true;
	}
}
