using UnityEngine;

/// <summary>
/// The flown aircraft, in plain kinematics. Its speed follows the throttle times TopSpeed. On the
/// ground it lifts off once faster than TakeOffSpeed; in the air it climbs while faster than that,
/// sinks while slower and turns by the rudder. Back down at the height it took off from, it lands
/// and stands until the throttle lifts it again.
/// </summary>
[AddComponentMenu ("FlightSys/Components/Aircraft")]
public class Aircraft : MonoBehaviour {
	public static System.Action OnTakeOff, OnCrash, OnLanded;
	
	public Transform Rudder;
	
	public float TopSpeed = 10;
	public float TakeOffSpeed = 6;
	
	/// <summary>
	/// How quickly the speed follows the throttle, per second.
	/// </summary>
	public float Acceleration = 1;
	
	public float ClimbRate = 1.5f;
	
	/// <summary>
	/// Degrees per second at full rudder.
	/// </summary>
	public float TurnRate = 45;
	
	public float RudderAngle = 30;
	
	/// <summary>
	/// The share of its speed that a bump leaves it.
	/// </summary>
	public float SpeedAfterCollision = 0.5f;
	
	float m_throttle;
	float m_rudder = 0.5f;
	float m_speed;
	float m_groundHeight;
	bool m_flying;
	bool m_crashed;
	
	public void SetThrottle(float value)
	{
		m_throttle = Mathf.Clamp01(value);
	}
	
	/// <summary>
	/// 0.5 flies straight; below it turns right, above it left.
	/// </summary>
	public void SetRudder(float value)
	{
		m_rudder = Mathf.Clamp01(value);
		FakeRudder(value);
	}
	
	/// <summary>
	/// Moves the rudder part only; the heading stays.
	/// </summary>
	public void FakeRudder(float value)
	{
		if(Rudder)
		{
			Rudder.rotation = transform.rotation * Quaternion.Euler(0, (0.5f - Mathf.Clamp01(value)) * 2 * RudderAngle, 0);
		}
	}
	
	/// <summary>
	/// Ends the flight where the aircraft is; it ignores the throttle until Restart.
	/// </summary>
	public void Crash()
	{
		if(m_crashed)
		{
			return;
		}
		
		m_crashed = true;
		m_flying = false;
		m_speed = 0;
		
		if(OnCrash != null)
		{
			OnCrash();
		}
	}
	
	/// <summary>
	/// A bump that does not end the flight.
	/// </summary>
	public void Collision()
	{
		m_speed *= SpeedAfterCollision;
	}
	
	public void Restart()
	{
		m_crashed = false;
		m_flying = false;
		m_speed = 0;
		m_throttle = 0;
		SetRudder(0.5f);
	}
	
	void FixedUpdate ()
	{
		if(m_crashed)
		{
			return;
		}
		
		m_speed = Mathf.Lerp(m_speed, m_throttle * TopSpeed, Acceleration * Time.deltaTime);
		
		bool tookOff = false;
		bool landed = false;
		Vector3 position = transform.position;
		
		if(m_flying == false)
		{
			if(m_speed > TakeOffSpeed)
			{
				m_flying = true;
				m_groundHeight = position.y;
				tookOff = true;
			}
		}
		else
		{
			transform.Rotate(new Vector3(0, (0.5f - m_rudder) * 2 * TurnRate * Time.deltaTime, 0));
			
			position.y += (m_speed > TakeOffSpeed ? ClimbRate : -ClimbRate) * Time.deltaTime;
			if(position.y <= m_groundHeight)
			{
				position.y = m_groundHeight;
				m_flying = false;
				m_speed = 0;
				landed = true;
			}
		}
		
		transform.position = position + transform.forward * m_speed * Time.deltaTime;
		
		if(tookOff && OnTakeOff != null)
		{
			OnTakeOff();
		}
		if(landed && OnLanded != null)
		{
			OnLanded();
		}
	}
}
