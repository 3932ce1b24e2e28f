/*
 * Drives the in-level HUD. Awake finds its labels, icons and buttons under its own transform.
 * Start fits the end-screen silhouette to the camera aspect and loads gem states and the time
 * limit. Update then runs a level timer that counts up, or counts down from a star time and fails
 * the level when it runs out. GameManager and other scripts reach it through the static instance
 * and call SetScore, StartTimer, StopTimer, LevelEnd and LevelFailed. LevelEnd subscribes to the
 * sign-in event to switch the leaderboard buttons, and OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;

public class HudManager : MonoBehaviour {
	
	// reference to this
	public static HudManager instance;
	
	const string websiteURL = "http://www.studio.example";

	/// <summary>
	/// Background scales and silhouette X offsets for each screen aspect, chosen in Start from
	/// CameraController's current aspect.
	/// </summary>
	public Vector3 endBackgroundScale_169;
	public Vector3 endBackgroundScale_1610;
	public Vector3 endBackgroundScale_43;
	public Vector3 endBackgroundScale_32;

	
	public float endDodoXOffset_169 = -9.30f;
	public float endDodoXOffset_1610 = -7.27f;
	public float endDodoXOffset_43 = -6.40f;
	public float endDodoXOffset_32 = -6.40f;

	// icons for collected and uncollected gems
	public Sprite gemCollectedImage;
	public Sprite gemUnCollectedImage;
	
	private Text 	scoreLabel;
	private Text	bonusScoreLabel;
	private Text	timeLabel;
	private Text	countdownLabel;

	/// <summary>
	/// Each array has three slots, filled in Awake from fixed child paths; Awake and Start index
	/// them directly, so GEMS_PER_LEVEL and levelTimer+1 must not exceed 3.
	/// </summary>
	private Image[]	gemIcon = new Image[3];
	private Image[] starIcon = new Image[3];
	private Image[] starGlow = new Image[3];
	private GameObject[] starGlint = new GameObject[3];


	public Animator HUDAnimator;
	public float animTime;
	
	public string endLevelStateName = "HUDLevelEnd";
	public string failedLevelStateName = "HUDFailed";
	public string currentEndStateName = string.Empty;
	
	public AnimatorStateInfo animState;

	public Color gemCollectColor;


	// new time handler
	private float timerStartedAt = 0;
	/// <summary>
	/// While the timer runs, elapsed is timeSinceLevelLoad minus timerStartedAt; once it stops,
	/// elapsed stays at timerStoppedAt minus timerStartedAt. The timer starts stopped, so before
	/// StartTimer the label reads 0.00.
	/// </summary>
	private float timerStoppedAt = 0;
	private bool timerStopped = true;

	/// <summary>
	/// Countdown limit in seconds; zero means the timer counts up and never fails the level.
	/// </summary>
	private float timerLimit = 0;
	
	private GameObject everyplayButton;
	private GameObject gpgButton;
	private GameObject gpgSignInButton;
	
	/// <summary>
	/// finalCountdown keeps the warning coroutine from starting twice; levelEnded freezes the score
	/// label after LevelEnd.
	/// </summary>
	private bool finalCountdown = false;
	private bool levelEnded = false;
	
	/// <summary>
	/// index is not range-checked; only 0 to 2 are valid.
	/// </summary>
	public void SetGemCollected(int index)
	{
		gemIcon[index].sprite = gemCollectedImage;
	}

	/// <summary>
	/// Saves layer 0's normalized time so RestoreAnimState, called from OnEnable, can resume a
	/// state at that point instead of from its start.
	/// </summary>
	public void StoreAnimStateInfo()
	{
		animState = HUDAnimator.GetCurrentAnimatorStateInfo(0);
		animTime = animState.normalizedTime;
	}
	
	public void RestoreAnimState(string stateName)
	{
		HUDAnimator.Play(stateName,0,animTime);
	}

	void OnEnable()
	{
		// if restarting level @ level end, dirty hack: do not play the anm from start
		
		if(GameManager.instance == null)
			return;
		
		// A finished level takes priority over a killed player; when neither holds, the animator
		// keeps its own state.
		if(GameManager.instance.finishedLevel == true)
		{
			RestoreAnimState(endLevelStateName);
		}
		else if(FlatPlayerController.instance != null && FlatPlayerController.instance.killPlayer == true)
		{
			RestoreAnimState(failedLevelStateName);
		}
	}
	
	void Awake() 	
	{
		instance = this;
		
		HUDAnimator = GetComponent<Animator>();

		scoreLabel 		= transform.Find ("Score/Value").GetComponent<Text>();
		bonusScoreLabel = transform.Find ("BonusScore/Value").GetComponent<Text>();
		timeLabel 		= transform.Find ("Time/Value").GetComponent<Text>();
		countdownLabel	= transform.Find ("Countdown").GetComponent<Text>();
		
		gemIcon[0]		= transform.Find ("Collectibles/Item1").GetComponent<Image>();
		gemIcon[1]		= transform.Find ("Collectibles/Item2").GetComponent<Image>();
		gemIcon[2]		= transform.Find ("Collectibles/Item3").GetComponent<Image>();
		
		starIcon[0]		= transform.Find ("Stars/Star1/Item1").GetComponent<Image>();
		starIcon[1]		= transform.Find ("Stars/Star2/Item2").GetComponent<Image>();
		starIcon[2]		= transform.Find ("Stars/Star3/Item3").GetComponent<Image>();
		
		starGlow[0]		= transform.Find ("Stars/Star1/Glow1").GetComponent<Image>();
		starGlow[1]		= transform.Find ("Stars/Star2/Glow2").GetComponent<Image>();
		starGlow[2]		= transform.Find ("Stars/Star3/Glow3").GetComponent<Image>();
		
		starGlint[0]	= transform.Find ("Stars/Star1/Glint1").gameObject;
		starGlint[1]	= transform.Find ("Stars/Star2/Glint2").gameObject;
		starGlint[2]	= transform.Find ("Stars/Star3/Glint3").gameObject;

		// Lights one star per timer step: levelTimer 0 lights star 1, levelTimer 2 lights all
		// three, and -1 lights none.
		for(int i=0; i<TimerSelectScreen.levelTimer+1; i++)
		{
			starIcon[i].color = Color.white;
			starGlow[i].enabled = true;
			starGlint[i].SetActive(true);
		}		
		
		everyplayButton = transform.Find("EveryplayButton").gameObject;
		everyplayButton.GetComponent<Button>().onClick.AddListener(() =>
		{
			// The recording is stopped before the sharing dialog opens.
			GameManager.instance.StopEveryPlayRecording();
			Analytics.SocialEvent("Everyplay", "Selected");
			Everyplay.ShowSharingModal();
		});
		everyplayButton.SetActive(false);

		Transform shareButtons = transform.Find ("Share");
		shareButtons.Find ("TwitterButton").gameObject.SetActive(false);
		shareButtons.Find ("FacebookButton").gameObject.SetActive(false);
		GameObject shareButton = shareButtons.Find ("ShareButton").gameObject;
		shareButton.SetActive(true);
		
		Transform leaderBoard = transform.Find ("LeaderBoard");
		// This notice is set up here but only shown by LevelEnd when the user is not signed in.
		Text panelNotification = leaderBoard.FindChild("Panel/Notification").GetComponent<Text>();
		panelNotification.text = "Sign in to\nGoogle Play Games\nto see scores.";
		leaderBoard.FindChild("GCButton").gameObject.SetActive(false);
		gpgButton = leaderBoard.FindChild("GPGButton").gameObject;
		gpgButton.GetComponent<Button>().onClick.AddListener(() =>
		{
			OpenLeaderboards ();
		});
		gpgButton.SetActive(true);
		gpgSignInButton = leaderBoard.FindChild("GPGSignInButton").gameObject;
		gpgSignInButton.GetComponent<Button>().onClick.AddListener(() =>
		{
			SignIn ();
		});

		// Builds a message from the current timer value and the level name, then sends it through
		// an Android ACTION_SEND intent wrapped in a chooser; a negative level index returns
		// before anything is logged.
		shareButton.GetComponent<Button>().onClick.AddListener(() =>
		{
			int levelIndex = LevelData.GetLoadedLevelIndex();
			if(levelIndex < 0)
				return;
			Analytics.SocialEvent("Share", "Selected");
			string levelName = LevelData.GetLevelDisplayName(levelIndex);
			string message = string.Format ("I survived #CartoonSurvivor! Try to beat my time of {0:F2} secs on \"{1}\".",
				GetTimer(), levelName);
			message += " " + websiteURL;
			const int FLAG_ACTIVITY_CLEAR_WHEN_TASK_RESET = 0x00080000;
			using (AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent", "android.intent.action.SEND"))
			{
				// Each Call returns a Java Intent reference that is disposed at once, because only
				// the change to intentObject is needed.
				intentObject.Call<AndroidJavaObject>("addFlags", new object[]{FLAG_ACTIVITY_CLEAR_WHEN_TASK_RESET}).Dispose();
				intentObject.Call<AndroidJavaObject>("setType", new object[]{"text/plain"}).Dispose();
				intentObject.Call<AndroidJavaObject>("putExtra", new object[]{"android.intent.extra.TEXT", message}).Dispose();
				// chooser and currentActivity are disposed by hand because they sit outside any
				// using block.
				AndroidJavaObject chooser = intentObject.CallStatic<AndroidJavaObject>("createChooser", intentObject, null);
				using(var unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				{
					var currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
					currentActivity.Call( "startActivity", chooser);
					currentActivity.Dispose();
				}
				chooser.Dispose();
			}
		});

		// All four leaderboard rows start blank until SetLeaderboardScores fills them.
		Transform leaderBoardPanel = transform.Find ("LeaderBoard/Panel");
		SetLeaderboardScore(leaderBoardPanel.Find("World_01"),  null);
		SetLeaderboardScore(leaderBoardPanel.Find("Friend_01"), null);
		SetLeaderboardScore(leaderBoardPanel.Find("Friend_02"), null);
		SetLeaderboardScore(leaderBoardPanel.Find("Friend_03"), null);
	}

	void OnDestroy()
	{
		instance = null;
		// Removes the handler that LevelEnd added to the static event, so it no longer calls into
		// a destroyed HUD.
		Global.SignedInEvent -= OnUserSignedIn;
	}

	/// <summary>
	/// Fills the world row with the first high score and up to three friend rows; rows without an
	/// entry keep their earlier text. For example, two friend scores fill Friend_01 and Friend_02
	/// and leave Friend_03 as it was.
	/// </summary>
	public void SetLeaderboardScores(LeaderboardScore[] highScore, LeaderboardScore[] friendScores)
	{
		Transform leaderBoardPanel = transform.Find ("LeaderBoard/Panel");
		if(highScore != null && highScore.Length > 0)
			SetLeaderboardScore(leaderBoardPanel.Find("World_01"),  highScore[0]);
		if(friendScores != null)
		{
			int count = Mathf.Min(3, friendScores.Length);
			for(int r = 0; r < count; r++)
				SetLeaderboardScore(leaderBoardPanel.Find("Friend_" + (r + 1).ToString("D2")), friendScores[r]);
		}
	}

	/// <summary>
	/// A null score blanks both texts; otherwise value is divided by 1000 for display, so 45600
	/// shows as 45.60.
	/// </summary>
	void SetLeaderboardScore(Transform node, LeaderboardScore score)
	{
		if(score == null)
		{
			node.Find("Name").GetComponent<Text>().text = string.Empty;
			node.Find("Time").GetComponent<Text>().text = string.Empty;
		}
		else
		{
			node.Find("Name").GetComponent<Text>().text = score.player.displayName;
			node.Find("Time").GetComponent<Text>().text = (score.value * 0.001).ToString("F2");
		}
	}

	void SignIn()
	{
		// Global.SignIn is called only when UserSignInComplete is true and UserSignedIn is false;
		// otherwise the click does nothing.
		if(Global.UserSignInComplete)
		{
			if(!Global.UserSignedIn)
				Global.SignIn();
		}
	}

	public void OpenLeaderboards()
	{
		Leaderboards.Show(LevelData.GetLoadedLevelIndex());
	}
	
	void Start() 
	{
		// The end silhouette is optional, and without EndSilhouette_Parent no fitting is done.
		// Aspects other than the four listed leave the transforms as they are.
		GameObject EndDodo = GameObject.Find("EndSilhouette_Parent");

		if(EndDodo)
		{
			Transform dodoTransform = EndDodo.transform.Find ("EndSilhouette/DodoRoot");
			Transform backTransform = EndDodo.transform.Find ("EndSilhouette/Background");

			if(CameraController.instance.currentAspect == CameraController.Aspect.FourThree)
			{
				dodoTransform.localPosition = new Vector3(endDodoXOffset_43,
				                                          dodoTransform.localPosition.y,
				                                          dodoTransform.localPosition.z);
				backTransform.localScale = endBackgroundScale_43;
			}
			else if(CameraController.instance.currentAspect == CameraController.Aspect.SixteenNine)
			{
				dodoTransform.localPosition = new Vector3(endDodoXOffset_169,
				                                          dodoTransform.localPosition.y,
				                                          dodoTransform.localPosition.z);
				backTransform.localScale = endBackgroundScale_169;
			}
			else if(CameraController.instance.currentAspect == CameraController.Aspect.SixteenTen)
			{
				dodoTransform.localPosition = new Vector3(endDodoXOffset_1610,
				                                          dodoTransform.localPosition.y,
				                                          dodoTransform.localPosition.z);
				backTransform.localScale = endBackgroundScale_1610;
			}
			else if(CameraController.instance.currentAspect == CameraController.Aspect.ThreeTwo)
			{
				dodoTransform.localPosition = new Vector3(endDodoXOffset_32,
				                                          dodoTransform.localPosition.y,
				                                          dodoTransform.localPosition.z);
				backTransform.localScale = endBackgroundScale_32;
			}
		}

		scoreLabel.text = "0";

		// With no loaded level (index -1), gem icons are hidden instead of showing whether they
		// were collected.
		for(int i = 0; i < GameData.GEMS_PER_LEVEL; i++)
		{
			if(LevelData.GetLoadedLevelIndex() != -1)
			{
				bool gemCollected = GameData.GetGemCollected(i);
				if(gemCollected)
					gemIcon[i].sprite = gemCollectedImage;
				else
					gemIcon[i].sprite = gemUnCollectedImage;
			}
			else
			{
				gemIcon[i].enabled = false;
			}
		}
				
		timerLimit = 0;
		// A levelTimer of 0 or more picks that entry of the level's star times as the countdown
		// limit; -1 keeps the limit at 0, so the timer counts up.
		if(TimerSelectScreen.levelTimer >= 0)
		{
			var levelIndex = LevelData.GetLoadedLevelIndex();
			timerLimit = LevelData.GetStarTimes(levelIndex)[TimerSelectScreen.levelTimer];			
		}

		if(LevelData.GetLoadedLevelIndex() != -1)
			timeLabel.text = timerLimit.ToString("F2");
		else
			timeLabel.enabled = false;

		SteeringButtons.instance.ShowButtons();
		HUDAnimator.SetTrigger("Enter");
	}

	void Update()
	{
		if(!timerStopped)
		{
			float elapsed = Time.timeSinceLevelLoad - timerStartedAt;
			if(timerLimit > 0)
			{
				// With a limit, elapsed becomes the time remaining: a 30 second limit shows 25.00
				// five seconds after StartTimer.
				elapsed = timerLimit - elapsed;
				// The coroutine sets finalCountdown before its first yield, so the warning starts
				// once and is not started again on later frames.
				if(elapsed < 5 && !finalCountdown)
					StartCoroutine(FinalCountDownNotification());
				// Below zero the failure is logged and GameManager.FailedLevel is called; this
				// check repeats every frame for as long as the timer runs.
				if(elapsed < 0)
				{
					Analytics.LevelEvent("Failed");
					GameManager.instance.FailedLevel(1.5f, 1.5f);
				}
			}
			timeLabel.text = elapsed.ToString("F2");
		}
		else
		{
			float elapsed = timerStoppedAt - timerStartedAt;
			timeLabel.text = elapsed.ToString("F2");
		}
	}
	
	/// <summary>
	/// Enlarges and raises the time label, then flashes it red once a second with a sound until the
	/// timer stops, and afterwards restores colour, scale and position. timerStopped is checked
	/// only after each full flash, so the flashing can end up to a second after the stop.
	/// </summary>
	IEnumerator FinalCountDownNotification()
	{
		finalCountdown = true;
		Color startColor = timeLabel.color;
		Transform xform = timeLabel.transform;
		xform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
		Vector3 localPos = xform.localPosition;
		localPos.y = 24;
		xform.localPosition = localPos;
		do
		{
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.Count3);
			timeLabel.color = Color.red;
			yield return new WaitForSeconds (0.5f);
			timeLabel.color = startColor;
			yield return new WaitForSeconds (0.5f);
		} while (!timerStopped);
		timeLabel.color = startColor;
		xform.localScale = Vector3.one;
		localPos.y = 0;
		xform.localPosition = localPos;
	}
	
	// event notifications from GameManager for various game events
	public void SetScore(int score)
	{	
		// Ignored after LevelEnd, so the final score on screen no longer changes.
		if(!levelEnded)
			scoreLabel.text = score.ToString();
	}
	
	// text string can be set by instructions during level start
	public void SetCountdownString(string value)
	{
		// Does nothing if the label is missing; a null value hides the label instead of clearing
		// its text.
		if(!countdownLabel)
			return;
		if(value!=null)
		{
			countdownLabel.text = value;
			countdownLabel.gameObject.SetActive(true);
		}
		else
			countdownLabel.gameObject.SetActive(false);
	}

	public void StartTimer()
	{
		timerStopped = false;
		// Calling this again restarts the count from the current time.
		timerStartedAt = Time.timeSinceLevelLoad;
	}

	public void StopTimer()
	{
		timerStopped = true;
		timerStoppedAt = Time.timeSinceLevelLoad;
	}

	/// <summary>
	/// Always gives the elapsed count-up time, even when a countdown limit is set; the share
	/// message uses this value.
	/// </summary>
	public float GetTimer()
	{
		return ((!timerStopped) ? Time.timeSinceLevelLoad - timerStartedAt : timerStoppedAt - timerStartedAt);
	}

	/// <summary>
	/// When signed out, the sign-in button replaces the leaderboard button. When signed in, the
	/// notice is hidden and GameData.ApplyLeaderboard is called, but only if the notice was still
	/// showing.
	/// </summary>
	void OnUserSignedIn(bool signedIn)
	{
		if(!signedIn)
		{
			gpgButton.SetActive(false);
			gpgSignInButton.SetActive(true);
		}
		else
		{
			GameObject panelNotification = transform.Find("LeaderBoard/Panel/Notification").gameObject;
			if(panelNotification.activeSelf)
			{
				panelNotification.SetActive(false);
				GameData.ApplyLeaderboard();
			}
			gpgButton.SetActive(true);
			gpgSignInButton.SetActive(false);
		}
	}

	/// <summary>
	/// Hides steering, freezes the score, enables the animator and starts listening for sign-in
	/// changes. It then fires LevelEnd for a loaded level or TutorialEnd otherwise, and shows the
	/// bonus coin count with a plus sign.
	/// </summary>
	public void LevelEnd()
	{
		SteeringButtons.instance.HideButtons();
		levelEnded = true;

		// activate hud anim
		HUDAnimator.enabled = true;
		Global.SignedInEvent += OnUserSignedIn;

		if(!Global.UserSignedIn)
		{
			transform.Find("LeaderBoard/Panel/Notification").gameObject.SetActive(true);
			gpgButton.SetActive(false);
			gpgSignInButton.SetActive(true);
		}
		
		// play correct animation depending on the level
		if(LevelData.GetLoadedLevelIndex() != -1)
		{
			HUDAnimator.SetTrigger("LevelEnd");
		}
		else
		{
			HUDAnimator.SetTrigger("TutorialEnd");
		}
		
		
		// set bonus score
		int bonusScore = GameData.GetBonusCoinsCount();
		bonusScoreLabel.text = "+" + bonusScore;
	}
	
	public void LevelFailed()
	{
		// activate hud anim
		HUDAnimator.enabled = true;
		// The timer and score are left unchanged here.
		HUDAnimator.SetTrigger("Failed");
	}
}
