/*
 * Runs a collection game. One TriggerItem instance is moved between the Locations transforms. Each
 * collection reported through TriggerItem.OnCollected raises Score, notifies OnScoreUpdated
 * listeners and moves the item on.
 */
using UnityEngine;

[AddComponentMenu ("FlightSys/Managers/Mini Game")]
public class MiniGame : MonoBehaviour {
	
	GameObject m_triggerItem;
	public GameObject TriggerItemPrefab;
	public Transform[] Locations;
	
	int m_currentIndex = -1;

	public bool ScoringGame = true;
	
	public int Score {get; protected set;}
	
	public static System.Action<int> OnScoreUpdated;
	
	void Start ()
	{
		TriggerItem.OnCollected += TriggerCollectedEvent;
		
		// Starts at 0, so the first collection reports a score of 1.
		Score = 0;
		
		m_triggerItem = Instantiate(TriggerItemPrefab) as GameObject;
		NextLocation();
	}
	
	public void Restart()
	{
		if(ScoringGame)
		{
			Score = 0;
		
			if(OnScoreUpdated != null)
			{
				OnScoreUpdated(Score);
			}
		}
		
		NextLocation();
	}
	
	void OnDestroy()
	{
		TriggerItem.OnCollected -= TriggerCollectedEvent;
	}
	
	void Update ()
	{
		
	}
	
	public void Collected()
	{
		m_triggerItem.GetComponent<TriggerItem>().Collected();
	}
	
	/// <summary>
	/// When ScoringGame is false, collections neither score nor move the item; then only Restart
	/// moves it.
	/// </summary>
	void TriggerCollectedEvent()
	{
		if(ScoringGame)
		{
			Score++;
		
			if(OnScoreUpdated != null)
			{
				OnScoreUpdated(Score);
			}
		
			NextLocation();
		}
	}
	
	/// <summary>
	/// Picks a random index that differs from the current one. A single location always uses index
	/// 0, because the loop could never find a different value.
	/// </summary>
	void NextLocation()
	{
		int i = m_currentIndex;
		if(Locations.Length == 1)
		{
			i = 0;
		}
		else
		{
			while(i == m_currentIndex)
			{
				i = Random.Range(0, Locations.Length);		
			}
		}
		
		m_currentIndex = i;
		
		m_triggerItem.transform.position = Locations[i].position;
		m_triggerItem.transform.rotation = Locations[i].rotation;
		m_triggerItem.GetComponent<TriggerItem>().Restart();
	}
}
