using UnityEngine;
using UnityEngine.Events;

public class PopupDialog : MonoBehaviour
{
	Animator animator;
	int animId_closed;
	public UnityEvent[] onResult;

	int result;
	System.Action<int> ack;
	/// <summary>
	/// Callbacks added through Show accumulate in ack until the dialog is disabled.
	/// </summary>
	event System.Action<int> onClosed
	{
		add { ack += value; }
		remove { ack -= value; }
	}

	protected void Awake()
	{
		animator = GetComponent<Animator>();
		animId_closed = Animator.StringToHash( "Closed" );
	}

	/// <summary>
	/// Closing is driven by the Animator; this runs once the close animation deactivates the
	/// object.
	/// </summary>
	protected void OnDisable()
	{
		// Invoke any callbacks attached to the dialog being closed.
		if( result >= 0 )
		{
			// Invoke any callbacks attached to the result.
			if( onResult != null )
			if( result < onResult.Length )
			if( onResult[ result ] != null )
			{
				onResult[ result ].Invoke();
			}
		}

		// Invoke the on-closed callback with the result.
		if( ack != null )
		{
			ack( result );
		}

		// Clear callbacks so a later Show doesn't fire this closing's listeners again.
		ack = null;
	}
	
	protected void Update()
	{
		// Not while closing, which would turn the chosen result into 0.
		if( Input.GetKeyDown( KeyCode.Escape ) && !animator.GetBool( animId_closed ) )
		{
			Dismiss();
		}
	}

	protected void DisableSelf()
	{
		gameObject.SetActive( false );
	}

	public void Dismiss()
	{
		// Result 0 is reserved to mean the player didn't specifically intend to interact with the pop-up.
		result = 0;

		switch( name )
		{
			default:
				animator.SetBool( animId_closed, true );
				break;
		}
	}

	public void DismissWithResult( int result )
	{
		this.result = result;

		switch( name )
		{
			default:
				animator.SetBool( animId_closed, true );
				break;
		}
	}

	public void Show( System.Action<int> onClosedCallback = null )
	{
		if( onClosedCallback != null )
		{
			ack += onClosedCallback;
		}

		// Activate before setting the Animator bool, because a disabled Animator won't take the
		// parameter.
		gameObject.SetActive( true );

		switch( name )
		{
			default:
				animator.SetBool( animId_closed, false );
				break;
		}
	}
}
