/*
 * Keeps a projector shadow at a fixed offset from the aircraft, using the shadow's starting
 * position as that offset. The projector is switched off while anything on the "Walls" layer lies
 * below it.
 */
using UnityEngine;

[AddComponentMenu ("FlightSys/Components/PlaneShadow")]
public class PlaneShadow : MonoBehaviour {
	Projector m_projector;
	Vector3 m_position;
	
	Aircraft m_aircraft;
	
	int m_wallsLayerMask;
	
	void Awake ()
	{
		m_projector = GetComponent<Projector>();
		m_aircraft = GameObject.FindObjectOfType<Aircraft>();
		
		m_position = transform.position;
		
		m_wallsLayerMask = 1 << LayerMask.NameToLayer("Walls");
	}

	void Update ()
	{
		if(m_aircraft)
		{
			transform.position = m_aircraft.transform.position + m_position;
		}
		
		RaycastHit hit;
		if(Physics.Raycast(transform.position, Vector3.down, out hit, float.MaxValue, m_wallsLayerMask))
		{
			m_projector.enabled = false;
		}
		else
		{
			m_projector.enabled = true;
		}
	}
}
