/*
 * Moves objectToDetach to the scene root when Detatch is called, keeping its world position.
 */
using UnityEngine;

public class DetatchFromParent : MonoBehaviour 
{
	public Transform objectToDetach;

	public void Detatch()
	{
		objectToDetach.parent = null;
	}
}
