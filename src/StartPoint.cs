/*
 * Stores a ViewerPoint vector; its Start and Update are empty.
 */
using UnityEngine;

[AddComponentMenu ("FlightSys/Components/Start Point")]
public class StartPoint : MonoBehaviour {
	
	public Vector3 ViewerPoint;

	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}
}
