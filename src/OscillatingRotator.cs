/*
 * Swings the object about one axis relative to its rotation at Start by cos(progress·π)·range/2
 * degrees, so a range of 180 gives ±90.
 */
using UnityEngine;

public class OscillatingRotator : MonoBehaviour 
{
	public float range = 180.0f;
	public float rate = 1.0f;
	public int axis = 0;
	public bool sine = true;
	public float phase = 0;
	
	private Transform xForm;

	private Quaternion baseRot;
	private Vector3[] axes = {Vector3.right, Vector3.up, Vector3.forward};
	private float progress;
		
	// Use this for initialization
	void Start()
	{
		xForm = transform;
		baseRot = xForm.rotation;
	}
	
	// Update is called once per frame
	void Update()
	{
		progress += Time.deltaTime*rate;
		// progress wraps at 2, one full cosine cycle, which keeps it small.
		if( progress > 2.0f )
			progress -= 2.0f;
		
		xForm.rotation = baseRot *  Quaternion.AngleAxis( Mathf.Cos( (phase+progress) * Mathf.PI) * range * 0.5f, axes[axis] );
	}
}
