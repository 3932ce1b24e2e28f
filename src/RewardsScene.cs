using UnityEngine;
using UnityEngine.UI;

public class RewardsScene : MonoBehaviour
{
	const float ITEM_GAP = 800;

	DragController dragController;
	public Transform itemsParent;
	int selection = -1;
	float itemsVel = 0;

	GameObject gemScreen;
	Button backButton;
	Canvas canvas;

	void Awake()
	{
		gemScreen = GameObject.Find( "/FrontEnd_System" ).transform.FindChild( "RewardsScreen" ).gameObject;
		Transform bottomBar = gemScreen.transform.FindChild( "BottomBar" );
		backButton = bottomBar.FindChild( "Button_Back" ).GetComponent<Button>();
		backButton.onClick.AddListener( OnBackClicked );
		canvas = transform.FindChild( "Canvas" ).GetComponent<Canvas>();

		SetupDragController();
	}

	void OnEnable()
	{
		int selectedIndex = RotateThemesController.instance.selectedThemeIndex;
		// An out-of-range theme index keeps the previous selection.
		if( selectedIndex >= 0 && selectedIndex < itemsParent.childCount )
		{
			selection = RotateThemesController.instance.selectedThemeIndex;
		}
		
		gemScreen.SetActive( true );
		// Input stays off until the fade-in finishes, so no drag or back tap lands mid-transition.
		EnableInteraction( false );

		FadeOverlay.instance.FadeIn( 0.2f,
			() =>
			{
				EnableInteraction( true );
			} );
	}

	void OnDisable()
	{
		if( gemScreen != null )
		{
			gemScreen.SetActive( false );
		}
	}

	void EnableInteraction( bool enable )
	{
		dragController.SetEnabled( enable );
		backButton.interactable = enable;
	}

	void OnBackClicked()
	{
		AudioManager.instance.PlaySoundEffect( AudioManager.SoundType.UI_Button_Back );

		EnableInteraction( false );
		FadeOverlay.instance.FadeOut( 0.2f,
			() =>
			{
				gemScreen.SetActive( false );
				
				// Return to the Rewards overview screen.
				gameObject.SetActive( false );

				// Revert to before selecting one of the rotate themes in the carousel.
				// E.g. if the player is previewing a theme but just taps 'Back' on the Gems screen,
				// they should revert to whatever theme before browsing the carousel.
				RotateThemesController.instance.Restore();
			} );
	}

	void SetupDragController()
	{
		dragController = new DragController();

		// If flicking one direction, stop the item at the next adjacent level.
		// Anything lower and a drag/flick will just revert to the current level.
		dragController.flickStopThreshold = ITEM_GAP;

		// Convert screen direction to world space for the carousel parent.
		dragController.screenToWorld = ( Vector3 screen ) =>
		{
			// Screen delta is scaled by the canvas factor and negated, so dragging left moves the
			// carousel left.
			return new Vector3( itemsParent.localPosition.x - ( screen.x * canvas.scaleFactor ), 0, 0 );
		};

		dragController.onDragOffset = ( Vector3 world ) =>
		{
			// Move the carousel by this delta.
			Vector3 p = itemsParent.localPosition;
			// Position runs from 0 for the first item to -ITEM_GAP*(count-1) for the last; with 4
			// items, -2400..0.
			p.x = Mathf.Clamp( p.x + world.x, -ITEM_GAP * ( itemsParent.childCount - 1 ), 0 );
			itemsParent.localPosition = p;
		};

		dragController.onDragDetected = ( Vector3 world ) =>
		{
			// When dragging/flicking and we detect a drag, invalidate the selected item.
			// We'll work out a new selection once the player finishes dragging.
			selection = -1;
		};

		dragController.onDragComplete = ( Vector3 world ) =>
		{
			itemsVel = dragController.GetFlickVelocity().x;

			// Past either end of the carousel, drop the flick velocity.
			if( itemsParent.localPosition.x >= 0
			||  itemsParent.localPosition.x <= -ITEM_GAP * ( itemsParent.childCount - 1 ) )
			{
				itemsVel = 0;
			}

			const float FLICK_INDEX_MODIFIER = 0.3f;

			// Work out which item should be selected now, based on final flick direction, velocity and position.
			selection = Mathf.Clamp(
				Mathf.RoundToInt( ( itemsParent.localPosition.x + ( itemsVel * FLICK_INDEX_MODIFIER ) ) / -ITEM_GAP ),
				0, itemsParent.childCount - 1 );
		};
	}

	void UpdateFocusedItemInfo()
	{
		AudioManager.instance.PlaySoundEffect( AudioManager.SoundType.UI_Click );
	}

	void Update()
	{
		dragController.Update();
		
		if( selection >= 0 )
		{
			// Work out the current item to focus on.
			Vector3 p = itemsParent.localPosition;
			// SmoothDamp keeps the flick velocity from onDragComplete, so the carousel coasts into
			// the snap.
			p.x = Mathf.SmoothDamp( p.x, selection * -ITEM_GAP, ref itemsVel, 0.2f ); // 0.2f is the approximate transition time.
			itemsParent.localPosition = p;
		}

		// Escape obeys the same gating as the back button, so it's ignored during fades.
		if( backButton.interactable )
		if( Input.GetKeyDown( KeyCode.Escape ) )
		{
			OnBackClicked();
		}
	}
}
