/*
 * Turns a touch on the stick's collider into a value from 0 to 1 on each axis, or uses a value
 * pushed through Force, which overrides touch while non-zero. The touch offset in pixels from the
 * stick's screen position, clamped to Max, maps to Normalized. When a stick latches a finger it
 * tells every other stick, which drops that finger, so one touch drives one stick.
 */
using UnityEngine;

public class Joystick : MonoBehaviour {
	public Camera UICamera;

	public Collider HitCollider;

	public  Vector2 	Difference { get; protected set; }

	public Vector2 Normalized { get; protected set; }
	
	public bool ResetPosition = true;
	
	public Vector2 StartValue = new Vector2(0.5f, 0.5f);
		
	public Vector2 Max = new Vector2(150, 150);

	private int m_lastFingerId = -1;

	private Vector2 m_fingerDownPos = new Vector2(0, 0);
	
	private Vector2 m_originalPosition;
	
	private Vector2 m_force;

	/// <summary>
	/// Filled by the first joystick to run Start, and again by any joystick it does not hold, such as
	/// those of a scene loaded again.
	/// </summary>
	private static Joystick[] ms_joysticks = null;

	private void Start() {
		if(ms_joysticks == null || System.Array.IndexOf(ms_joysticks, this) < 0) {
			ms_joysticks = FindObjectsOfType<Joystick>();
		}
		m_originalPosition = UICamera.WorldToScreenPoint(transform.position);
		
		// Encodes StartValue as an offset that Update maps back to it. With Max 150, StartValue
		// 0.5 gives 0 and reads 0.5, and StartValue 1 gives -150 and reads 1. With ResetPosition
		// on, Update zeroes this offset every frame.
		Difference = new Vector2(
			-Max.x + Max.x * 2 * (1 - StartValue.x),
			-Max.y + Max.y * 2 * (1 - StartValue.y));
	}
	
	public void Restart() {
		m_force = Vector2.zero;
		m_lastFingerId = -1;
		m_fingerDownPos = new Vector2(0, 0);
		Difference = new Vector2(
			-Max.x + Max.x * 2 * (1 - StartValue.x),
			-Max.y + Max.y * 2 * (1 - StartValue.y));
		// Normalized stays zero until the next Update recomputes it.
		Normalized = Vector2.zero;
	}

	private void ResetJoystick()
	{
		m_lastFingerId = -1;
		if(ResetPosition) {
			m_fingerDownPos = Vector2.zero;
		}
	}
	
	public void Force(Vector2 value) {
		m_force = m_force + value;
		m_force.x = Mathf.Clamp01(m_force.x);
		m_force.y = Mathf.Clamp01(m_force.y);
	}

	private void LatchedFinger(int fingerId)
	{
		// Another stick took this finger, so this stick releases it.
		if (m_lastFingerId == fingerId)
		{
			ResetJoystick();
		}
	}

	private void Update()
	{
		if(m_force != Vector2.zero) {
			Normalized = m_force;
			return;
		}
		
		if(ResetPosition) {
			Difference = Vector2.zero;
		}
		
		int count = Input.touchCount;
		
		if (count == 0)
		{
			ResetJoystick();
		}
		else
		{
			for (int i = 0; i < count; i++)
			{
				Touch touch = Input.GetTouch(i);
				Ray ray = UICamera.ScreenPointToRay(touch.position);
				bool hit = false;
				RaycastHit hitInfo;
				// Rays reach 100 units.
				if(HitCollider.Raycast(ray, out hitInfo, 100))
				{
					hit = true;
				}
				
				if (hit)
				{
					if (m_lastFingerId == -1 || m_lastFingerId != touch.fingerId)
					{
						m_lastFingerId = touch.fingerId;
						foreach (var joystick in ms_joysticks)
						{
							if (joystick != this)
								joystick.LatchedFinger(touch.fingerId);
						}
					}
				}

				if (m_lastFingerId == touch.fingerId)
				{
					if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					{
						ResetJoystick();
					}
					else
					{
						// The offset is origin minus touch, so dragging right reads higher. A
						// touch 75 px right of centre with Max 150 gives -75, which maps to -0.5,
						// then 0.25, then Normalized 0.75.
						Difference = m_originalPosition - touch.position;
					}
				}
			}
		}

		float xDifference = Mathf.Clamp(Difference.x, -Max.x, Max.x) / Max.x;
		xDifference = (xDifference + 1) / 2;

		float yDifference = Mathf.Clamp(Difference.y, -Max.y, Max.y) / Max.y;
		yDifference = (yDifference + 1) / 2;
		Normalized = new Vector2(1 - xDifference, 1 - yDifference);
	}
}
