/*
 * Turns its object between two orientations given as Euler angles. Setting Value blends from
 * MinRotation at 0 to MaxRotation at 1, using quaternions built once in Awake.
 */
using UnityEngine;

[AddComponentMenu ("FlightSys/Components/Toggle")]
public class Toggle : MonoBehaviour {
	public Vector3 MinRotation = Vector3.zero;
	public Vector3 MaxRotation = Vector3.zero;
	
	Quaternion m_minRotation;
	Quaternion m_maxRotation;
	
	float m_value;

	void Awake ()
	{
		m_minRotation = Quaternion.Euler(MinRotation);
		m_maxRotation = Quaternion.Euler(MaxRotation);
	}
	
	void Update ()
	{
		
	}
	
	public float Value
	{
		get{return m_value;}
		set
		{
			m_value = value;
			
			transform.rotation = Quaternion.Lerp(m_minRotation, m_maxRotation, value);
		}
	}
}
