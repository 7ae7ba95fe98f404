/*
 * Rotates a UITexture through the Ads textures. After AdTime seconds it plays its alpha tween in
 * reverse. AdTweenFinished then swaps the texture when the fade-out ends and fades back in, and
 * restarts the timer after the fade-in.
 */
using UnityEngine;

[AddComponentMenu ("FlightSys/Manager/SwitchingAd")]
public class SwitchingAd : MonoBehaviour {
	public Texture[] Ads;
	
	public float AdTime = 5;
	
	/// <summary>
	/// float.MaxValue means no switch is pending; it stays that way while a fade runs.
	/// </summary>
	float m_adTimer = float.MaxValue;
	
	int m_adIndex =0;
	
	TweenAlpha m_adAlpha;
	
	bool m_paused;
	
	UITexture m_texture;
	
	void Awake()
	{
		m_adAlpha = GetComponent<TweenAlpha>();
		m_texture = GetComponent<UITexture>();
	}
	
	void Start ()
	{
		m_adTimer = Time.time + AdTime;
		if(Ads == null || Ads.Length == 0)
		{
			Debug.LogError("No Ads entered", gameObject);
		}
	}
	
	void OnEnable()
	{
		m_adTimer = Time.time + AdTime;
	}
	
	void Update ()
	{
		if(m_paused)
		{
			return;
		}
		
		if(Time.time > m_adTimer)
		{
			m_adTimer = float.MaxValue;
			SwitchAd();
		}
	}
	
	void SwitchAd()
	{
		m_adAlpha.PlayReverse();
	}
	
	public void AdTweenFinished()
	{
		if(m_paused)
		{
			return;
		}
		
		// Alpha below 0.1 means a fade-out just ended; otherwise it was a fade-in. With 3 ads,
		// index 2 wraps to 0.
		if(m_texture.color.a < 0.1f)
		{
			m_adIndex++;
			
			if(m_adIndex >= Ads.Length)
			{
				m_adIndex = 0;
			}
			
			m_texture.mainTexture = Ads[m_adIndex];
			
			m_adAlpha.PlayForward();
		}
		else
		{
			m_adTimer = Time.time + AdTime;
		}
	}
	
	public void Resume()
	{
		m_adTimer = Time.time + AdTime;
		m_paused = false;
	}
	
	public void Pause()
	{
		m_paused = true;
	}
}
