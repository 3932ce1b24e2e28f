/*
 * Writes the horizontal velocity of the object named Player to this object's TextMesh every frame,
 * with two decimals.
 */
using UnityEngine;

public class HUDVEL : MonoBehaviour {


	public TextMesh text;
	public FlatPlayerController playerController;
	private Rigidbody playerPhys;

	void Start () {
		text=GetComponent<TextMesh>();
		playerPhys=GameObject.Find("Player").GetComponent<Rigidbody>();
	}
	
	// Update is called once per frame
	void Update () {
		text.text="VEL "+playerPhys.velocity.x.ToString("F2");	
	}
	
}
