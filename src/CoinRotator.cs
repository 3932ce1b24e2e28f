/*
 * Swings every visible coin back and forth about one axis, applying one rotation computed each
 * frame from the first pooled coin's starting rotation.
 */
using UnityEngine;

public class CoinRotator : MonoBehaviour 
{
	public int axis;
	public float range = 180.0f;
	public float rate = 1.0f;
	public float phase = 0.0f;

	Quaternion baseRot;
	float progress = 0.0f;
	Transform xForm;
	public bool sine = true;

	Vector3[] axes = new Vector3[] 
	{ 
		new Vector3 (1.0f, 0.0f, 0.0f), 
		new Vector3 (0.0f, 1.0f, 0.0f), 
		new Vector3 (0.0f, 0.0f, 1.0f),
	};

	// Use this for initialization
	void Start () 
	{
		baseRot = Pickup.coins[0].transform.rotation;
	}
	
	// Update is called once per frame
	void Update () 
	{
		progress += Time.deltaTime * rate;
		if (progress > 2.0f)
		{
			progress -= 2.0f;
		}

		// The cosine of (phase + progress) × π runs one full period as progress goes from 0 to 2,
		// so the angle sweeps between +range/2 and −range/2; range 180 gives ±90 degrees. axis
		// selects 0 = X, 1 = Y, 2 = Z.
		Quaternion _newRot = baseRot * Quaternion.AngleAxis((Mathf.Cos((phase + progress) * Mathf.PI) * range) * 0.5f, axes[axis]);
		for (int i = 0; i < Pickup.visibleCoins.Count; ++i)
		{
			Pickup.visibleCoins[i].transform.rotation = _newRot;
		}
	}
}
