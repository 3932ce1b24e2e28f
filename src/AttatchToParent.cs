/*
 * On Start, reparents this object to a parent found by name or set in the inspector, then can
 * reset local position, rotation and scale so the object sits at the parent's origin.
 */
using UnityEngine;

public class AttatchToParent : MonoBehaviour 
{
	public Transform parent = null;
	public string parentName = string.Empty;
	public bool resetLocalPosition = true;
	public bool resetLocalRotation = true;
	public bool resetLocalScale = true;

	void Start () 
	{
		// A non-empty name replaces any parent assigned in the inspector.
		if(string.IsNullOrEmpty(parentName) == false)
		{
			parent = GameObject.Find(parentName).transform;
		}

		if(parent)
		{
			transform.parent = parent;
		}

		if(resetLocalPosition)
		{
			transform.localPosition = Vector3.zero;
		}

		if(resetLocalRotation)
		{
			transform.localEulerAngles = Vector3.zero;
		}

		if(resetLocalScale)
		{
			transform.localScale = Vector3.one;
		}
	}
}
