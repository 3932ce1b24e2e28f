using UnityEngine;

public class Freezable : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
		// With the Freeze helmet the obstacle is stopped and made non-solid.
		if(GameData.GetCurrentHelmet() == (int)LevelData.Helmet.Freeze)
		{
			Animator an = this.GetComponent<Animator>();
			if(an)
			{
				an.speed = 0f;
			}
			BoxCollider bc = GetComponent<BoxCollider>();
			if(bc)
			{
				bc.enabled = false;
			}
		}

	}
}
