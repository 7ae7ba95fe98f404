/*
 * Plays an intro video while the "Menu" scene loads in the background with activation held back.
 * Once loading passes 80%, either a key press after MinTime seconds or MovieTime seconds of video
 * starts the fade-out tween. TweenFinished then lets the menu scene activate.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu ("FlightSys/Components/Video Intro Manager")]
public class VideoIntroManager : MonoBehaviour {
	
	const string k_loadingScene = "Loading";
	
	public TweenAlpha AlphaIn;
	public TweenAlpha AlphaOut;
	
	public float MinTime = 4.0f;
	public float MovieTime = 14.0f;
	
	MMT.MobileMovieTexture m_movieTexture;
	
	AsyncOperation m_asyncOp;
	float? m_timer;
	
	void Awake()
	{
		m_movieTexture = GameObject.FindObjectOfType<MMT.MobileMovieTexture>();
	}
	
	void Start()
	{
		m_asyncOp = Application.LoadLevelAsync("Menu");
		m_asyncOp.allowSceneActivation = false;
		
		StartCoroutine(FadeIn());
	}
	
	void Update()
	{
		if(m_timer.HasValue == false)
		{
			m_timer = Time.time + MinTime;
		}
		
		
		// With allowSceneActivation off, progress stops at 0.9, so passing 0.8 means loading is
		// complete.
		if(m_asyncOp.progress > 0.8f)
		{
			if((Input.anyKeyDown && Time.time > m_timer.Value) || m_movieTexture.playPosition >= MovieTime)
			{
				FadeOut();
			}
		}
	}
	
	IEnumerator FadeIn()
	{
		yield return new WaitForSeconds(1.0f);
		AlphaIn.enabled = true;
	}
	
	void FadeOut()
	{
		AlphaOut.enabled = true;
	}
	
	public void TweenFinished()
	{
		m_asyncOp.allowSceneActivation = true;
	
		m_timer = float.MaxValue;
	}
}
