/*
 * Spins its object continuously around its local axes at Speed degrees per second.
 */
using UnityEngine;

[AddComponentMenu ("FlightSys/Components/MenuProp")]
public class MenuProp : MonoBehaviour {

	public Vector3 Speed = Vector3.right;

	void Start ()
	{
		
	}
	
	void Update ()
	{
		transform.Rotate(Speed * Time.deltaTime);
	}
}
