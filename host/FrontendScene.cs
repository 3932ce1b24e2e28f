/*
 * Builds the front end as a tree of named GameObjects. Build lays out the audio roots, the season
 * carousel with one map and music source per slot, the shared episode-map objects and the
 * FrontEnd_System menus, wiring RotateThemesController's fields and button listeners as it goes.
 * It then hands the stores, popups, level screen and rewards screen to private helpers that
 * receive the objects they hook into. BuildLevelMap is called on its own for one season and adds
 * that season's episode markers. Every object comes from Node, so a later call with an existing
 * path under a non-null parent reaches the same object, while a null parent always starts a new
 * root.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    // The front end's scenes as the game's code finds them: the objects it looks up by name or path and
    // the ones its inspector fields point at, with the game's components, and the animator states and
    // events it waits for. Art is blank placeholders.
    public static class FrontendScene
    {
        /// <summary>
        /// MAPS sizes both the carousel loop and the sky colour arrays, so each map slot has a pair
        /// of sky colours at the same index.
        /// </summary>
        const int MAPS = 6; // the five seasons and the "coming soon" one

        public static void Build()
        {
            // Sound first: the carousel hands its season music to MusicManager when it wakes.
            AudioSource music = Add<AudioSource>(null, "Music");
            // Resources.Load returns null when no clip exists at the path, which leaves the source
            // without a clip.
            music.clip = Resources.Load<AudioClip>("Music/Frontend");
            music.loop = true;
            Transform audio = Node(null, "AudioManager");
            audio.gameObject.AddComponent<AudioSourcePool>();
            // The AudioManager reference is kept because its sound and music toggle objects are
            // only assigned once the settings screen is built further down.
            AudioManager audioManager = audio.gameObject.AddComponent<AudioManager>();
            // The same effect list is built for level scenes, one effect per sound type.
            audioManager.soundEffects = LevelScene.SoundEffects();
            Add<MusicManager>(null, "MusicManager");
            Add<ScreenFader>(null, "ScreenFader");
            // A root-level black Image with FadeOverlay on the same object.
            Image overlay = Add<Image>(null, "FadeOverlay");
            overlay.color = Color.black;
            overlay.gameObject.AddComponent<FadeOverlay>();

            // The season carousel's 3D maps, one a season, each with its music.
            Transform themeMap = Node(null, "ThemeMap");
            // The camera sits 40 up and 80 back from ThemeMap's origin and is pitched down by
            // MakeCamera. The sky attached to it is the one handed to the controller.
            Transform mapCamera = MakeCamera(themeMap, "Camera", new Vector3(0f, 40f, -80f));
            SkyGradient sky = Sky(mapCamera);
            for (int i = 0; i < MAPS; i++) {
                // MapRoot is created on the first pass and found on the later ones, so Map_1 to
                // Map_6 share one parent.
                Transform map = Node(themeMap, "MapRoot/Map_" + (i + 1));
                Add<ParticleSystem>(map, "AnimatedPropsRoot/FX");
                AudioSource source = Add<AudioSource>(map, "Music");
                // Slots below LevelData.THEME_COUNT load music named after their season; any later
                // slot loads Music/ComingSoon.
                source.clip = Resources.Load<AudioClip>("Music/" + (i < LevelData.THEME_COUNT ? LevelData.themeName[i] : "ComingSoon"));
                source.loop = true;
            }
            Lights(themeMap);
            // Node creates MainListenerPos as the listener's parent, which the controller later
            // receives through listener.parent.
            Transform listener = Node(themeMap, "MainListenerPos/Listener");
            listener.gameObject.AddComponent<AudioListener>();

            // Shared by the seasons' episode maps.
            Transform levelSystem = Node(null, "LevelSelect_System");
            // MakeCamera creates LevelCamera, and the next Node call finds that same object and
            // switches it off. Both cameras carry the MainCamera tag, and Camera.main only returns
            // an enabled one, so it resolves to the carousel camera.
            Sky(MakeCamera(levelSystem, "LevelCamera", new Vector3(0f, 15f, -100f)));
            Off(Node(levelSystem, "LevelCamera"));
            // The player model shown on the selected episode.
            Transform dodoRoot = Node(levelSystem, "DodoRoot");
            // DodoRoot is inactive, but the model under it is still built complete with its
            // Animator and CustomisePlayer.
            Off(dodoRoot);
            GameObject dodo = LevelScene.Dodo(Node(dodoRoot, "Offset"));
            dodo.AddComponent<Animator>();
            dodo.AddComponent<CustomisePlayer>();
            Off(Node(levelSystem, "HighlightRing"));
            // The particle system is added first, then the same object is found again by name and
            // switched off.
            Add<ParticleSystem>(levelSystem, "UnlockFXRoot");
            Off(Node(levelSystem, "UnlockFXRoot"));
            Transform levelListener = Node(levelSystem, "LevelSelectListenerPos");

            // The menus: RotateThemesController on FrontEnd_System, before everything under it.
            Transform system = Node(null, "FrontEnd_System");
            system.gameObject.AddComponent<Canvas>();
            RotateThemesController themes = system.gameObject.AddComponent<RotateThemesController>();
            system.gameObject.AddComponent<Frontend>();
            // Every object the controller's fields point at has already been built above, so none
            // of these assignments is null.
            themes.skyGradient = sky;
            themes.themeMapObject = themeMap.gameObject;
            themes.listener = listener;
            themes.mainListenerPos = listener.parent;
            themes.levelSelectListenerPos = levelListener;

            Transform home = Node(system, "HomeScreen");
            Off(home);
            // The delegate captures home, so Play always hides this same screen before the
            // controller restores the carousel.
            Btn(home, "Button_Play", delegate { home.gameObject.SetActive(false); themes.Restore(); });

            Transform ui = Node(system, "ThemeUI");
            ui.gameObject.AddComponent<Animator>();
            themes.themeUI = ui.gameObject;
            themes.titleText = Label(ui, "TopBar/Title");
            // The Stars and Gems labels are kept only as objects at these paths; the controller
            // holds no reference to them.
            Label(ui, "TopBar/Scores/Text_Stars");
            Label(ui, "TopBar/Scores/Text_Gems");
            // Text and CoinTotalText share the TopBar/CoinTotal object; the controller keeps the
            // CoinTotalText.
            themes.coinTotal = Add<Text>(ui, "TopBar/CoinTotal").gameObject.AddComponent<CoinTotalText>();
            Label(ui, "ComingSoonText").text = "Coming Soon";
            Btn(ui, "BottomBar/Button_Start", themes.Select);
            PresentButton(ui);
            // DLCParent is made on its own first, so the button and lock below are found under it
            // as children.
            themes.DLCParent = Node(ui, "DLCParent").gameObject;
            themes.DLCButton = Btn(ui, "DLCParent/DLCButton", themes.ShowDlcDialog).gameObject;
            themes.DLCLock = Node(ui, "DLCParent/DLCLock").gameObject;
            // The popout is inactive, but its Text and Buy button are still created inside it. Buy
            // opens the same DLC dialog as DLCButton.
            themes.DLCNotificationPopout = Off(Node(ui, "DLCNotificationPopout"));
            themes.DLCText = Label(ui, "DLCNotificationPopout/Text");
            Btn(ui, "DLCNotificationPopout/Button_Buy", themes.ShowDlcDialog);

            // ButtonSlider is found again when the screen buttons are added, so Button_Settings,
            // Button_Store and Button_Gems end up as its children.
            Transform slider = Node(ui, "ButtonSlider");
            slider.gameObject.AddComponent<Animator>();
            ButtonSlider buttonSlider = slider.gameObject.AddComponent<ButtonSlider>();
            Btn(slider, "Button_Toggle", buttonSlider.ToggleSlider);
            buttonSlider.starBonusNotice = Off(Node(slider, "StarBonusNotice"));
            buttonSlider.trophyBonusNotice = Off(Node(slider, "TrophyBonusNotice"));

            Transform tutorial = Node(system, "StoreTutorial");
            // The tutorial screen starts hidden, and its OK button asks the controller to hide it
            // again.
            themes.storeTutorialinfo = Off(tutorial);
            Btn(tutorial, "Button_OK", delegate { themes.DisplayStoreTutorial(false); });

            PopupDialog controlsPopup = Dialog<PopupDialog>(system, "ControlsPopup");
            themes.controlsPopupinfo = controlsPopup.gameObject;
            Btn(controlsPopup.transform, "Button_OK", controlsPopup.Dismiss);
            // Button_Controls dismisses with result 1, while OK uses the plain Dismiss.
            Btn(controlsPopup.transform, "Button_Controls", delegate { controlsPopup.DismissWithResult(1); });

            Transform settings = Node(system, "SettingsScreen");
            // Off returns the now-inactive GameObject, so SettingsScreen is added to a disabled
            // object, and Unity holds back its Awake until the screen is activated.
            Off(settings).AddComponent<SettingsScreen>();
            // These buttons get no listener here; AudioManager only receives their GameObjects.
            audioManager.soundOn = Btn(settings, "MainPage/Button_SoundOn", null).gameObject;
            audioManager.soundOff = Btn(settings, "MainPage/Button_SoundOff", null).gameObject;
            audioManager.musicOn = Btn(settings, "MainPage/Button_MusicOn", null).gameObject;
            audioManager.musicOff = Btn(settings, "MainPage/Button_MusicOff", null).gameObject;
            Btn(settings, "MainPage/Button_Controls", null);
            // Each control button gets a Tick child, and ControlsPage is switched off only after
            // all of them exist.
            foreach (string control in new[] { "Button_Tilt", "Button_Buttons" }) {
                Btn(settings, "ControlsPage/" + control, null);
                Node(settings, "ControlsPage/" + control + "/Tick");
            }
            Off(Node(settings, "ControlsPage"));
            Btn(settings, "Button_Back", null);

            Transform store = Node(null, "StoreScene");
            // The store is a root of its own, not under FrontEnd_System. Its Back button hides it
            // and restores the carousel.
            themes.storeScene = Off(store);
            Btn(store, "Button_Back", delegate { store.gameObject.SetActive(false); themes.Restore(); });
            Transform gems = Node(null, "GemsScene");
            Off(gems);
            // The screen name loses Screen or Scene, so SettingsScreen gives Button_Settings and
            // GemsScene gives Button_Gems. The foreach variable is fresh in each pass, so each
            // delegate opens its own screen.
            foreach (Transform screen in new[] { settings, store, gems }) {
                Btn(ui, "ButtonSlider/Button_" + screen.name.Replace("Screen", "").Replace("Scene", ""), delegate { themes.GoToScreen(screen.gameObject); });
            }

            // The helpers hook into objects built above: CoinStore adds the top bar's coin button,
            // Popups puts the Play Games widget on the home screen and RewardsScreen fills the
            // gems scene.
            CoinStore(system, ui, themes);
            ThemeStore(system);
            Popups(system, home);
            LevelScreen(system);
            RewardsScreen(system, gems);

            // Debug displays.
            Label(null, "DeviceManager/Text");
            Add<DeviceIdentifier>(null, "DeviceIdentifier").displayDebug = true;
            Transform fps = Node(null, "FPS");
            // HUDFPS is given the TextMesh on its own object.
            fps.gameObject.AddComponent<HUDFPS>().labelMesh = fps.gameObject.AddComponent<TextMesh>();
        }

        // The episode map of one season, loaded on top of the front end.
        public static void BuildLevelMap(int theme)
        {
            // theme indexes themeName directly, so it must be a valid season index.
            Transform map = Node(null, LevelData.themeName[theme] + "_LevelMap");
            LevelSelectCameraController controller = map.gameObject.AddComponent<LevelSelectCameraController>();
            controller.gemCollectedImage = Art("UI/Gem_Collected");
            controller.gemUnCollectedImage = Art("UI/Gem_Uncollected");
            controller.starCollectedImage = Art("UI/Star_Collected");
            controller.starUnCollectedImage = Art("UI/Star_Uncollected");
            // episode counts only the levels whose theme matches. For example, if a season's
            // levels sit at indices 10 to 14 in LevelData, they become Level_1 to Level_5.
            int episode = 0;
            for (int i = 0; i < LevelData.LEVEL_COUNT; i++) {
                if ((int)LevelData.GetLevelTheme(i) != theme) {
                    continue;
                }
                // The pre-increment inside the name makes the first matching level Level_1, and
                // Canvas_Level_Info is created once and reused.
                Transform info = Node(map, "Canvas_Level_Info/Level_" + ++episode);
                // Each marker steps 36 along x and back 36 along z, so Level_1 is at the origin
                // and Level_3 at (72, 0, -72) in world space.
                info.position = new Vector3(36f, 0f, -36f) * (episode - 1);
                info.gameObject.AddComponent<Animator>();
                // Six images per marker: Score/Gems/Gems_1 to Gems_3 and Score/Stars/Stars_1 to
                // Stars_3.
                foreach (string score in new[] { "Gems", "Stars" }) {
                    for (int j = 1; j <= 3; j++) {
                        Add<Image>(info, "Score/" + score + "/" + score + "_" + j);
                    }
                }
                Node(info, "LockedMesh");
                Node(info, "UnlockedMesh");
            }
        }

        static void CoinStore(Transform system, Transform ui, RotateThemesController themes)
        {
            // The store starts hidden.
            Transform t = Node(system, "CoinStore");
            Off(t);
            Animator animator = t.gameObject.AddComponent<Animator>();
            // This animator moves on Open and Close parameters to CoinStorePopIn and
            // CoinStorePopOut, unlike the Closed bool that Dialog uses.
            animator.AddTransition("Open", "CoinStorePopIn");
            animator.AddTransition("Close", "CoinStorePopOut");
            CoinStore store = t.gameObject.AddComponent<CoinStore>();
            // The event is created here, because a persistent listener cannot be added to a null
            // event.
            store.onClosed = new UnityEvent();
            store.onClosed.AddPersistentListener(themes.OnCoinStoreClosed);
            // The status object is inactive, and its Text is added to that same object, found
            // again by path.
            store.transactionStatus = Off(Node(t, "WindowRoot/TransactionStatus"));
            store.transactionStatusText = Label(t, "WindowRoot/TransactionStatus");
            string[] buttons = { "FreeCoins", "CoinDoubler", "CoinPackA", "CoinPackB", "CoinPackC", "CoinPackE", "CoinPackF" };
            // The index picks the extras. FreeCoins gets only a Title and a Price, CoinDoubler
            // also gets a Tick, and the five packs from index 2 on also get an Amount.
            for (int i = 0; i < buttons.Length; i++) {
                Transform b = Btn(t, "WindowRoot/Buttons/Button_" + buttons[i], null).transform;
                Label(b, "Title").text = buttons[i];
                Label(b, "Price");
                if (i == 1) {
                    Node(b, "Tick");
                }
                if (i > 1) {
                    Label(b, "Amount");
                }
            }
            Btn(t, "WindowRoot/CloseTab/Button", null);
            // This no-ad popup belongs to the coin store and is separate from the one under
            // PresentDialog.
            PopupDialog noAd = Dialog<PopupDialog>(t, "NoAdAvaialblePopup");
            Btn(noAd.transform, "Button_OK", noAd.Dismiss);
            // The Coins button sits in the carousel's top bar and passes this CoinStore to the
            // controller.
            Btn(ui, "TopBar/Button_Coins", delegate { themes.ShowCoinStore(store); });
        }

        static void ThemeStore(Transform system)
        {
            Transform t = Node(system, "ThemeStore");
            Off(t);
            Animator animator = t.gameObject.AddComponent<Animator>();
            animator.AddTransition("Open", "Open");
            animator.AddTransition("Close", "Close");
            // The DisableSelf event sits in the Close state, a quarter of the way in.
            animator.AddEvent("Close", 0.25f, "DisableSelf");
            ThemeStore store = t.gameObject.AddComponent<ThemeStore>();
            store.transactionStatus = Off(Node(t, "WindowRoot/TransactionStatus"));
            store.transactionStatusText = Label(t, "WindowRoot/TransactionStatus");
            Label(t, "WindowRoot/Title");
            // Each purchase button gets a Price label as its child.
            foreach (string b in new[] { "Button_Coins", "Button_Store" }) {
                Label(Btn(t, "WindowRoot/Buttons/" + b, null).transform, "Price");
            }
            Btn(t, "WindowRoot/CloseTab/Button", null);
        }

        // The dialogs opened over the menus, each closing with its own buttons.
        static void Popups(Transform system, Transform home)
        {
            TrialDialog trial = Dialog<TrialDialog>(system, "TrialDialog");
            // There is one sprite fewer than there are seasons. Index 0 loads UI/Season_2, so with
            // N seasons the array holds Season_2 to Season_N and the first season has no sprite.
            trial.seasonSprites = new Sprite[LevelData.THEME_COUNT - 1];
            for (int i = 0; i < trial.seasonSprites.Length; i++) {
                trial.seasonSprites[i] = Art("UI/Season_" + (i + 2));
            }
            Label(trial.transform, "Body/Text");
            Add<Image>(trial.transform, "Body/Icon");
            // Yes dismisses with result 1 and No with the plain Dismiss.
            Btn(trial.transform, "Body/Button_Yes", delegate { trial.DismissWithResult(1); });
            Btn(trial.transform, "Body/Button_No", trial.Dismiss);

            PresentDialog present = Dialog<PresentDialog>(system, "PresentDialog");
            Btn(present.transform, "Body/Button_Ad", present.PlayAd);
            Btn(present.transform, "Body/Button_Close", present.Dismiss);
            // This no-ad popup is nested inside PresentDialog, so it sits under that dialog's
            // path.
            PopupDialog noAd = Dialog<PopupDialog>(present.transform, "NoAdAvaialblePopup");
            Btn(noAd.transform, "Button_OK", noAd.Dismiss);

            PlayGamesDialog games = Dialog<PlayGamesDialog>(system, "PlayGamesDialog");
            // The four Body buttons get no listener here.
            foreach (string b in new[] { "Achievements", "Leaderboards", "SavedGames", "SignOut" }) {
                Btn(games.transform, "Body/" + b, null);
            }
            Btn(games.transform, "Button_Close", games.Dismiss);

            // The widget lives on the home screen and is handed the dialog's GameObject.
            Transform widget = Node(home, "PlayGamesWidget");
            widget.gameObject.AddComponent<PlayGamesWidget>().playGamesDialog = games.gameObject;
            Btn(widget, "SignInButton", null);
            Btn(widget, "UserButton", null);
            Label(widget, "UserButton/Label");
            Add<RawImage>(widget, "UserButton/User/Image").texture = Resources.Load<Texture2D>("UI/PlayGamesUser");
        }

        // The episode map's menu (its buttons are joined by LevelSelectCameraController) and the wick screen.
        static void LevelScreen(Transform system)
        {
            Transform t = Node(system, "LevelScreen");
            // LevelScreen is switched off before its Animator and children are added.
            Off(t).AddComponent<Animator>();
            foreach (string text in new[] { "LevelTopBar/LevelNameText", "LevelTopBar/ThemeNameText", "LevelBottomBar/BestTime", "LevelBottomBar/Text_Stars" }) {
                Label(t, text);
            }
            Btn(t, "LevelBottomBar/Button_Start", null);
            Btn(t, "LevelBottomBar/Button_Back", null);
            Add<Image>(t, "LevelBottomBar/Image_Star");
            // This is a second PresentRoot, separate from the one in ThemeUI.
            PresentButton(t);

            Transform wick = Node(system, "WickScreen");
            TimerSelectScreen timer = Off(wick).AddComponent<TimerSelectScreen>();
            for (int i = 0; i < 3; i++) {
                // star copies i because a for loop's variable is shared by every lambda. Without
                // the copy, all three buttons would pass 3. Button_Star1 passes 0.
                int star = i;
                Btn(wick, "Button_Star" + (i + 1), delegate { timer.SelectTimer(star); });
            }
            // -1 stands for the no-timer choice.
            Btn(wick, "Button_NoTimer", delegate { timer.SelectTimer(-1); });
            Btn(wick, "Button_Back", timer.GoBack);
            // The loading screen sits inside the wick screen and starts hidden.
            Off(Node(wick, "LoadingScreen")).AddComponent<LoadingScreen>();
        }

        // The rewards (gems) screen: its 3D carousel of season pages and the menu bar over it.
        static void RewardsScreen(Transform system, Transform gems)
        {
            // This hidden RewardsScreen under FrontEnd_System only carries a back button. The 3D
            // pages are built in the separate gems scene.
            Btn(Off(Node(system, "RewardsScreen")).transform, "BottomBar/Button_Back", null);
            Transform items = Node(gems, "Canvas/Items");
            // items.parent is the Canvas object made by the path, so the Canvas component goes
            // there.
            items.parent.gameObject.AddComponent<Canvas>();
            gems.gameObject.AddComponent<RewardsScene>().itemsParent = items;
            for (int i = 0; i < LevelData.THEME_COUNT; i++) {
                Transform page = Node(items, "Season_" + (i + 1));
                // Pages are 800 apart along local x: Season_1 at 0 and Season_3 at 1600.
                page.localPosition = new Vector3(800f * i, 0f, 0f);
                foreach (string score in new[] { "Stars", "Trophies" }) {
                    // Label makes Stars/Score_Label or Trophies/Score_Label, and Add puts a Medal
                    // image under it.
                    Add<Image>(Label(page, score + "/Score_Label").transform, "Medal");
                }
            }
            SetCollectibleScores scores = items.gameObject.AddComponent<SetCollectibleScores>();
            scores.lockedImage = Art("UI/Medal_Locked");
            scores.unlockedImage = Art("UI/Medal_Unlocked");
        }

        static void PresentButton(Transform parent)
        {
            Transform t = Node(parent, "PresentRoot");
            // PresentRoot starts hidden, and its Animator sits on the inactive object.
            Off(t).AddComponent<Animator>();
            Btn(t, "Button", null);
            Add<Image>(t, "Button/Icon/Image").sprite = Art("UI/Present");
            // PresentButton sits on the root, alongside the Button and icon built under it.
            t.gameObject.AddComponent<PresentButton>().trialButtonSprite = Art("UI/Trial");
        }

        // A key light kept at every quality, a fill light and props that only the better qualities show.
        static void Lights(Transform parent)
        {
            // Only the key light is made directional; the fill light keeps the Light component's
            // default type.
            Light key = Add<Light>(parent, "DirectionalLightKey");
            key.type = LightType.Directional;
            key.gameObject.AddComponent<LightScreenFadeRegister>();
            Add<Light>(parent, "FillLight").gameObject.AddComponent<LightScreenFadeRegister>();
            QualitySpecificAsset props = Add<QualitySpecificAsset>(parent, "HighQualityProps");
            props.qualityMin = 3;
            // qualityMax is the last quality index. With six quality names, the props show at
            // levels 3 to 5.
            props.qualityMax = QualitySettings.names.Length - 1;
        }

        static Transform MakeCamera(Transform parent, string name, Vector3 position)
        {
            Camera camera = Add<Camera>(parent, name);
            // Every camera built here is tagged MainCamera.
            camera.tag = "MainCamera";
            camera.fieldOfView = 40f;
            camera.transform.localPosition = position;
            // A positive x angle pitches the camera 15 degrees down toward its parent's origin.
            camera.transform.localRotation = Quaternion.Euler(15f, 0f, 0f);
            return camera.transform;
        }

        static SkyGradient Sky(Transform camera)
        {
            // The Sky renderer is a child of the camera, with SkyGradient on the same object.
            SkyGradient sky = Add<MeshRenderer>(camera, "Sky").gameObject.AddComponent<SkyGradient>();
            sky.topColors = new Color[MAPS];
            sky.bottomColors = new Color[MAPS];
            for (int i = 0; i < MAPS; i++) {
                // Dividing by MAPS - 1f keeps the fraction a float; integer division would give 0
                // for every slot but the last. Slot 0 is blue over white, slot 2 is 40 percent of
                // the way, and slot 5 is white over yellow.
                sky.topColors[i] = Color.Lerp(Color.blue, Color.white, i / (MAPS - 1f));
                sky.bottomColors[i] = Color.Lerp(Color.white, Color.yellow, i / (MAPS - 1f));
            }
            return sky;
        }

        // A PopupDialog-style dialog: starts hidden; its animator opens and closes on the "Closed" bool and
        // the close ends with the DisableSelf event.
        static T Dialog<T>(Transform parent, string name) where T : Component
        {
            // The dialog object starts inactive.
            GameObject g = Off(Node(parent, name));
            Animator animator = g.AddComponent<Animator>();
            animator.AddTransition("Closed=false", "Open");
            animator.AddTransition("Closed=true", "Close");
            animator.AddEvent("Close", 0.25f, "DisableSelf");
            // The component is added last and returned so that callers can wire its Dismiss
            // methods to buttons.
            return g.AddComponent<T>();
        }

        // The object at path under parent (a new root when parent is null), made where missing.
        static Transform Node(Transform parent, string path)
        {
            // Node never searches the scene's roots. With a null parent, the first path segment is
            // always a new object.
            return LevelScene.Make(parent, path).transform;
        }

        static T Add<T>(Transform parent, string path) where T : Component
        {
            // When the path already exists, the component is added to that found object.
            return Node(parent, path).gameObject.AddComponent<T>();
        }

        static Text Label(Transform parent, string path)
        {
            return Add<Text>(parent, path);
        }

        // A button, with its inspector listener when given one (null: the game's code adds its own).
        static Button Btn(Transform parent, string path, UnityAction onClick)
        {
            // Unlike LevelScene's Btn, this adds only the Button, with no Image.
            Button button = Add<Button>(parent, path);
            if (onClick != null) {
                button.onClick.AddPersistentListener(onClick);
            }
            return button;
        }

        static GameObject Off(Transform t)
        {
            t.gameObject.SetActive(false);
            // Returning the GameObject lets callers add a component or assign a field on the same
            // line.
            return t.gameObject;
        }

        static Sprite Art(string path)
        {
            // Resources.Load returns null when no sprite exists at the path.
            return Resources.Load<Sprite>(path);
        }
    }
}
