/*
 * When a collider tagged triggeredByTag enters this trigger, passes the message through
 * SendMessage to the entering object if messageOther is set, to each of the targets, and to
 * defaultReceiver, which Start may look up by name.
 */
using UnityEngine;

public class MessageTrigger : MonoBehaviour 
{
	public string message;
	public bool messageOther;
	public string triggeredByTag = "Player";
	public GameObject[] targets;
	public string defaultRecieverName = string.Empty;
	public GameObject defaultReceiver;
	
	// Use this for initialization
	void Start () 
	{
		if( !string.IsNullOrEmpty( defaultRecieverName ) )
			defaultReceiver = GameObject.Find( defaultRecieverName );
	}
	
	void OnTriggerEnter( Collider other )
	{
		if( other.tag != triggeredByTag )
			return;

		// send message to other
		if( messageOther )
			other.gameObject.SendMessage( message ); 

		// snd to target
		foreach( GameObject target in targets )
			target.SendMessage( message ); 
		
		if( defaultReceiver )
			defaultReceiver.SendMessage( message );
	}
}
