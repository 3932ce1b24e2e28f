/*
 * Runs one level's lifecycle: a countdown start, pausing, the end and fail sequences, and the move
 * back to the frontend or a reload of the same scene. Awake publishes the singleton and resets
 * level data. Start finds the scene objects and UI, then starts LevelStartSequence. The other
 * scripts end a level through LevelEnd or FailedLevel, which start coroutines that set
 * finishedLevel or failedLevel and lock out pausing. The menu buttons call RestartLevel,
 * LoadMainMenu, LoadShop or LoadLevelSelection. Each of these fades out, disables the buttons and
 * restores Time.timeScale before the scene loads.
 */
using UnityEngine;
using System.Collections;

public class GameManager : MonoBehaviour {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so callers such as Global.OnApplicationPause must
    /// check it for null between scenes.
    /// </summary>
    public static GameManager    instance;

    public float T1_Collectable_Bonus = 3.00f;
    public float T2_Collectable_Bonus = 1.00f;
    public float T3_Collectable_Bonus = 1.00f;
    public float T4_Collectable_Bonus = 1.10f;
    public float T5_Collectable_Bonus = 1.10f;

    public bool  finishedLevel      = false;            // level complete condition
    private bool failedLevel        = false;            // level fail condition
    private bool gamePaused         = false;

	void Awake () {
	    instance = this;

        // If the scene loads while time is frozen, the paused state is recorded so that Start's
        // SetPaused(false) gets past its early return and sets timeScale back to 1.
        if (Time.timeScale == 0.0f)
            gamePaused = true;

        Application.targetFrameRate = 60;

        // Runs in Awake, so per-level data is reset before any Start method in the scene reads it.
        GameData.ResetLevelData();
    }


    private const float END_TRANS_TIME   = 0.8f;
    private const float START_TRANS_TIME = 0.8f;

    /// <summary>
    /// Set only by CheckCollectibles in Start, one flag per theme index 0 to 4; they are never
    /// cleared back to false here.
    /// </summary>
    public bool  T1_GemAllCollected_ACL = false;
    public bool  T2_GemAllCollected_BST = false;
    public bool  T3_GemAllCollected_MAG = false;
    public bool  T4_GemAllCollected_COIN = false;
    public bool  T5_GemAllCollected_COIN = false;

    private GameObject starRewardNotice;
    public bool starBonusComplete;
    private UnityEngine.UI.Text starBonusLabel;

    private GameObject hud;
    private Animator hudAnimator;
    private UnityEngine.UI.Button[] hudButtons;
    private GameObject pauseMenu;
    private UnityEngine.UI.Button[] pauseMenuButtons;

    public GameObject adDialog;
    [HideInInspector]
    public GameObject loadingScreen;
    [HideInInspector]
    public GameObject cracker;
    [HideInInspector]
    public ParticleSystem playerExplosion;
    [HideInInspector]
    public ParticleSystem playerSmoulder;
    [HideInInspector]
    public GameObject failedDooDoo;

    void Start () {
        // Runs before the scene lookups, so the gem flags are ready by the end of Start.
        CheckCollectibles ();

        cracker           = GameObject.Find("Cracker");
        playerExplosion   = GameObject.Find("PlayerExplosion").GetComponent<ParticleSystem>();
        playerSmoulder    = GameObject.Find("PlayerSmoulder").GetComponent<ParticleSystem>();
        failedDooDoo      = GameObject.Find("Camera").transform.Find("FailedDodo").gameObject;

        // The UI is found on a "Canvas" child of this object's parent; if that hierarchy is
        // missing, the Find calls return null and the chained lookups throw.
        Transform canvas = transform.parent.Find ("Canvas");

        hud = canvas.Find("Hud").gameObject;
        hudAnimator = hud.GetComponent<Animator>();
        hudButtons = hud.GetComponentsInChildren<UnityEngine.UI.Button>();

        pauseMenu = canvas.Find ("PauseMenu").gameObject;
        pauseMenuButtons = pauseMenu.GetComponentsInChildren<UnityEngine.UI.Button>();

        adDialog = canvas.Find("AdDialog").gameObject;
        loadingScreen = canvas.Find("LoadingScreen").gameObject;

        // star bonus stuff
        starRewardNotice = canvas.Find ("StarReward").gameObject;
        starBonusLabel = starRewardNotice.transform.Find ("Root/Score").gameObject.GetComponent<UnityEngine.UI.Text>();
        // Cleared each time a level starts; LevelEndSequence later checks it to decide whether to
        // show the star bonus notice.
        Frontend.starRewardComplete = false;

        int levelIndex = LevelData.GetLoadedLevelIndex();
        // A negative index skips the lookup, so starBonusAmount stays 0 and the label keeps its
        // existing text.
        if (levelIndex >= 0) {
            int theme = (int)LevelData.GetLevelTheme(levelIndex);

            starBonusAmount = LevelData.starBonusAmount[theme];
            starBonusLabel.text = "+" + starBonusAmount.ToString();
        }
       
        // start into gameplay
        SetPaused (false);
        // Runs after SetPaused(false), so the countdown uses normal time; pausing during it
        // stretches every WaitForSeconds.
        StartCoroutine (LevelStartSequence());
    }

    void OnDestroy() {
        // Cleared so that scripts which outlive the scene see null instead of a destroyed
        // component.
        instance = null;
    }

    public bool IsPaused() {
        return gamePaused;
    }

    public void TogglePause() {
        SetPaused(!IsPaused());
    }

    /// <summary>
    /// A request for the current state returns early, so the HUD triggers, recording calls and
    /// timeScale only change on a real toggle.
    /// </summary>
    public void SetPaused(bool pause) {
        if (gamePaused == pause) return;
        // Once a level is finished or failed, pausing and unpausing are both ignored, so the end
        // and fail sequences run with timeScale 1.
        if (finishedLevel || failedLevel) return;

        if (pause) {
            hudAnimator.SetTrigger("Exit");
            // Play with normalized time 0 restarts the exit clip from its first frame, even when
            // the animator is already part way through it.
            hudAnimator.Play("HUDExit", 0, 0.0f);
            SteeringButtons.instance.HideButtons();
        }
        else {
            hudAnimator.SetTrigger("On");
            SteeringButtons.instance.ShowButtons();
        }

        // A timeScale of 0 freezes physics, and any scaled WaitForSeconds in a running coroutine
        // waits until play resumes.
        Time.timeScale = pause ? 0.0f : 1.0f;
        gamePaused = pause;

        if (pauseMenu != null) {
            pauseMenu.SetActive(pause);
        }

        QualityManager.EnableManagement(!pause, false);
        // The screen may dim while paused, but it is kept awake during play.
        Screen.sleepTimeout = pause ? SleepTimeout.SystemSetting : SleepTimeout.NeverSleep;

        if (Everyplay.IsRecording()) {
            if (pause)
                Everyplay.PauseRecording();
            else
                Everyplay.ResumeRecording();
        }
    }

    /// <summary>
    /// Applies to both HUD and pause-menu buttons, so no other button can start a second transition
    /// while a fade is running.
    /// </summary>
    void EnableInteraction(bool enable) {
        foreach (UnityEngine.UI.Button button in hudButtons) {
            button.interactable = enable;
        }

        foreach (UnityEngine.UI.Button button in pauseMenuButtons) {
            button.interactable = enable;
        }
    }

    /// <summary>
    /// Checks whether every gem of every level in each theme has been collected. For example, with
    /// 4 levels in theme 1 and 3 gems per level, collected[1] must reach 12 to set
    /// T2_GemAllCollected_BST.
    /// </summary>
    void CheckCollectibles () {
        int [] collected = new int[LevelData.THEME_COUNT];
        int [] totals = new int[LevelData.THEME_COUNT]; 
        for (int i = 0; i < LevelData.LEVEL_COUNT; ++i) {
            int theme = (int)LevelData.GetLevelTheme(i);
            totals[theme]++;

            for (int j = 0; j < GameData.GEMS_PER_LEVEL; ++j) {
                if (GameData.GetGemCollected(j,i)) {
                    collected[theme]++;
                }
            }
        }

        // A theme with no levels gives 0 == 0, so its flag is set.
        if (collected[0] == totals[0] * GameData.GEMS_PER_LEVEL ) {
            T1_GemAllCollected_ACL = true;
        }
        if (collected[1] == totals[1] * GameData.GEMS_PER_LEVEL ) {
            T2_GemAllCollected_BST = true;
        }
        if (collected[2] == totals[2] * GameData.GEMS_PER_LEVEL ) {
            T3_GemAllCollected_MAG = true;
        }
        if (collected[3] == totals[3] * GameData.GEMS_PER_LEVEL ) {
            T4_GemAllCollected_COIN = true;
        }
        if (collected[4] == totals[4] * GameData.GEMS_PER_LEVEL ) {
            T5_GemAllCollected_COIN = true;
        }
    }

    // Update is called once per frame
    void Update () {
        // Escape or Menu (the Android back and menu keys) only pauses; unpausing is left to the
        // pause menu.
        if (!finishedLevel && !IsPaused()) {
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu)) {
                SetPaused(true);
            }
        }
    }

    /// <summary>
    /// Holds the player still until the 3-2-1 countdown ends. The order runs: loading screen,
    /// overlay fade, optional recording, screen fade-in with audio, then the countdown. After that,
    /// input, movement and the HUD timer start together on "GO!".
    /// </summary>
    IEnumerator LevelStartSequence() {
        QualityManager.EnableManagement(true, false);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // disable player
        PlayerInput.inputDisabled = true;
        FlatPlayerController.instance.stopPlayer = true;

        // Cleared here, so SetPaused accepts pause requests from the countdown onwards.
        finishedLevel = false;
        failedLevel = false;

        // blank countdown clock
        HudManager.instance.SetCountdownString(null);

        loadingScreen.SetActive(true);

        // The loading screen stays visible until the overlay fade finishes, and is hidden just
        // before the screen fader brings the scene in.
        yield return FadeOverlay.instance.FadeOut(0.2f, null);

        loadingScreen.SetActive(false);

        // start recording
        if (Global.everyplayEnabled && Everyplay.IsRecordingSupported() && GameSettings.GetFlag(GameSettings.Flag.RecordingEnabled)) {
            // Recording needs three things: the Everyplay ready callback handled in Global, device
            // support, and the user's RecordingEnabled setting, which is on by default.
            Everyplay.StartRecording();
        }

        AudioManager.instance.FadeInSound(START_TRANS_TIME);
        yield return ScreenFader.instance.FadeIn(START_TRANS_TIME, null);

        HudManager.instance.SetCountdownString("3");
        AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.Count1);
        yield return new WaitForSeconds(1.0f);
        HudManager.instance.SetCountdownString("2");
        AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.Count1);
        yield return new WaitForSeconds(1.0f);
        HudManager.instance.SetCountdownString("1");
        AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.Count1);
        yield return new WaitForSeconds(1.0f);

        // Input and movement are enabled before the timer starts, so the player's first frame of
        // control is timed.
        PlayerInput.inputDisabled = false;
        FlatPlayerController.instance.stopPlayer = false;
        HudManager.instance.StartTimer();
        HudManager.instance.SetCountdownString("GO!");
        AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.Go);

        AudioManager.instance.PlayMusic();
        
        // "GO!" stays on screen for two seconds of scaled time, then the countdown text is
        // blanked.
        yield return new WaitForSeconds(2.0f);
        HudManager.instance.SetCountdownString(null);
    }

    /// <summary>
    /// Goes to the frontend through the "Bridge" scene, with SceneBridge.loadFrontend set so that
    /// the bridge knows where to go next.
    /// </summary>
    void LoadFrontEndNow() {
        // Avoid frame hiccup in background on iOS
        FadeOverlay.instance.SetFadeLevel(1.0f);
        // timeScale persists across scene loads; it is reset here so that a quit from the pause
        // menu doesn't start the frontend frozen.
        Time.timeScale = 1.0f;
        SceneBridge.loadFrontend = true;
        Application.LoadLevel("Bridge");
    }

    /// <summary>
    /// Frontend.targetLocation is stored before the fade so that the frontend knows which screen to
    /// open after the bridge scene.
    /// </summary>
    void LoadFrontend(Frontend.Location location) {
        if (Everyplay.IsRecording())
            Everyplay.StopRecording();
        EnableInteraction(false);
        Frontend.targetLocation = location;
        AudioManager.instance.FadeOutSound(0.2f);
        // From the pause menu the screen fader is used and a "Quit" event is logged; after a
        // completed level the fade overlay is used instead.
        if (pauseMenu.activeSelf) {
            // when in pause menu
            pauseMenu.SetActive(false);
            Analytics.LevelEvent("Quit");
            ScreenFader.instance.FadeOut(0.2f, LoadFrontEndNow);
        }
        else {
            // after level complete
            FadeOverlay.instance.FadeOut(0.2f, LoadFrontEndNow);
        }
    }

    public void LoadMainMenu() {
        LoadFrontend( Frontend.Location.MainMenu );
    }

    public void LoadShop() {
        LoadFrontend( Frontend.Location.Shop );
    }

    public void LoadLevelSelection() {
        LoadFrontend( Frontend.Location.LevelSelect );
    }

    /// <summary>
    /// Waits three seconds after the level end, then shows the notice and adds starBonusAmount
    /// coins through EndScreenHudFX.
    /// </summary>
    IEnumerator DisplayAllStarNotice() {
        yield return new WaitForSeconds(3f);
        AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.CoinLarge);
        starRewardNotice.SetActive (true);
        EndScreenHudFX.instance.AddStarBonusCoinsToBank(starBonusAmount);
    }

    /// <summary>
    /// Runs once per completed level. It plays the end sound, freezes the player and the timer, and
    /// records unlock notices on a first clear. It applies achievements and, after fadeDelay,
    /// either leaves a trial run or hands over to the HUD's level-end display.
    /// </summary>
    IEnumerator LevelEndSequence(float fadeDelay, float fadeRate) {
        QualityManager.EnableManagement(false, true);
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        // The Novelty helmet swaps the end sound for the fart emitter and a long fart sound.
        if (GameData.GetCurrentHelmet() == (int)LevelData.Helmet.Novelty) {
            FlatPlayerController.instance.fartEmitter.Play();
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.LongFart);

        }
        else {
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.DooDoo);
        }
        // Set before any yield, so that pause requests are refused at once.
        finishedLevel = true;
        HudManager.instance.HUDAnimator.enabled = false;
        PlayerInput.inputDisabled = true;
        FlatPlayerController.instance.stopPlayer = true;

        HudManager.instance.StopTimer();

        int level = LevelData.GetLoadedLevelIndex();

        // determine unlocked items
        if (!GameData.IsTrialRun()) {
            // A best time of 0 or less counts as the first completion, so unlock notices are only
            // raised then.
            if (level >= 0 && GameData.GetBestTime(level) <= 0.0f) {
                LevelData.Theme levelTheme = LevelData.GetLevelTheme(level);
                LevelData.Theme lastTheme = LevelData.Theme.IceAge;
                bool lastOfTheme = LevelData.GetLevelIsLastOfTheme(level);
                if (lastOfTheme) {
                    // The last level of a theme raises a theme-unlock notice, except in the IceAge
                    // theme.
                    Frontend.notifyThemeUnlock = (levelTheme != lastTheme);
                }
                // This is the next level's index, or -1 after the final level. For example, with
                // LEVEL_COUNT 20, clearing level 19 gives -1.
                Frontend.notifyLevelUnlocked = (level + 1 < LevelData.LEVEL_COUNT) ? (level + 1) : -1;
            }
        }

        // send analytics
        Analytics.LevelCompleted();

        GameData.ApplyLevelAchievements();

        // star bonus
        if (Frontend.starRewardComplete) {
            // Started as a separate coroutine, so its three-second wait runs alongside the
            // fadeDelay wait below.
            StartCoroutine(DisplayAllStarNotice());
        }

        yield return new WaitForSeconds(fadeDelay);

        // A trial run skips the HUD end screen and goes straight back to level select.
        if (GameData.IsTrialRun()) {
            LoadLevelSelection ();
            yield break;
        }

        HudManager.instance.LevelEnd();

        // disable directional light color to help fade out correctly
        GameObject keyLight = GameObject.Find("DirectionalLightKey");
        if (keyLight != null) {
            keyLight.GetComponent<Light>().enabled = false;
        }

        // Freezing every rigidbody axis keeps the player in place behind the end screen.
        FlatPlayerController.instance.transform.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
    }

    public void LevelEnd() {
        // stopPlayer is true during the countdown and after an earlier LevelEnd, so calls in
        // either state are ignored.
        if (FlatPlayerController.instance.stopPlayer)
            return;

        StartCoroutine(LevelEndSequence(1.5f, 1.0f));
    }

    /// <summary>
    /// Death sounds, camera shake, explosion and smoulder particles and the ragdoll. The cracker
    /// object is hidden.
    /// </summary>
    public void PlayerDeathEffects () {
        AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.Death);
        AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.HurtLong);
        CameraController.instance.Shake(0.5f, 0.5f);
        cracker.SetActive(false);
        playerExplosion.Play();
        playerSmoulder.Play();
        RagdollController.instance.Ragdoll();
    }

    /// <summary>
    /// Sets failedLevel first, which blocks pausing. It then kills and burns the player, stops the
    /// timer and shows the HUD fail state. The screen fade is started after fadeDelay without
    /// waiting for it, and failedDooDoo appears one second later.
    /// </summary>
    IEnumerator FailLevelSequence(float fadeDelay, float fadeTime) {
        QualityManager.EnableManagement(false, true);
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        failedLevel = true;

        // gfx
        PlayerDeathEffects();

        SteeringButtons.instance.HideButtons();

        PlayerInput.inputDisabled = true;
        // killPlayer is used here, not stopPlayer, so a later LevelEnd call is not blocked by its
        // stopPlayer check.
        FlatPlayerController.instance.killPlayer = true;
        FlatPlayerController.instance.ApplyBurntSkin();

        HudManager.instance.StopTimer();

        HudManager.instance.LevelFailed();

        yield return new WaitForSeconds(fadeDelay);

        ScreenFader.instance.FadeOut(fadeTime, null);

        yield return new WaitForSeconds(1.0f);

        failedDooDoo.SetActive(true);
    }

    public void FailedLevel(float fadeDelay, float fadeTime) {
        StartCoroutine(FailLevelSequence(fadeDelay, fadeTime));
    }

    /// <summary>
    /// Hides the HUD, fades the overlay in over the loading screen, then reloads the current scene
    /// with timeScale reset to 1.
    /// </summary>
    void FadeToReload() {
        hud.SetActive(false);
        loadingScreen.SetActive(true);
        FadeOverlay.instance.FadeIn(0.2f, () => {
            Time.timeScale = 1.0f;
            Application.LoadLevel( Application.loadedLevel );
        });
    }

    public void OpenWickScreen() {
        // With no level index, the timer selection is skipped and the level restarts straight
        // away.
        if (LevelData.GetLoadedLevelIndex() == -1) {
            RestartLevel();
            return;
        }
        HudManager.instance.StoreAnimStateInfo ();
        Transform canvas = transform.parent.Find("Canvas");
        Transform wickScreen = canvas.Find("WickScreen");
        // The wick screen is told to return to the HUD, and the HUD's animation state is stored
        // first so that it can be restored.
        wickScreen.GetComponent<TimerSelectScreen> ().goBackScreen = hud;
        wickScreen.gameObject.SetActive(true);
        hud.SetActive(false);
    }

    public void RestartLevel() {
        if (Everyplay.IsRecording())
            Everyplay.StopRecording();
        EnableInteraction(false);
        AudioManager.instance.FadeOutSound(0.2f);
        // Both branches fade out and reload; only the analytics label differs, depending on
        // whether the pause menu was open.
        if (pauseMenu.activeSelf) {
            pauseMenu.SetActive(false);
            Analytics.LevelEvent("Restart Menu");
            ScreenFader.instance.FadeOut(0.2f, FadeToReload);
        }
        else {  

            ScreenFader.instance.FadeOut( 0.2f, FadeToReload );
            Analytics.LevelEvent("Restart Complete");
        }
    }

    /// <summary>
    /// Metadata is attached only when a recording was running, right after it is stopped.
    /// </summary>
    public void StopEveryPlayRecording () {
        if (Everyplay.IsRecording ()) {
            Everyplay.StopRecording ();
            // Append some metadata to the recording
            int level = LevelData.GetLoadedLevelIndex();
            Everyplay.SetMetadata ("level_name", LevelData.GetLevelDisplayName(level));
            Everyplay.SetMetadata ("player_stars", TimerSelectScreen.levelTimer + 1);
            Everyplay.SetMetadata ("play_time", HudManager.instance.GetTimer());
        }
    }

    /// <summary>
    /// Stays 0 unless Start finds a level index; DisplayAllStarNotice adds it to the bank.
    /// </summary>
    private int starBonusAmount;

}
