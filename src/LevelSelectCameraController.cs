/*
 * Drives a per-theme level-select map. A camera slides along a line of level markers, the nearest
 * marker becomes the selected level, and the screen's text, buttons, highlight ring and player
 * model follow that selection. Each loaded map registers its root in a static per-theme array, so
 * ActivateMenu can either reactivate it or load its scene additively, with a one-shot static
 * callback run from OnEnable. Drag input flows from DragController callbacks into cameraTarget, a
 * fractional level index that SelectNearbyLevel rounds into a selection and that Update eases back
 * toward it. Leaving goes through TransitionOut, which fades the screen, deactivates this object
 * and then runs the chosen continuation.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectCameraController : MonoBehaviour
{
    /// <summary>
    /// Height added on top of the backward offset when placing the camera relative to its target.
    /// </summary>
    private const float CAMERA_OFFSET_Y = 15.0f;
    /// <summary>
    /// Distance back along the camera's forward axis. Awake widens it for screens narrower than
    /// 4:3, and the drag mapping uses it to size the visible width.
    /// </summary>
    public float camDistance = 100.0f;
    /// <summary>
    /// Height in canvas units of the strip left out of the drag rect at its y origin; the canvas
    /// scale factor turns it into pixels.
    /// </summary>
    private float dragControllerYOffset = 110.0f;

    /// <summary>
    /// Index of the selected marker under levels, or -1 when none; it starts at 0, so the first
    /// OnEnable selects the first level.
    /// </summary>
    private int selectedLevelIndex;
    
    /// <summary>
    /// Shared name of the selected level, built from the theme string plus "_0" plus the 1-based
    /// level number. Other screens read it through GetSelectedLevel, and the trial path overwrites
    /// it directly.
    /// </summary>
    private static string selectedLevel;
    public static string GetSelectedLevel()
    {
        return selectedLevel;
    }
    public static void ForceSetSelectedLevel(string levelName)
    {
        selectedLevel = levelName;
    }
    
    /// <summary>
    /// One slot per theme holding the root of that theme's loaded map, filled in Awake and cleared
    /// in OnDestroy; null means that map is not loaded.
    /// </summary>
    private static GameObject[] levelMenus = new GameObject[LevelData.THEME_COUNT];
    public static GameObject GetMenu(int theme)
    {
        return levelMenus[theme];
    }

    /// <summary>
    /// Pending callback for the next OnEnable of a map; OnEnable runs it once and then clears it.
    /// </summary>
    private static System.Action onLevelMenuReady;
    public static void ActivateMenu(int theme, System.Action onReady = null)
    {
        // Unloaded map: the screen is faded fully black and the scene named after the theme plus
        // "_LevelMap" is loaded additively. Its OnEnable later runs the stored callback, which
        // lifts the fade before calling onReady.
        if (levelMenus[theme] == null)
        {
            FadeOverlay.instance.SetFadeLevel(1.0f);
            onLevelMenuReady = () =>
            {
                FadeOverlay.instance.SetFadeLevel(0.0f);
                if(onReady != null) onReady();
            };
            Application.LoadLevelAdditive(LevelData.themeName[theme] + "_LevelMap");
        }
        else
        {
            // Loaded map: onReady is stored, and activating the inactive object triggers OnEnable,
            // which runs it.
            onLevelMenuReady = onReady;
            levelMenus[theme].SetActive(true);
        }
    }

    private void Awake()
    {
        SetupDragController();

        levels = transform.Find("Canvas_Level_Info");
        levelInfoAnimators = new Animator[levels.childCount];
        for(int i = 0; i < levels.childCount; i++)
        {
            levelInfoAnimators[i] = levels.GetChild(i).GetComponent<Animator>();
        }

        levelSelect_System = GameObject.Find("LevelSelect_System");
        dooDoo = levelSelect_System.transform.Find("DodoRoot").gameObject;
        Transform dodo = levelSelect_System.transform.Find("DodoRoot/Offset/PL_Dodo");
        dooDooAnimator = dodo.GetComponent<Animator>();
        dooDooCustomiser = dodo.GetComponent<CustomisePlayer>();

        theCamera = levelSelect_System.transform.Find("LevelCamera");
        Camera levelCamera = theCamera.GetComponent<Camera>();
        // A screen narrower than 4:3 pushes the camera back in proportion; e.g. aspect 1.0 gives
        // 100 * 1.333 / 1.0 ≈ 133.3.
        if(levelCamera.aspect < 4.0f / 3.0f)
        {
            camDistance = camDistance * (4.0f / 3.0f) / levelCamera.aspect;
        }
        // The camera sits back along its own forward axis by camDistance and up by CAMERA_OFFSET_Y
        // from its target. Every placement adds this offset to LEVEL_INFO_OFFSET times
        // cameraTarget.
        cameraTargetOffset = theCamera.forward * -camDistance + Vector3.up * CAMERA_OFFSET_Y;
        // cameraTarget is still 0 here, so the camera starts over the first marker.
        theCamera.position = LEVEL_INFO_OFFSET * cameraTarget + cameraTargetOffset;

        highLightObject = levelSelect_System.transform.Find("HighlightRing");

        unlockFX = levelSelect_System.transform.Find("UnlockFXRoot").gameObject;

        skyGradient = theCamera.FindChild("Sky").GetComponent<SkyGradient>();

        Transform frontendSys = GameObject.Find("/FrontEnd_System").transform;
        wickScreen = frontendSys.FindChild("WickScreen").gameObject;
        levelScreen = frontendSys.Find("LevelScreen").gameObject;
        levelScreenAnimator = levelScreen.GetComponent<Animator>();

        Transform LevelTopBar = levelScreen.transform.Find("LevelTopBar");
        if(LevelTopBar)
        {
            levelNameText = LevelTopBar.FindChild("LevelNameText").GetComponent<Text>();
            themeNameText = LevelTopBar.FindChild("ThemeNameText").GetComponent<Text>();
        }
        Transform LevelBottomBar = levelScreen.transform.Find("LevelBottomBar");
        if(LevelBottomBar)
        {
            bestTimeText = LevelBottomBar.FindChild("BestTime").GetComponent<Text>();
            startButton = LevelBottomBar.FindChild("Button_Start").gameObject;
            backButton = LevelBottomBar.FindChild("Button_Back").gameObject;
            starImage = LevelBottomBar.FindChild("Image_Star").gameObject;
            starsText = LevelBottomBar.FindChild("Text_Stars").GetComponent<Text>();
        }

        // The object's name must end with "_LevelMap"; the prefix is the theme string used to
        // build level names, e.g. "X_LevelMap" gives "X".
        themeStr = name.Substring(0, name.Length - "_LevelMap".Length);
        themeIndex = LevelData.GetThemeIndex(themeStr);
        // Only a theme index inside the array registers this map; any other index leaves
        // levelMenus untouched.
        if(themeIndex >= 0 && themeIndex < levelMenus.Length)
        {
            levelMenus[themeIndex] = gameObject;
        }

        presentButton = levelScreen.transform.Find("PresentRoot").GetComponent<PresentButton>();
        presentDialog = frontendSys.Find("PresentDialog").GetComponent<PresentDialog>();
        trialDialog = frontendSys.Find("TrialDialog").GetComponent<TrialDialog>();
        themeStoreDialog = frontendSys.Find("ThemeStore").GetComponent<ThemeStore>();
    }
    private void OnDestroy()
    {
        // The slot is cleared only if it still points at this object, so a map registered later
        // for the same theme is not erased.
        if (themeIndex >= 0 && themeIndex < levelMenus.Length && levelMenus[themeIndex] == gameObject)
        {
            levelMenus[themeIndex] = null;
        }
    }

    private void Start()
    {
        // Gem, star and lock visuals are filled once at start from saved progress.
        UpdateLevelInfo();
    }

    private void OnEnable()
    {
        dragController.SetEnabled(true);
        theCamera.gameObject.SetActive(true);

        skyGradient.SetGradientState(themeIndex, themeIndex, 0.0f);

        levelScreen.SetActive(true);

        QualityManager.EnableManagement(true);

        Button backBtn = backButton.GetComponent<Button>();
        // Listeners are cleared before adding, so repeated enables do not stack duplicate
        // handlers.
        backBtn.onClick.RemoveAllListeners();
        backBtn.onClick.AddListener(OnBackClicked);

        Button startBtn = startButton.GetComponent<Button>();
        startBtn.onClick.RemoveAllListeners();
        startBtn.onClick.AddListener(StartLevel);

        presentButton.gameObject.SetActive(false);
        // Dragging is frozen while a dialog is open. A non-zero trial dialog result starts the
        // trial level; any other outcome re-enables dragging and hides the button.
        presentButton.SetClickListener(delegate
        {
            dragController.SetEnabled(false);
            presentButton.AnimateHide();
            
            if(presentButton.trialMode)
            {
                trialDialog.Show(delegate(int result)
                {
                    if (result != 0)
                    {
                        // Selects the trial level directly, marks the trial as awarded and saves
                        // before leaving for the Bridge scene with frontend loading turned off.
                        ForceSetSelectedLevel(LevelData.GetLevelName(TrialDialog.GetTrialLevel()));
                        TimerSelectScreen.levelTimer = 0;
                        GameData.SetTrialRunMode(true);
                        GameData.SetTrialAwarded();
                        Persist.SaveGame();

                        // The leave-to-Bridge action is created once and reused on later trial
                        // starts.
                        if(transitionOut_OnStartLevel == null)
                        {
                            transitionOut_OnStartLevel = () =>
                                                            {
                                                                FadeOverlay.instance.SetFadeLevel(1.0f);
                                                                SceneBridge.loadFrontend = false;
                                                                Application.LoadLevel("Bridge");
                                                            };
                        }
                        inTransition = true;
                        // Music fades out instead of the audio listener going back to the main
                        // screen, since a game scene follows.
                        TransitionOut(transitionOut_OnStartLevel, true);
                    }
                    else
                    {
                        dragController.SetEnabled(true);
                        presentButton.gameObject.SetActive(false);
                    }
                });
            }
            else
            {
                presentDialog.Show(delegate(int result)
                {
                    dragController.SetEnabled(true);
                    presentButton.gameObject.SetActive(false);
                });
            }
        });

        dooDooCustomiser.SetSkin(GameData.GetCurrentSkin());
        dooDooCustomiser.SetHelmet(GameData.GetCurrentHelmet());

        // Reapplies the current selection to refresh the UI and player model, then jumps the
        // camera straight to it.
        SelectCurrentLevel();

        SnapCamera();

        inTransition = false;
        levelScreenAnimator.SetBool("Closed", false);

        RotateThemesController.instance.SetListenerToLevelSelect(0.2f);
        ScreenFader.instance.FadeIn(0.2f, delegate()
        {
            // After the fade-in, a pending unlock notice is shown only by the map of the unlocked
            // level's theme. Other maps return early and leave the notice set.
            if(Frontend.notifyLevelUnlocked >= 0)
            {
                int wantedTheme = (int)LevelData.GetLevelTheme(Frontend.notifyLevelUnlocked);
                if(wantedTheme != themeIndex)
                {
                    return;
                }
                
                string unlockedLevelName = LevelData.GetLevelName(Frontend.notifyLevelUnlocked);
                // The level's position within its theme comes from the last character of its name;
                // e.g. a name ending in '3' gives index 2.
                int levelSelectIndex = unlockedLevelName[unlockedLevelName.Length - 1] - '1';
                SelectLevel(levelSelectIndex);

                AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.Gem);

                unlockFX.transform.position = levels.GetChild(selectedLevelIndex).position;
                unlockFX.SetActive(true);

                // Clearing the notice keeps it from replaying on the next enable.
                Frontend.notifyLevelUnlocked = -1;
            }
        });

        // Season numbers are 1-based, so theme 0 shows as Season 1.
        int absoluteSeason = 1 + themeIndex;
        themeNameText.text = string.Format("Season {0}: {1}", absoluteSeason, LevelData.GetThemeDisplayName(themeIndex));

        // The callback stored by ActivateMenu runs last, after the map is fully set up.
        if (onLevelMenuReady != null)
        {
            onLevelMenuReady();
            onLevelMenuReady = null;
        }
    }
    private void OnDisable()
    {
        QualityManager.EnableManagement(false);

        // Each reference is tested first, so objects already destroyed are skipped.
        if(levelScreen) levelScreen.SetActive(false);
        if(theCamera) theCamera.gameObject.SetActive(false);
        if(highLightObject) highLightObject.gameObject.SetActive(false);
        if(dooDoo) dooDoo.SetActive(false);
    }

    private void TransitionOut(System.Action onComplete = null, bool fadeOutMusic = false)
    {
        // Closes the level screen and every level info panel through their animators before
        // fading.
        levelScreenAnimator.SetBool("Closed", true);
        for(int i = 0; i < levelInfoAnimators.Length; i++)
        {
            levelInfoAnimators[i].SetTrigger("Close");
        }
        presentButton.AnimateHide();

        // fadeOutMusic chooses between fading the music, when leaving into a level, and handing
        // the listener back to the main screen.
        if(fadeOutMusic)
        {
            AudioManager.instance.FadeOutMusic(0.2f);
        }
        else
        {
            RotateThemesController.instance.SetListenerToMain(0.2f);
        }

        // After the 0.2 s fade, both the level screen and this map are deactivated, which runs
        // OnDisable, and only then does onComplete run.
        ScreenFader.instance.FadeOut(0.2f, delegate()
        {
            levelScreen.SetActive(false);
            gameObject.SetActive(false);
            if(onComplete != null) onComplete();
        });
    }

    private void OnBackClicked()
    {
        // inTransition blocks a second Back press or Escape while a transition is under way;
        // OnEnable resets it.
        if(inTransition)
        {
            return;
        }
        inTransition = true;

        AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Button_Back);
        if(transitionOut_OnBack == null)
        {
            transitionOut_OnBack = () => 
            {
                // Going back restores the theme carousel controller.
                RotateThemesController.instance.Restore();
            };
        }
        TransitionOut(transitionOut_OnBack);
    }
    
    /// <summary>
    /// Handles a tap in the drag controller's world space, where x is a fractional level position
    /// and y is 0.01 times the tap's fraction of screen height. Returns whether the tap landed on a
    /// marker.
    /// </summary>
    private bool CheckForTapTrigger(Vector3 worldPos)
    {
        const float acceptableRadialDistance = 0.25f;
        const float acceptable_Y_Min = 0.25f;
        const float acceptable_Y_Max = 0.70f;
        // Scaling by 100 recovers the screen-height fraction, so only taps between 25% and 70% of
        // screen height count.
        float checkHeight = worldPos.y * 100.0f;
        
        // A tap hits the nearest marker only within 0.25 levels of it; e.g. x 2.2 hits level 2,
        // while x 2.3 misses.
        int levelIndex = Mathf.RoundToInt(worldPos.x);
        
        if(Mathf.Abs(worldPos.x - levelIndex) > acceptableRadialDistance || checkHeight < acceptable_Y_Min || checkHeight > acceptable_Y_Max)
        {
            return false;
        }
        if(levelIndex < 0 || levelIndex >= levels.childCount)
        {
            return false;
        }

        // Only a tap on the already selected marker acts: it starts the level if the start button
        // is showing, or opens the theme store when the theme is not available. A tap on another
        // marker returns true without changing the selection.
        if(levelIndex == selectedLevelIndex)
        {
            if(startButton.activeSelf)
            {
                StartLevel();
            }
            else if(!GameData.GetThemeAvailable(themeIndex))
            {
                dragController.SetEnabled(false);
                themeStoreDialog.Show(delegate()
                {
                    dragController.SetEnabled(true);
                    // After the store closes, the selection is reapplied so a newly available
                    // theme can show the start button.
                    SelectCurrentLevel();
                });
            }
        }

        return true;
    }
    
    /// <summary>
    /// Intersects the ray through a screen point with the plane y = 0, using Camera.main for the
    /// ray direction and theCamera for its origin; e.g. camera height 15 and direction y -0.5 give
    /// distance 30.
    /// </summary>
    private Vector3 ScreenPointToGround(Vector3 screenPos)
    {
        const float planeHeight = 0.0f;

        Ray ray = Camera.main.ScreenPointToRay(screenPos);
        float dist = (planeHeight - theCamera.position.y) / ray.direction.y;
        Vector3 intersect = theCamera.position + ray.direction * dist;

        return intersect;
    }

    public void SelectCurrentLevel()
    {
        SelectLevel(selectedLevelIndex);
    }
    public void SelectNextLevel()
    {
        if (selectedLevelIndex + 1 < levels.childCount)
        {
            SelectLevel(selectedLevelIndex + 1);
        }
    }
    public void SelectLevel(int levelIndex)
    {
        // The previous marker's info panel closes only when the selection moves to a different
        // marker.
        if(selectedLevelIndex >= 0 && levelIndex != selectedLevelIndex)
        {
            levelInfoAnimators[selectedLevelIndex].SetBool("In", false);
        }
        // The player model is hidden here and shown again only on an unlocked level, where its
        // drop-in animation replays.
        dooDoo.SetActive(false);

        // An out-of-range index clears all level text and buttons and leaves nothing selected;
        // selectedLevel keeps its old value.
        if (levelIndex < 0 || levelIndex >= levels.childCount)
        {
            levelNameText.text = string.Empty;
            bestTimeText.text = string.Empty;

            startButton.SetActive(false);
            starImage.SetActive(false);
            starsText.gameObject.SetActive(false);
            starsText.text = string.Empty;

            highLightObject.gameObject.SetActive(false);

            selectedLevelIndex = -1;
        }
        else
        {
            // Builds a name such as "X_01" for index 0 and stores it even when the level is
            // locked.
            selectedLevel = themeStr + "_0" + (levelIndex + 1);
            int mainIndex = LevelData.GetLevelIndex(selectedLevel);

            levelNameText.text = string.Format("Episode {0}: {1}", levelIndex + 1, LevelData.GetLevelDisplayName(mainIndex));

            // A level is playable only when its theme is available and the level is unlocked;
            // otherwise the message says which of the two blocks it.
            bool isThemeAvailable = GameData.GetThemeAvailable(themeIndex);
            if (isThemeAvailable && GameData.IsLevelUnlocked(mainIndex))
            {
                startButton.SetActive(true);
                highLightObject.gameObject.SetActive(true);
                highLightObject.position = levels.GetChild(levelIndex).position;
                levelInfoAnimators[levelIndex].SetBool("In", true);
                dooDoo.SetActive(true);
                dooDoo.transform.position = highLightObject.position;
                dooDooAnimator.SetTrigger("DropIn");

                float bestTime = GameData.GetBestTime(mainIndex);
                // A best time of 0 or less counts as none and shows nothing; e.g. 41.5 shows "Best
                // Time 41.50".
                bestTimeText.text = bestTime > 0 ? string.Format("Best Time {0:F2}", bestTime) : string.Empty;

                starImage.SetActive(false);
                starsText.gameObject.SetActive(false);
                starsText.text = string.Empty;
            }
            else
            {
                startButton.SetActive(false);
                bestTimeText.text = string.Empty;
                highLightObject.gameObject.SetActive(false);

                starsText.gameObject.SetActive(true);

                if(!isThemeAvailable)
                {
                    starsText.text = "Unlock this Season to Continue!";
                }
                else if(levelIndex == 0)
                {
                    // The first episode of a theme is gated by the previous season rather than by
                    // an episode.
                    starsText.text = "Complete the Previous Season To Play!";
                }
                else
                {
                    starsText.text = "Complete the Previous Episode To Play!";
                }
            }

            selectedLevelIndex = levelIndex;
        }
    }
    public void SelectNearbyLevel()
    {
        // Rounds the fractional camera position to the nearest marker, clamped into range, and
        // changes the selection only when that marker differs.
        int levelIndex = Mathf.RoundToInt(cameraTarget);
        levelIndex = Mathf.Clamp(levelIndex, 0, levels.childCount - 1);

        if (levelIndex != selectedLevelIndex)
        {
            SelectLevel(levelIndex);
        }
    }

    public void SnapCamera()
    {
        if (selectedLevelIndex < 0)
        {
            return;
        }

        // Jumps without easing and zeroes the velocity, so Update's SmoothDamp carries no old
        // motion.
        cameraTarget = selectedLevelIndex;
        theCamera.position = LEVEL_INFO_OFFSET * cameraTarget + cameraTargetOffset;
        cameraVelocity = 0.0f;
    }

    public void StartLevel()
    {
        // Ignored mid-transition or before any level name has been set.
        if (inTransition || selectedLevel == null)
        {
            return;
        }

        inTransition = true;
        dragController.SetEnabled(false);

        AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);

        // After the fade-out, the timer screen opens with this map as its return target.
        TransitionOut(delegate()
        {
            wickScreen.GetComponent<TimerSelectScreen>().goBackScreen = gameObject;
            wickScreen.SetActive(true);
        });
    }

    private void UpdateLevelInfo()
    {
        // Child i under levels is treated as the level numbered i + 1 within the theme.
        for (int i = 0; i < levels.childCount; i++)
        {
            int levelIndex = LevelData.GetLevelIndex(themeStr + "_0" + (i + 1));
            Transform levelInfo = levels.GetChild(i);
            Transform levelScore = levelInfo.Find("Score");

            Image[] gemImages = levelScore.FindChild("Gems").GetComponentsInChildren<Image>();
            // Needs at least GEMS_PER_LEVEL images under Gems and STARS_PER_LEVEL under Stars,
            // taken in hierarchy order.
            for (int j = 0; j < GameData.GEMS_PER_LEVEL; j++)
            {
                bool gemCollected = GameData.GetGemCollected(j, levelIndex);
                gemImages[j].sprite = gemCollected ? gemCollectedImage : gemUnCollectedImage;
            }

            Image[] starImages = levelScore.FindChild("Stars").GetComponentsInChildren<Image>();
            int starCount = GameData.GetStarCount(levelIndex);
            for (int j = 0; j < GameData.STARS_PER_LEVEL; j++)
            {
                // Stars fill from the first image; e.g. with 2 stars of 3, images 0 and 1 get the
                // collected sprite.
                starImages[j].sprite = j < starCount ? starCollectedImage : starUnCollectedImage;
            }

            bool isUnlocked = GameData.IsLevelUnlocked(levelIndex);
            levelInfo.FindChild("LockedMesh").gameObject.SetActive(!isUnlocked);
            levelInfo.FindChild("UnlockedMesh").gameObject.SetActive(isUnlocked);
            // Locked levels show the locked mesh and hide their score.
            levelScore.gameObject.SetActive(isUnlocked);
        }
    }

    private Canvas canvas;
    private DragController dragController;
    /// <summary>
    /// Builds the drag controller and wires its callbacks to the camera and the selection. It runs
    /// from Awake, before OnEnable and Update use dragController.
    /// </summary>
    private void SetupDragController()
    {
        canvas = RotateThemesController.instance.GetComponent<Canvas>();

        dragController = new DragController();
        dragController.flickStopThreshold = 2.5f;
        // The drag rect starts dragControllerYOffset canvas units, scaled to pixels, from y = 0
        // and covers the remaining screen height.
        dragController.rect.y = dragControllerYOffset * canvas.scaleFactor;
        dragController.rect.height = Screen.height - dragController.rect.y;
        dragController.screenToWorld = delegate(Vector3 screen)
        {
            Camera c = Camera.main;
            // A horizontal angle approximated as aspect times vertical FOV in radians.
            float horizontalFOV = c.aspect * c.fieldOfView * Mathf.Deg2Rad;
            // Visible width in world units at camDistance, divided below by the length of
            // LEVEL_INFO_OFFSET (about 50.9) to express it in level steps.
            float viewWidth = Mathf.Tan(horizontalFOV * 0.5f) * camDistance * 2f;
            float scaleToWorld = LEVEL_INFO_OFFSET.magnitude;
            viewWidth /= scaleToWorld;

            // The screen centre maps to cameraTarget and each edge lies half the visible width
            // away. y is shrunk to 0.01 times the height fraction, as CheckForTapTrigger expects.
            return new Vector3(
                cameraTarget + (screen.x / Screen.width - 0.5f) * viewWidth,
                0.01f * screen.y / Screen.height
            );
        };

        dragController.onTap = delegate(Vector3 world)
        {
            CheckForTapTrigger(world);
        };
        dragController.onDragOffset = delegate(Vector3 dragDiff)
        {
            // Dragging moves the target directly, clamped to the first and last markers, and the
            // selection follows the nearest marker.
            cameraTarget += dragDiff.x;
            cameraTarget = Mathf.Clamp(cameraTarget, 0, levels.childCount - 1);

            theCamera.position = LEVEL_INFO_OFFSET * cameraTarget + cameraTargetOffset;

            SelectNearbyLevel();
        };
        dragController.onDragDetected = delegate(Vector3 world)
        {
        };
        dragController.onDragComplete = delegate(Vector3 world)
        {
            SelectNearbyLevel();

            cameraVelocity = dragController.GetFlickVelocity().x;
            // A flick gets no momentum at either end of the line.
            if (cameraTarget <= 0 
                || cameraTarget >= levels.childCount - 1)
            {
                cameraVelocity = 0;
            }

            // levelDiff is how far the selected marker lies from the camera; a negative timeToSnap
            // means the flick points away from it.
            float levelSnap = selectedLevelIndex;
            float levelDiff = levelSnap - cameraTarget;
            float timeToSnap = Mathf.Abs(levelDiff) < Mathf.Epsilon ? 0 : levelDiff / cameraVelocity;
            // A fast enough flick away from the selection moves it one level further, and the
            // speed needed falls as the camera nears the halfway point. E.g. target 2.3, selected
            // 2, diff -0.3: a speed of 1.2 exceeds (0.5 - 0.3) * 5 = 1.0, so with positive
            // velocity level 3 is selected.
            if(timeToSnap < 0 && Mathf.Abs(cameraVelocity) >= (0.5f - Mathf.Abs(levelDiff)) * 2.0f * 2.5f)
            {
                if(cameraVelocity >= 0)
                {
                    if(selectedLevelIndex < levels.childCount - 1)
                    {
                        SelectLevel(selectedLevelIndex + 1);
                    }
                }
                else
                {
                    if(selectedLevelIndex > 0)
                    {
                        SelectLevel(selectedLevelIndex - 1);
                    }
                }
            }
        };
    }

    private void Update()
    {
        // The present button's state updates only while no screen fade is running.
        if (!ScreenFader.instance.IsFading())
        {
            presentButton.UpdateState();
        }
        // Escape acts as Back only while dragging is enabled, so it is ignored while a dialog
        // holds input.
        if (dragController.IsEnabled() && Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackClicked();
        }

        // Handle rescaled screen
        dragController.rect.y = dragControllerYOffset * canvas.scaleFactor;
        dragController.rect.height = Screen.height - dragController.rect.y;

        dragController.Update();
        // While a drag is in progress the camera follows the finger, so easing is skipped.
        if (dragController.IsActive())
        {
            return;
        }

        // Otherwise the camera eases toward the selected marker with a 0.2 s smoothing time;
        // frames with zero deltaTime, such as when the time scale is 0, are skipped.
        if (selectedLevelIndex >= 0 && Time.deltaTime > 0.0f)
        {
            cameraTarget = Mathf.SmoothDamp(cameraTarget, selectedLevelIndex, ref cameraVelocity, 0.2f);

            theCamera.position = LEVEL_INFO_OFFSET * cameraTarget + cameraTargetOffset;
        }
    }

    // Level Select System
    private GameObject levelSelect_System;
    private GameObject wickScreen;
    private GameObject levelScreen;

    // Level Select System > LevelScreen Settings
    private Animator levelScreenAnimator;

    // Level Select System > MainCamera Settings
    private Transform theCamera;
    private GameObject unlockFX;
    private SkyGradient skyGradient;
    /// <summary>
    /// Fractional level index the camera is centred on, from 0 to the marker count minus one.
    /// </summary>
    private float cameraTarget;
    /// <summary>
    /// Speed in level steps per second, shared by SmoothDamp and by the flick at drag end.
    /// </summary>
    private float cameraVelocity;
    private Vector3 cameraTargetOffset;

    // Level Info
    private Transform levels;
    private Animator[] levelInfoAnimators;
    private Text levelNameText;
    private Text themeNameText;
    private Text bestTimeText;
    private GameObject startButton;
    private GameObject backButton;
    /// <summary>
    /// World step between neighbouring markers; the camera moves by this much per level.
    /// </summary>
    private Vector3 LEVEL_INFO_OFFSET = new Vector3(36f, 0, -36f);
    private GameObject starImage;
    private Text starsText;
    private string themeStr;
    private int themeIndex;
    private Transform highLightObject;

    private PresentButton presentButton;
    private PresentDialog presentDialog;
    private TrialDialog trialDialog;
    private ThemeStore themeStoreDialog;

    private GameObject dooDoo;
    private Animator dooDooAnimator;
    private CustomisePlayer dooDooCustomiser;

    public Sprite gemCollectedImage;
    public Sprite gemUnCollectedImage;
    public Sprite starCollectedImage;
    public Sprite starUnCollectedImage;

    /// <summary>
    /// Set when a transition starts; it guards Back, StartLevel and the trial start against
    /// repeats.
    /// </summary>
    private bool inTransition;
    
    private System.Action transitionOut_OnBack;
    private System.Action transitionOut_OnStartLevel;
}
