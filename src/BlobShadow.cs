/*
 * Keeps a projected blob shadow level, allowing only yaw, and each physics step sets how far its
 * projector reaches to match the ground below.
 */
using UnityEngine;

public class BlobShadow : MonoBehaviour 
{
	[HideInInspector]
	private Transform xform;
	[HideInInspector]
	private Projector proj;
	
	private RaycastHit hitPoint;
	
	public LayerMask castMask;
	public float shadowPenetration = 0.25f;
	public float maxRaylength = 50;
	
	void Start()
	{
		xform = transform;
		proj = GetComponentInChildren<Projector>();
	}
	
	void FixedUpdate()
	{	
		xform.eulerAngles = new Vector3 ( 0, xform.eulerAngles.y, 0 );
		
		// The far clip plane is set to the distance to the ground plus shadowPenetration, so the
		// shadow falls on the first surface hit and no further. If the ray misses, the previous
		// value stays.
		if ( Physics.Raycast( xform.position, Vector3.down, out hitPoint, maxRaylength, castMask ) )
		{
			proj.farClipPlane = hitPoint.distance + shadowPenetration;
		}
	}
}
