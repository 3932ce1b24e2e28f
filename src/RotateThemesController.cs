/*
 * Runs a theme-selection carousel whose map objects, the children of MapRoot, slide sideways as
 * one value, animationTime, moves from 0 to 1, with theme i resting at i * mapStep. Drag input
 * from DragController changes animationTime directly. After release, Update uses SmoothDamp to
 * settle it on a notch. SetAnimTime moves the maps, blends the sky and calls FocusItem whenever
 * the nearest map changes; FocusItem tweens scale, toggles effects and refreshes the title, scores
 * and DLC buttons through UpdateThemeInfo. Leaving the screen goes through the TransitionToScreen
 * coroutine, which inTransition guards, and Restore brings the screen back; every modal disables
 * dragging until it closes.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

public class RotateThemesController : MonoBehaviour {

	/// <summary>
	/// Set in Awake and cleared in OnDestroy only while it still points at this object.
	/// </summary>
	public static RotateThemesController instance;

	public Text			titleText;					//GUI text
	GameObject			scores;						//Score display
	Text				starsText;					//Star score text
	Text				gemsText;					//Gem score text

	public bool			allStarsCollectedInTheme;	//If true we have all the stars in a given theme
	public bool			allTrophiesCollectedInTheme;//If true we have all the trophies in a given theme

	/// <summary>
	/// These per-theme totals are indexed by theme number and are rebuilt from scratch by
	/// RefreshThemeCounters.
	/// </summary>
	int[]				starCount = new int[LevelData.THEME_COUNT];
	int[]				gemCount = new int[LevelData.THEME_COUNT];
	int[]				levelCount = new int[LevelData.THEME_COUNT];

	public int			selectedThemeIndex;
	public float		rotationRate = 1f;

	public SkyGradient	skyGradient;

	public GameObject	storeScene;

	public GameObject 	storeTutorialinfo;

	public GameObject 	controlsPopupinfo;

	public CoinTotalText	coinTotal; //!< Displays the player's total number of coins.

	public GameObject	DLCParent;					//Button for RHS of the menu 
	public GameObject	DLCButton;					//The DLC purchase button
	public GameObject	DLCLock;					//Lock on corner of the buy button
	public GameObject	DLCNotificationPopout;		//Info panel saying we have done well fella
	public Text			DLCText;					//Info Panel text

	private ThemeStore				DlcDialog;
	private PresentButton			presentButton;

	private GameObject	comingSoonText;
	private GameObject 	buttonStart;

	//Map stuff
	public GameObject	themeUI;
	private Animator 	themeScreenAnimator;
	public GameObject 	themeMapObject;
	/// <summary>
	/// World gap between neighbouring maps. SetAnimTime places map j at MAP_OFFSET * (j -
	/// animationTime * (mapCount - 1)), so with 5 maps at animationTime 0.5, map 2 sits at the
	/// origin and map 3 at (50, 0, -50).
	/// </summary>
	private Vector3		MAP_OFFSET = new Vector3(50,0,-50);
	private float		cameraDistance;
	private float		cameraFOV;
	private float		cameraAspect;

	//Theme scrolling
	public Transform	listener;
	public Transform	mainListenerPos;
	public Transform	levelSelectListenerPos;

	/// <summary>
	/// Normalised carousel position; SetAnimTime clamps it to 0..1.
	/// </summary>
	private float		animationTime;
	private Canvas		canvas;
	private DragController	dragController;

	private int				mapCount;
	/// <summary>
	/// Normalised distance between notches, 1 / (mapCount - 1); with 5 maps this is 0.25.
	/// </summary>
	private float			mapStep;
	private Transform		mapRoot;
	private Transform[]		mapXForm;
	private ParticleSystem[][]mapFx;
	private Transform[]		mapAnimated;

	/// <summary>
	/// Map currently growing into focus, or -1 for none. Its tween runs from 0 up to 1.
	/// </summary>
	private int				focusItem = -1;
	private float			focusTween = 1f;

	/// <summary>
	/// The previously focused map, which shrinks out while defocusTween falls to 0.
	/// </summary>
	private int				defocusItem = -1;
	private float			animationVel;
	private float			defocusTween;

	private	bool			inTransition;

	public void DisplayStoreTutorial(bool state) {
		storeTutorialinfo.SetActive(state);

		if (dragController != null) {
			dragController.SetEnabled(!state);
		}
	}

	void Awake()
	{
		instance = this;

		themeScreenAnimator = themeUI.GetComponent<Animator> ();

		Transform scoreTx = themeUI.transform.Find("TopBar/Scores");
		scores = scoreTx.gameObject;
		starsText = scoreTx.Find("Text_Stars").GetComponent<Text> ();
		gemsText = scoreTx.Find("Text_Gems").GetComponent<Text> ();

		Transform camTx = themeMapObject.transform.Find("Camera");
		Camera cam = camTx.GetComponent<Camera> ();

		// On screens narrower than 4:3 the camera is pushed out in proportion. At aspect 1 its
		// position is scaled by 1.333, so the same map width stays in view.
		if(cam.aspect < 4f / 3f)
		{
			camTx.position *= (4f / 3f)/cam.aspect;
		}

		// The distance, FOV and aspect are cached here for screenToWorld in SetupDragController.
		cameraDistance = camTx.position.magnitude;
		cameraFOV = cam.fieldOfView;
		cameraAspect = cam.aspect;

		mapRoot = themeMapObject.transform.Find("MapRoot");
		mapCount = mapRoot.childCount;
		// mapStep must be set before SetupDragController runs, because flickStopThreshold is
		// derived from it.
		mapStep = 1f / (mapCount - 1);
		mapXForm = new Transform[mapCount];
		mapFx = new ParticleSystem[mapCount][];
		mapAnimated = new Transform[mapCount];
		AudioSource[] themeMusicSources = new AudioSource[mapCount];

		for (int i = 0; i < mapCount; ++i) {
			mapXForm[i] = mapRoot.GetChild(i);
			mapFx[i] = mapXForm[i].GetComponentsInChildren<ParticleSystem>(true);
			mapAnimated[i] = mapXForm[i].Find("AnimatedPropsRoot");

			themeMusicSources[i] = mapXForm[i].Find("Music").GetComponent<AudioSource>();

			// All effects are stopped and the animated props hidden and zero-scaled here;
			// FocusItem turns them back on for the focused map only.
			for (int j = 0; j < mapFx[i].Length; ++j) {
				mapFx[i][j].Stop();
			}

			mapAnimated[i].localScale = Vector3.zero;
			mapAnimated[i].gameObject.SetActive(false);
		}

		SetupDragController();

		// Music sources are passed in the same order as the map children, so source i belongs to
		// theme i.
		MusicManager.instance.SetThemeSources(themeMusicSources);

		if (GameSettings.GetFlag(GameSettings.Flag.MusicDisabled)) {
			MusicManager.instance.FadeOutThemeMusic(0f);
		}

		DlcDialog = transform.Find("ThemeStore").GetComponent<ThemeStore>();

		comingSoonText = themeUI.transform.Find("ComingSoonText").gameObject;
		buttonStart = themeUI.transform.Find ("BottomBar/Button_Start").gameObject;

		Transform presentTx = themeUI.transform.Find ("PresentRoot");
		presentButton = presentTx.GetComponent<PresentButton>();
		presentButton.SetClickListener(() => {
			presentButton.AnimateHide();

			if(presentButton.trialMode)
			{
				ShowModal(transform.Find("TrialDialog").GetComponent<TrialDialog>(), OnTrialDialogClosed);
			}
			else
			{
				// The result is ignored: the button is hidden once this dialog closes, whatever
				// the player chose.
				ShowModal(transform.Find("PresentDialog").GetComponent<PresentDialog>(), (result) => {
					// If player didn't take the present then hide
					presentButton.gameObject.SetActive(false);
				});
			}
		});
		skyGradient.gameObject.SetActive(true);

		RefreshThemeCounters();

		// The store tutorial appears once after the tutorial has been played, and the flag is then
		// cleared.
		if (Tutorial.tutorialplayed) {
			DisplayStoreTutorial(true);
			
			// Reset flag.
			Tutorial.tutorialplayed = false;
		}

	}

	void OnDestroy()
	{
		if(instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// The touch rect starts 110 canvas units, scaled to pixels, above y = 0 and reaches the top of
	/// the screen. Update recomputes it every frame.
	/// </summary>
	void SetupDragController()
	{
		canvas				= GetComponent<Canvas>();
		dragController		= new DragController();
		dragController.flickStopThreshold = mapStep * 1.4f;
		dragController.rect.y = 110f * canvas.scaleFactor;
		dragController.rect.height = Screen.height - dragController.rect.y;
		// Converts a screen x into carousel units. The visible plane width at the camera distance
		// is divided by the world length of the whole strip, so dragging across the full screen
		// moves animationTime by that ratio. Horizontal view angle is approximated as aspect times
		// vertical FOV.
		dragController.screenToWorld = (screen) => {
			float viewAngle = cameraAspect * cameraFOV * Mathf.Deg2Rad;
			float planeWidthWorld = Mathf.Tan(viewAngle * 0.5f) * cameraDistance * 2f;
			float distanceWorld = MAP_OFFSET.magnitude * (mapCount - 1);

			return new Vector3(animationTime + (screen.x / Screen.width - 0.5f) * (planeWidthWorld / distanceWorld), 0f, 0f);
		};
		// world.x is a delta in carousel units and is added to the current position.
		dragController.onDragOffset = (world) => {

			SetAnimTime(animationTime + world.x);
		};
		// EnsureNotched makes the flick velocity nonzero, which Update needs, since a zero
		// velocity stops all settling.
		dragController.onDragComplete = (world) => {
			animationVel = dragController.GetFlickVelocity().x;
			EnsureNotched();
			selectedThemeIndex = Mathf.RoundToInt(animationTime * (mapCount - 1)) % mapCount;
		};
		dragController.onTap = (world) => {
			EnsureNotched();
			// A tap only opens the theme when it lands on the map that is already selected.
			// Tapping a neighbour does nothing.
			if(selectedThemeIndex >= 0 && Mathf.RoundToInt(world.x * (mapCount - 1)) == selectedThemeIndex)
			{
				Select();
			}
		};
	}

	/// <summary>
	/// Raises any velocity below 2 * mapStep to +/-2 * mapStep. A near-zero velocity takes its
	/// direction from how far past the last notch the carousel is. With 5 maps at animationTime
	/// 0.3, the fraction is 0.2, so the velocity becomes -0.5 and the carousel falls back to theme
	/// 1.
	/// </summary>
	void EnsureNotched()
	{
		//if the drag stopped on the edge of a notch, push it through before we settle
		float vel = Mathf.Abs(animationVel);
		if(vel < mapStep * 2f)
		{
			if(vel < mapStep * 0.25f)
			{
				float fraction = animationTime * (mapCount - 1) % 1f;
				animationVel = fraction > 0.5f ? mapStep * 2f : mapStep * -2f;
			}
			else
			{
				animationVel = animationVel > 0f ? mapStep * 2f : mapStep * -2f;
			}
		}
	}

	/// <summary>
	/// Each level adds one to its theme's level count, adds its stars and adds one per collected
	/// gem.
	/// </summary>
	void RefreshThemeCounters()
	{
		starCount = new int[LevelData.THEME_COUNT];
		gemCount = new int[LevelData.THEME_COUNT];
		levelCount = new int[LevelData.THEME_COUNT];

		for(int i = 0; i < LevelData.LEVEL_COUNT; ++ i)
		{
			int theme = (int)LevelData.GetLevelTheme(i);

			++levelCount[theme];
			starCount[theme] += GameData.GetStarCount(i);

			for(int j = 0; j < GameData.GEMS_PER_LEVEL; ++ j)
			{
				if(GameData.GetGemCollected (j, i))
				{
					++gemCount[theme];
				}
			}
		}
	}

	/// <summary>
	/// When purchased, every DLC element is hidden. When the theme can be bought, the button and
	/// lock appear and the popout is left as it was. Otherwise only the lock shows.
	/// </summary>
	void SetDLCState(bool _purchased, bool _canBuy)
	{
		if (_purchased == true) 
		{
			DLCParent.SetActive (false);
			DLCButton.SetActive (false);
			DLCLock.SetActive (false);
			DLCNotificationPopout.SetActive (false);
		} 
		else 
		{
			if (_canBuy == true) 
			{
				DLCParent.SetActive (true);
				DLCButton.SetActive (true);
				DLCLock.SetActive (true);
			} 
			else
			{
				DLCParent.SetActive (true);
				DLCButton.SetActive (false);
				DLCLock.SetActive (true);
				DLCNotificationPopout.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Handles three cases. A negative index clears the UI. An index at or past THEME_COUNT is a
	/// "coming soon" map with no scores and no start button. A real theme shows its name, star and
	/// gem totals and bonus notices.
	/// </summary>
	void UpdateThemeInfo(int theme)
	{
		buttonStart.SetActive(true);

		if (theme >= 0 ) 
		{
			if (theme >= LevelData.THEME_COUNT) 
			{
				buttonStart.SetActive(false);

				titleText.text = "Season " + (theme + 1);
				scores.SetActive (false);
				comingSoonText.SetActive (true);
				SetDLCState (true, false);

				allTrophiesCollectedInTheme = false;
				allStarsCollectedInTheme = false;

				if(ButtonSlider.instance != null)
				{
					ButtonSlider.instance.trophyBonusNotice.SetActive(false);
					ButtonSlider.instance.starBonusNotice.SetActive (false);
				}
			} 
			else 
			{
				titleText.text = string.Format("Season {0}: {1}", theme + 1, LevelData.GetThemeDisplayName(theme));
				starsText.text = starCount[theme] + "/" + levelCount[theme]*GameData.STARS_PER_LEVEL;
				gemsText.text = gemCount[theme] + "/" + levelCount[theme]*GameData.GEMS_PER_LEVEL;

				// A theme counts as complete only when collected items equal the number of levels
				// times the per-level maximum.
				allTrophiesCollectedInTheme = gemCount[theme] == levelCount[theme]*GameData.GEMS_PER_LEVEL;
				allStarsCollectedInTheme = starCount[theme] == levelCount[theme]*GameData.STARS_PER_LEVEL;

				if(ButtonSlider.instance != null)
				{
					ButtonSlider.instance.trophyBonusNotice.SetActive(allTrophiesCollectedInTheme);
					ButtonSlider.instance.starBonusNotice.SetActive(allStarsCollectedInTheme);
				}
				
				scores.SetActive (true);
				comingSoonText.SetActive (false);
			
				//Enable the correct buttons on the RHS of the menu
				if(GameData.GetThemeAvailable(theme) == true)
				{
					SetDLCState (true, false);
				}
				else
				{
					SetDLCState (false, true);
				}
			}
		} 
		else 
		{
			titleText.text = string.Empty;
			scores.SetActive (false);
			comingSoonText.SetActive (false);
			SetDLCState (true, false);

			allTrophiesCollectedInTheme = false;
			allStarsCollectedInTheme = false;

			if(ButtonSlider.instance != null)
			{
				ButtonSlider.instance.trophyBonusNotice.SetActive(false);
				ButtonSlider.instance.starBonusNotice.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Awake runs before the first OnEnable, so the controller normally exists already; it is
	/// recreated here only if missing.
	/// </summary>
	void OnEnable()
	{
		if(dragController == null)
		{
			SetupDragController();
		}
	}

	void Update() 
	{
		// Input and animation are skipped entirely while the map is hidden, for example during
		// another screen.
		if(themeMapObject.activeInHierarchy == false)
			return;

		if(!ScreenFader.instance.IsFading())
		{
			presentButton.UpdateState();
		}

		if(dragController.IsEnabled() && Input.GetKeyDown(KeyCode.Escape))
		{
			GoToScreen(transform.Find("HomeScreen").gameObject);
		}

		dragController.rect.y = 110f * canvas.scaleFactor;
		dragController.rect.height = Screen.height - dragController.rect.y;
		dragController.Update();

		// Settling only runs after release and only while a velocity remains.
		if(dragController.IsActive() || animationVel == 0f)
		{
			animationVel = 0f;
		}
		else
		{
			// euclid is the notch at or below the current position. A forward-moving carousel aims
			// at the next notch up, a backward one at euclid. Example: 5 maps at 0.3 moving
			// forward gives euclid 1 and a target of 0.5. SmoothDamp's maximum speed is
			// flickStopThreshold.
			int euclid = (Mathf.FloorToInt(animationTime * (mapCount - 1)) % mapCount);
			float notch = euclid + (animationVel >= 0f ? 1 : 0);
			float nextTime = Mathf.SmoothDamp(animationTime, notch * mapStep, ref animationVel, 0.2f, dragController.flickStopThreshold);
			int nextEuclid = (Mathf.FloorToInt(nextTime * (mapCount - 1)) % mapCount);
			// When the step would enter another notch interval, motion stops and the carousel
			// snaps to selectedThemeIndex, which was rounded on the previous frame.
			if(euclid != nextEuclid)
			{
				animationVel = 0f;
				SetAnimTime(selectedThemeIndex * mapStep);
			}
			else
			{
				SetAnimTime(nextTime);
			}

			selectedThemeIndex = Mathf.RoundToInt(animationTime * (mapCount - 1)) % mapCount;
		}

		if(focusItem >= 0)
		{
			// At 7.5 per second a full focus tween takes about 0.13 s.
			focusTween = Mathf.Min(1f, focusTween + Time.deltaTime * 7.5f);
			SetItemFocus(focusItem, focusTween);
		}

		if(defocusItem >= 0)
		{
			defocusTween = Mathf.Max(0f, defocusTween - Time.deltaTime * 7.5f);
			SetItemFocus(defocusItem, defocusTween);
		
			// Once fully shrunk, the old map's effects stop and its props are hidden.
			if(defocusTween <= 0f)
			{
				for (int i = 0; i < mapFx[defocusItem].Length; ++i) 
				{
					mapFx[defocusItem][i].Stop ();
				}
				mapAnimated[defocusItem].gameObject.SetActive(false);
				defocusItem = -1;
			}
		}
	}

	/// <summary>
	/// The map scales from 0.5 to 1 while its animated props scale from 0 to 1.
	/// </summary>
	void SetItemFocus(int item, float tween)
	{
		float itemScale = Mathf.Lerp(0.5f, 1f, tween);
		mapXForm[item].localScale = new Vector3(itemScale, itemScale, itemScale);
		mapAnimated[item].localScale = new Vector3(tween, tween, tween);
	}

	/// <summary>
	/// Any map still shrinking is finished at once. Without snap, the current focus becomes the new
	/// defocus and the new item tweens in from 0. With snap, both are reset instantly and the new
	/// item is fully focused.
	/// </summary>
	void FocusItem(int item, bool snap = false)
	{
		if(defocusItem >= 0)
		{
			SetItemFocus(defocusItem, 0f);

			for (int i = 0; i < mapFx[defocusItem].Length; ++i) 
			{
				mapFx[defocusItem][i].Stop ();
			}
			mapAnimated[defocusItem].gameObject.SetActive(false);
		}

		if(snap == false)
		{
			defocusItem = focusItem;
			defocusTween = focusTween;

			focusItem = item;
			focusTween = 0f;
		}
		else
		{
			if(focusItem >= 0)
			{
				SetItemFocus(focusItem, 0f);

				for (int i = 0; i < mapFx[focusItem].Length; ++i) 
				{
					mapFx[focusItem][i].Stop ();
				}
				mapAnimated[focusItem].gameObject.SetActive(false);
			}

			defocusItem = -1;
			defocusTween = 0f;

			focusItem = item;
			focusTween = 1f;
		}

		for (int i = 0; i < mapFx[focusItem].Length; ++i) 
		{
			mapFx[focusItem][i].Play();
		}
		mapAnimated[focusItem].gameObject.SetActive(true);
		UpdateThemeInfo(focusItem);
	}

	/// <summary>
	/// Example with 5 maps and a value of 0.6: indexFloat is 2.4, so the sky blends from 2 to 3 at
	/// 0.4 and map 2 is nearest. At a value of 1, (index + 1) % mapCount wraps to 0 with a fraction
	/// of 0, leaving the sky fully on the last theme.
	/// </summary>
	void SetAnimTime(float value)
	{
		animationTime = Mathf.Clamp01(value);

		float indexFloat = animationTime * (mapCount - 1);
		int index = Mathf.FloorToInt(indexFloat);
		skyGradient.SetGradientState(index % mapCount, (index + 1) % mapCount, indexFloat % 1f);

		int i = Mathf.RoundToInt(animationTime * (mapCount - 1));

		for (int j = 0; j < mapCount; ++j) 
		{
			mapXForm[j].localPosition = MAP_OFFSET * ((j*mapStep - animationTime)*(mapCount-1));
		}

		if(focusItem != i) 
		{
			FocusItem(i);
		}
	}

	/// <summary>
	/// A second call while a transition runs exits without doing anything.
	/// </summary>
	IEnumerator TransitionToScreen(System.Action onComplete, bool isLevelSelect = false, float musicTime = 0f)
	{
		if(inTransition) 
		{
			yield break;
		}

		inTransition = true;

		themeScreenAnimator.SetBool("Closed",true); 
		presentButton.AnimateHide();

		MusicManager.instance.FadeOutThemeMusic(0.2f);
		// For level select, the main music switches to the selected theme. Other screens start the
		// music at musicTime instead.
		if(isLevelSelect == true)
		{
			MusicManager.instance.ChangeMainTheme(selectedThemeIndex);
		
			AudioManager.instance.PlayMusic();
			AudioManager.instance.FadeInMusic(0.2f);
		}
		else
		{
			AudioManager.instance.SetMusicClip(null, musicTime);
			AudioManager.instance.PlayMusic();
			AudioManager.instance.FadeInMusic(0.4f);
		}

		yield return ScreenFader.instance.FadeOut(0.2f);

		// Disable performance management before hiding UI.
		QualityManager.EnableManagement(false);

		themeUI.SetActive(false);
		themeMapObject.SetActive(false);
	
		inTransition = false;

		// The callback runs only after the UI is hidden and inTransition is cleared, so it may
		// start a new transition.
		if(onComplete != null)
		{
			onComplete();
		}
	}

	public void Select() 
	{
		if(inTransition) 
		{
			return;
		}

		// Coming-soon and negative indices are ignored.
		if ((selectedThemeIndex >= 0 && selectedThemeIndex < LevelData.THEME_COUNT)) 
		{
			AudioManager.instance.PlaySoundEffect (AudioManager.SoundType.UI_Select);
			StartCoroutine (TransitionToScreen (delegate() {
				LevelSelectCameraController.ActivateMenu (selectedThemeIndex);
			}, true));
		}
	}

	public void GoToScreen(GameObject nextScreen) 
	{
		if(inTransition) 
		{
			return;
		}

		float musicTime = 0f;
		// Start offsets in the shared music are chosen by the GameObject's name.
		if (nextScreen.name == "StoreScene")
        {
			musicTime = 43.2f;
		}
		else if (nextScreen.name == "GemsScene")
        {
			musicTime = 19.5f;
		}
		else
        {
			musicTime = 0f;
        }

		StartCoroutine(TransitionToScreen(delegate {
			nextScreen.SetActive(true);
		}, false, musicTime));
	}

	public void SetListenerToMain(float transitionTime = 0.2f)
	{
		// The listener is reparented first, then its leftover local offset is moved to zero,
		// either at once or over transitionTime.
		listener.parent = mainListenerPos;
		if (transitionTime <= 0f)
		{
			listener.localPosition = Vector3.zero;
		}
		else
		{
			StartCoroutine(MoveListener(transitionTime));
		}
	}

	public void SetListenerToLevelSelect(float transitionTime = 0.2f)
	{
		listener.parent = levelSelectListenerPos;
		if (transitionTime <= 0f)
		{
			listener.localPosition = Vector3.zero;
		}
		else
		{
			StartCoroutine(MoveListener(transitionTime));
		}
	}

	/// <summary>
	/// Scales the starting local offset linearly down to zero over transitionTime. It always runs
	/// at least one frame and ends exactly at zero.
	/// </summary>
	IEnumerator MoveListener(float transitionTime)
	{
		Vector3 startPos = listener.localPosition;
		float progress = 1f;

		do
		{
			listener.localPosition = startPos * progress;
			progress -= Time.deltaTime / transitionTime;
			yield return 0;
		} while (progress > 0f);

		listener.localPosition = Vector3.zero;
	}

	public void Restore()
	{
		inTransition = false;
		themeMapObject.SetActive(true);
		// Focus is snapped before SetAnimTime, so SetAnimTime finds focusItem already matching and
		// starts no tween.
		FocusItem(selectedThemeIndex, true);
		SetAnimTime(selectedThemeIndex * mapStep);
		themeUI.SetActive(true);
		dragController.Clear();

		themeScreenAnimator.SetBool("Closed",false);
		presentButton.gameObject.SetActive (false);

		// Re-enable performance management.
		QualityManager.EnableManagement(true);
		ScreenFader.instance.SetFadeLevel(0f);
		ScreenFader.instance.FadeIn(0.2f);

		MusicManager.instance.FadeInThemeMusic(0.2f);

		// Menu music is only faded out while it is audible.
		if (AudioManager.instance.GetMusicSource().volume > 0f) 
		{
			AudioManager.instance.FadeOutMusic(0.2f);
		}

		// Players on swipe steering get a popup on each return to this screen.
		if (GameSettings.GetSteeringControl() == GameSettings.SteeringControl.Swipe)
		{
			DisplayNewControlsPopup();
		}
	}

	/// <summary>
	/// Dragging stays disabled until the popup's close callback runs, whatever result it returns.
	/// </summary>
	public void ShowModal(PopupDialog popup, Action<int> onClosed = null)
	{
		// Disable interaction.
		dragController.SetEnabled(false);

		popup.Show( r => {
			// Re-enable interaction.
			dragController.SetEnabled(true);
			
			// Invoke callback if present.
			if (onClosed != null) {
				onClosed(r);
			}
		});
	}
	
	void DisplayNewControlsPopup()
	{
		// Closing the popup, whatever the result, switches steering to Tilt and saves. A result of
		// 1 also opens the settings controls page.
		ShowModal(controlsPopupinfo.GetComponent<PopupDialog>(), (result) => {
			GameSettings.SetSteeringControl(GameSettings.SteeringControl.Tilt);
			Persist.SaveSettings();
			
			if(result == 1)
			{
				SettingsScreen ss = transform.Find("SettingsScreen").GetComponent<SettingsScreen>();
				ss.ShowControlsPage();
				GoToScreen(ss.gameObject);
			}
		});
	}

	public void SetDLCNotificationText(int theme)
	{
		// Theme 0 and out-of-range indices show nothing. The text names the theme before the given
		// one as completed.
		if (theme <= 0 || theme >= LevelData.THEME_COUNT) 
		{
			return; // don't show popout
		}

		if(GameData.GetThemeAvailable(theme) == false)
		{
			DLCText.text = "Congratulations you have completed the " + LevelData.GetThemeDisplayName(theme - 1) + " Season!\n\nClick buy to unlock this season!";
			DLCNotificationPopout.SetActive(true);
		}
	}

	/// <summary>
	/// Dragging stays off until OnDlcDialogClosed.
	/// </summary>
	public void ShowDlcDialog()
	{
		DLCNotificationPopout.SetActive(false);
		DLCParent.SetActive(false);
	
		dragController.SetEnabled(false);
	
		DlcDialog.Show(OnDlcDialogClosed);
	}

	// The coin store holds the carousel until its onClosed calls OnCoinStoreClosed.
	public void ShowCoinStore(CoinStore coinStore)
	{
		dragController.SetEnabled(false);
		coinStore.gameObject.SetActive(true);
	}

	public void OnCoinStoreClosed()
	{
		dragController.SetEnabled(true);
	}

	public void OnDlcDialogClosed()
	{
		bool newUnlocked = GameData.GetThemeAvailable(selectedThemeIndex);

		// The DLC side stays visible only if the selected theme is still locked after the dialog.
		DLCParent.SetActive(!newUnlocked);

		dragController.SetEnabled(true);
	}

	void OnTrialDialogClosed(int result)
	{
		// A result of 0 just hides the present.
		if (result == 0)
		{
			presentButton.gameObject.SetActive(false);
		}
		else
		{
			// Any other result sets up and saves a trial run of the trial level. It then
			// transitions out and loads the "Bridge" scene under a full fade overlay.
			LevelSelectCameraController.ForceSetSelectedLevel(LevelData.GetLevelName(TrialDialog.GetTrialLevel()));
			TimerSelectScreen.levelTimer = 0;
			GameData.SetTrialRunMode(true);
			GameData.SetTrialAwarded();
			Persist.SaveGame();

			StartCoroutine(TransitionToScreen(delegate {
				FadeOverlay.instance.SetFadeLevel(1f);
				SceneBridge.loadFrontend = false;
				Application.LoadLevel("Bridge");
			}));
		}
	}
}
