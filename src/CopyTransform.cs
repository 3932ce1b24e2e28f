using UnityEngine;

/// <summary>
/// Follows the target's world position and rotation after all Updates have moved it.
/// </summary>
public class CopyTransform : MonoBehaviour 
{
	public Transform target;
	Transform xForm;
	Transform targetXForm;
	
	// Use this for initialization
	void Start() 
	{
		xForm = transform;
		if (!!target)
		{
			targetXForm = target.transform;
		}
		
	}
	
	// Update is called once per frame
	void LateUpdate() 
	{
		// Throws each frame if no target was assigned, since targetXForm stays null.
		xForm.position = targetXForm.position;
		xForm.rotation = targetXForm.rotation;
	}
}
