/*
 * A collectable trigger. Entering its collider, unless ManualCollection is set, stops the main
 * particle effects and plays the collected effect. Update raises the static OnCollected only after
 * that effect has finished, and Restart returns the item to its uncollected state.
 */
using UnityEngine;

[AddComponentMenu ("FlightSys/Components/Trigger Item")]
[RequireComponent (typeof(Collider))]
public class TriggerItem : MonoBehaviour {
	
	public ParticleSystem[] MainEffects;
	public ParticleSystem CollectedEffect;
	
	bool m_collected;
	
	public bool ManualCollection;

	public static System.Action OnCollected;

	void Start ()
	{
		
	}
	
	public void Restart()
	{
		m_collected = false;
		
		foreach(ParticleSystem p in MainEffects)
		{
			p.Play();
		}
		
		CollectedEffect.Stop();
	}
	
	void Update ()
	{
		if(m_collected && CollectedEffect.isPlaying == false)
		{
			m_collected = false;
			
			if(OnCollected != null)
			{
				OnCollected();
			}
		}
	}
	
	public void Collected()
	{
		foreach(ParticleSystem p in MainEffects)
		{
			p.Stop();
		}
		
		CollectedEffect.Play();
		
		m_collected = true;
	}
	
	void OnTriggerEnter(Collider othercollider)
	{
		if(ManualCollection == false)
		{
			Collected();
		}
    }
}
