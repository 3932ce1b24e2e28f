/*
 * Switches two inspector-set groups of objects on or off through public no-argument methods that
 * animation events can call.
 */
using UnityEngine;

public class AnimEventEnableObject : MonoBehaviour 
{
	public GameObject[] objectsToEnable;
	public GameObject[] objectsToDisable;

	public void SetEnabled()
	{
		for(int i = 0; i < objectsToEnable.Length; i++)
		{
			objectsToEnable[i].SetActive(true);
		}
	}

	public void SetDisabled()
	{
		for(int i = 0; i < objectsToDisable.Length; i++)
		{
			objectsToDisable[i].SetActive(false);
		}
	}
}
