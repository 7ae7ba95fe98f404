/*
 * Empty component whose Start and Update do nothing.
 */
using UnityEngine;

[AddComponentMenu ("FlightSys/Components/Template")]
public class Template : MonoBehaviour {

	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}
}
