/*
 * Moves either the uniform scale or the height of this object along a sine wave over time, with
 * posOffset added on top. In position mode, x and z are kept from the current transform and only y
 * is replaced each frame. The same formula runs in Start, so the first frame already shows the
 * oscillated value, and again in LateUpdate, after other scripts' Update.
 */
using UnityEngine;

public class OscillatingMover : MonoBehaviour 
{
    public float speed = 1.0f;
    public float height = 1.0f;

    private Transform xForm;
	
	public float phase;
	public Vector3 posOffset;
	public bool applyToScale;
	public bool useLocalSpace;
	
    // Use this for initialization
    void Start()
    {
        xForm = transform;
		if( applyToScale )
        {
            // The amplitude is height/2 and the period is 2/speed seconds, and a phase of 1 shifts
            // by half a period. For example, with speed 1 and phase 0.5 at time 0, this gives
            // sin(π/2)·height/2 = height/2.
            float oscillate = Mathf.Sin( ( Time.time * speed + phase ) * Mathf.PI ) * height/2;
            xForm.localScale = new Vector3( oscillate, oscillate, oscillate ) + posOffset;
        }
        else
        {
            float oscillate = Mathf.Sin( ( Time.time * speed + phase ) * Mathf.PI ) * height / 2;
			if( useLocalSpace )
	            xForm.localPosition = new Vector3( xForm.localPosition.x, oscillate, xForm.localPosition.z ) + posOffset;
			else
	            xForm.position = new Vector3( xForm.position.x, oscillate, xForm.position.z ) + posOffset;
        }
    }

    // Update is called once per frame
    void LateUpdate()
    {
        if( applyToScale )
        {
            float oscillate = Mathf.Sin( ( Time.time * speed + phase ) * Mathf.PI ) * height/2;
            xForm.localScale = new Vector3( oscillate, oscillate, oscillate ) + posOffset;
        }
        else
        {
            float oscillate = Mathf.Sin( ( Time.time * speed + phase ) * Mathf.PI ) * height / 2;
			if( useLocalSpace )
	            xForm.localPosition = new Vector3( xForm.localPosition.x, oscillate, xForm.localPosition.z ) + posOffset;
			else
	            xForm.position = new Vector3( xForm.position.x, oscillate, xForm.position.z ) + posOffset;
        }
    }
}
