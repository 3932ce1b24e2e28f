using UnityEngine;
using UnityEngine.UI;

public class PresentButton : MonoBehaviour
{
	public bool trialMode { get; private set; }

	Animator animator;
	Image image;
	Sprite presentButtonSprite;
	public Sprite trialButtonSprite;

	private void Awake()
	{
		// If not done in Awake, the button state will be updated after the store screen has been revealed (tween-in not yet complete) in the TrialDialog 'Show()'.
		if( image == null )
		{
			Init();
		}
	}

	private void Init()
	{
		animator = GetComponent<Animator>();
		// Relies on a fixed child hierarchy; the Image sits three levels below the button root.
		image = transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
		// Cache the sprite set in the prefab so UpdateState can switch back from the trial sprite.
		presentButtonSprite = image.sprite;
	}

	public void SetClickListener( UnityEngine.Events.UnityAction listener )
	{
		Button button = transform.GetChild(0).GetComponent<Button>();
		// Clear earlier listeners so repeated calls don't stack several handlers on one click.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener( listener );
	}

	public void AnimateHide()
	{
		if( gameObject.activeSelf )
		{
			animator.SetBool( "In", false );
		}
	}

	public void UpdateState()
	{
		if( image == null )
		{
			Init();
		}

		// Show the regular present button if:
		// - It was hidden before and there are present coins to claim, or:
		// - The button was showing the trial button (and has not been collected), and there are now no trial coins to claim (claimed via game over screen for example).
		if( !gameObject.activeSelf || trialMode )
		{
			if( GameData.IsPresentAvailable() )
			{
				// Deactivate first so the SetActive(true) below re-enables the object and its
				// Animator replays the entry animation even if it was already showing.
				gameObject.SetActive( false );
				image.sprite = presentButtonSprite;
				trialMode = false;
				AudioManager.instance.PlaySoundEffect( AudioManager.SoundType.UI_WooshIn );
				gameObject.SetActive( true );
				return;
			}
		}

		// Show the trial button if it was hidden before and there are trial coins to claim.
		if( !gameObject.activeSelf && TrialDialog.IsTrialAvailable() )
		{
			image.sprite = trialButtonSprite;
			trialMode = true;
			AudioManager.instance.PlaySoundEffect( AudioManager.SoundType.UI_WooshIn );
			gameObject.SetActive( true );
		}
	}
}
