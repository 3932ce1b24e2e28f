using UnityEngine;

/// <summary>
/// Holds only path points; other components read them.
/// </summary>
public class MyPath : MonoBehaviour {

	public Vector3[] points;
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
