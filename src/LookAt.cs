using UnityEngine;

/// <summary>
/// Turns this object to face target every frame.
/// </summary>
public class LookAt : MonoBehaviour 
{
	public Transform target;
	
	private Transform xForm;
	// Use this for initialization
	void Start () 
	{
		// Falls back to the object named "Camera"; if none exists, this call throws.
		if( !target )
			target = GameObject.Find("Camera").GetComponent<Transform>();

		xForm = transform;
	}
	
	// Update is called once per frame
	void Update () 
	{
		xForm.LookAt( target );
	}
}
