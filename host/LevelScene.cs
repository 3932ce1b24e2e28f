/*
 * Builds one level scene from code as a tree of named GameObjects. Build finds the level's season
 * from the scene name, then creates the camera, audio, lighting and effect roots, the shared FX
 * and coin templates, the player, the GameManager with its canvas of HUD and menus, and a fixed
 * test course. Every object is made through Make, which walks a slash-separated path, reusing
 * children that exist and creating the others. That lets a later call or Find reach an earlier
 * object by the same path. Buttons get persistent listeners pointing at GameManager, dialog and
 * screen methods. Each screen is deactivated only after its children are built. FrontendScene
 * reuses Make, Dodo and SoundEffects.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    // An episode (or the tutorial): the objects the level's scripts look up by name or path or reach
    // through their inspector fields, with the animator states and events they wait for, and a short
    // course from the level's pieces. Ground tops are at y = 0; the player runs along +x.
    public static class LevelScene
    {
        /// <summary>
        /// The player and every trigger are put on this layer.
        /// </summary>
        const int IGNORE_RAYCAST = 2;

        // Ground pieces: tag and where each ends along x (the first starts at -10).
        static readonly string[] groundTags = { "Untagged", "Slow", "Fast", "Bounce", "Untagged", "Ski", "Slower", "Untagged" };
        /// <summary>
        /// Ends rise, and each piece starts where the one before ends. For example, Ground3, tagged
        /// Bounce, spans 40 to 42.
        /// </summary>
        static readonly float[] groundEnds = { 20, 26, 40, 42, 75, 85, 88, 130 };

        static readonly Pickup.PickupType[] pickupTypes = {
            Pickup.PickupType.CoinSmall, Pickup.PickupType.CoinSmall, Pickup.PickupType.CoinSmall, Pickup.PickupType.CoinSmall,
            Pickup.PickupType.CoinLarge, Pickup.PickupType.Gem, Pickup.PickupType.SpeedBoost, Pickup.PickupType.CoinBlue,
        };
        /// <summary>
        /// Paired with pickupTypes by index, so the Gem is at x 17 and the SpeedBoost at 24.
        /// </summary>
        static readonly float[] pickupXs = { 6, 7, 8, 9, 14, 17, 24, 32 };

        public static void Build(string scene)
        {
            // A scene name not found in LevelData gives a negative index, which falls back to
            // season 0's theme name.
            int level = LevelData.GetLevelIndex(scene);
            string theme = LevelData.themeName[level >= 0 ? (int)LevelData.GetLevelTheme(level) : 0];

            // The camera comes first: ScreenFader and the tap check read Camera.main.
            // It looks along +z at the course from baseZ.
            GameObject camera = Make(null, "Camera", typeof(Camera), typeof(CameraController), typeof(AudioListener));
            camera.tag = "MainCamera";
            camera.GetComponent<Camera>().fieldOfView = 20;
            // The course's camera zone sets -50 in place of this -40.
            camera.GetComponent<CameraController>().baseZ = -40;
            // FailedDodo hangs under the camera and starts inactive.
            Make(camera.transform, "FailedDodo").SetActive(false);
            HUDFPS fps = Make(camera.transform, "FPS", typeof(TextMesh), typeof(HUDFPS)).GetComponent<HUDFPS>();
            fps.labelMesh = fps.GetComponent<TextMesh>();
            Make(camera.transform, "VEL", typeof(TextMesh), typeof(HUDVEL));

            Make(null, "Music", typeof(AudioSource)).GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Music/" + theme);
            Make(null, "AudioManager", typeof(AudioSourcePool), typeof(AudioManager)).GetComponent<AudioManager>().soundEffects = SoundEffects();
            Make(null, "ScreenFader", typeof(ScreenFader));
            Make(null, "DirectionalLightKey", typeof(Light), typeof(LightScreenFadeRegister)).GetComponent<Light>().type = LightType.Directional;
            Make(null, "Cracker");
            Make(null, "PlayerExplosion", typeof(ParticleSystem));
            Make(null, "PlayerSmoulder", typeof(ParticleSystem));

            // One inactive particle object serves as the template for all seven effect slots, with
            // two of each.
            GameObject fx = Make(null, "FXPrefab", typeof(ParticleSystem));
            fx.SetActive(false);
            FXManager fxManager = Make(null, "FXManager", typeof(FXManager)).GetComponent<FXManager>();
            fxManager.cavemanClubEffect = fxManager.pickupPlusEffect = fxManager.smallCoinEffect = fxManager.pickupGemEffect = fx;
            fxManager.WaterSplashEffect = fxManager.BoostPickupEffect = fxManager.blueCoinEffect = fx;
            fxManager.numCavemanClubEffects = fxManager.numPickupPlusEffects = fxManager.numSmallCoinEffects = fxManager.numPickupGemEffects = 2;
            fxManager.numWaterSplashEffects = fxManager.numBoostPickupEffects = fxManager.numBlueCoinEffects = 2;

            // Coin builds the template at the origin as a root, and it is then deactivated so that
            // only the spawner's copies appear.
            GameObject coinPrefab = Coin(null, "CoinPrefab", Pickup.PickupType.CoinSmall, Vector3.zero);
            coinPrefab.SetActive(false);
            Make(null, "CoinSpawner", typeof(CoinSpawner)).GetComponent<CoinSpawner>().coin = coinPrefab;

            Player();
            GameObject game = Make(null, "Game");
            GameManager gm = Make(game.transform, "GameManager", typeof(GameManager)).GetComponent<GameManager>();
            // The canvas needs gm for its button listeners. Course receives the GameManager's
            // GameObject as the finish trigger's target.
            Canvas(game.transform, gm);
            Course(gm.gameObject);

            // The silhouette path is made under the camera, with Background beside DodoRoot under
            // EndSilhouette.
            GameObject end = Make(camera.transform, "EndSilhouette_Parent/EndSilhouette/DodoRoot");
            Make(end.transform.parent, "Background");
            Dodo(end.transform).AddComponent<CustomisePlayer>();
        }

        // One effect per sound type, each with its placeholder clip.
        internal static SoundEffect[] SoundEffects()
        {
            Array types = Enum.GetValues(typeof(AudioManager.SoundType));
            // The array has one slot fewer than there are enum values. The loop starts at 1,
            // skipping the first value Enum.GetValues returns (they come in value order). With
            // five sound types, effects[0] holds the second.
            SoundEffect[] effects = new SoundEffect[types.Length - 1];
            for (int i = 1; i < types.Length; i++) {
                AudioManager.SoundType type = (AudioManager.SoundType)types.GetValue(i);
                // The clip path uses the enum value's name, as in Sounds/Caveman.
                effects[i - 1] = new SoundEffect { type = type, clips = new[] { Resources.Load<AudioClip>("Sounds/" + type) } };
            }
            return effects;
        }

        static void Player()
        {
            GameObject player = Make(null, "Player", typeof(Rigidbody), typeof(FlatPlayerController), typeof(ActivateSpeedTrails));
            player.tag = "Player";
            player.layer = IGNORE_RAYCAST;
            // Spawn height 0.2 matches the Start checkpoint, and frozen rotation keeps the body
            // from tipping.
            player.transform.position = new Vector3(0, 0.2f, 0);
            player.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
            // The box sits a little above the player's origin, which FlatPlayerController keeps on
            // the ground it finds below.
            Box(player, new Vector3(0, 0.6f, 0), Vector3.one, false);

            Transform mesh = Make(player.transform, "Mesh_Root").transform;
            // The model sits at Mesh_Root/RotationOffset/PL_Dodo, and Mesh_Root is handed to the
            // controller as playerMesh.
            GameObject dodo = Dodo(Make(mesh, "RotationOffset").transform);
            dodo.AddComponent<Animator>();
            dodo.AddComponent<PlayerAnimationEvents>();
            // The model carries its own Rigidbody and BoxCollider alongside RagdollController.
            dodo.AddComponent<Rigidbody>();
            dodo.AddComponent<BoxCollider>();
            dodo.AddComponent<RagdollController>();
            Animator animator = dodo.GetComponent<Animator>();
            animator.AddTransition("Run=true", "Run");
            // The Run state is entered when the Run bool is true, and fires FootStep 0.3 of the
            // way in.
            animator.AddEvent("Run", 0.3f, "FootStep");

            FlatPlayerController controller = player.GetComponent<FlatPlayerController>();
            // The five speeds rise in steps of 2, from 4 to 12.
            controller.xVelocitySlower = 4;
            controller.xVelocitySlow = 6;
            controller.xVelocity = 8;
            controller.xVelocityFast = 10;
            controller.xVelocityFaster = 12;
            controller.playerMesh = mesh;
            // Find succeeds because Dodo always builds PL_Dodo_Neck/PL_Dodo_Head.
            controller.headTracker = dodo.transform.Find("PL_Dodo_Neck/PL_Dodo_Head").gameObject.AddComponent<LookAt>();
            controller.pickupMagnetTarget = Make(player.transform, "MagnetTarget").transform;
            controller.pickupMagnetTarget.localPosition = new Vector3(0, 0.5f, 0);
            controller.fartEmitter = Make(player.transform, "FartEmitter", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            controller.burntSkin = Resources.Load<Material>("PlayerSkins/PL_SK_Burnt");

            // The trails start inactive under Mesh_Root and are the only entry in
            // ActivateSpeedTrails' list.
            GameObject trails = Make(mesh, "SpeedTrails");
            trails.SetActive(false);
            player.GetComponent<ActivateSpeedTrails>().trails = new[] { trails };
        }

        // The player model's parts that the skin and helmet code looks up.
        internal static GameObject Dodo(Transform parent)
        {
            GameObject dodo = Make(parent, "PL_Dodo", typeof(MeshRenderer));
            // sharedMaterial assigns the loaded material itself rather than an instance.
            dodo.GetComponent<MeshRenderer>().sharedMaterial = Resources.Load<Material>("PL_Dodo_Main");
            // This path also creates the neck and head that Player later finds for the head
            // tracker.
            Make(dodo.transform, "PL_Dodo_Neck/PL_Dodo_Head/Helmet_ref", typeof(MeshFilter), typeof(MeshRenderer));
            return dodo;
        }

        static void Canvas(Transform parent, GameManager gm)
        {
            Transform canvas = Make(parent, "Canvas", typeof(Canvas)).transform;
            Hud(canvas, gm);

            Transform pause = Make(canvas, "PauseMenu").transform;
            Btn(pause, "Button_Resume", gm.TogglePause);
            Btn(pause, "Button_Restart", gm.RestartLevel);
            MenuButtons(pause, gm);
            // The pause menu is hidden only after its buttons exist.
            pause.gameObject.SetActive(false);

            GameObject ad = Make(canvas, "AdDialog", typeof(Animator), typeof(AdDialog));
            AdDialog adDialog = ad.GetComponent<AdDialog>();
            Btn(ad.transform, "Button_Play", adDialog.PlayAd);
            Btn(ad.transform, "Button_Close", adDialog.Dismiss);
            Animator adAnimator = ad.GetComponent<Animator>();
            // The open state is played before the dialog is deactivated. Closing runs on the
            // Closed bool, and DisableSelf fires 0.3 into the close.
            adAnimator.Play("AdDialogOpen");
            adAnimator.AddTransition("Closed=true", "AdDialogClose");
            adAnimator.AddEvent("AdDialogClose", 0.3f, "DisableSelf");
            ad.SetActive(false);

            Make(canvas, "LoadingScreen", typeof(Image)).SetActive(false);
            Make(canvas, "StarReward/Root/Score", typeof(Text));
            // Make returns only the leaf Score, so StarReward is found again from the canvas to
            // hide it.
            canvas.Find("StarReward").gameObject.SetActive(false);

            GameObject wick = Make(canvas, "WickScreen", typeof(TimerSelectScreen));
            TimerSelectScreen timers = wick.GetComponent<TimerSelectScreen>();
            // i runs from -1: -1 is Button_NoTimer, and 0 to 2 are Button_Star1 to Button_Star3.
            // timer copies i, since a for loop's variable is shared by every lambda.
            for (int i = -1; i < 3; i++) {
                int timer = i;
                Btn(wick.transform, i < 0 ? "Button_NoTimer" : "Button_Star" + (i + 1), () => timers.SelectTimer(timer));
            }
            Btn(wick.transform, "Button_Back", timers.GoBack);
            Make(wick.transform, "LoadingScreen", typeof(Image), typeof(LoadingScreen)).SetActive(false);
            wick.SetActive(false);

            GameObject steering = Make(canvas, "SteeringButtons", typeof(SteeringButtons));
            steering.transform.localPosition = new Vector3(200, 150, 0);
            // The steering sides are plain Images, not Buttons.
            Make(steering.transform, "Button_Left", typeof(Image));
            Make(steering.transform, "Button_Right", typeof(Image));

            Make(canvas, "DeviceManager/Text", typeof(Text));
            // DeviceIdentifier goes on the DeviceManager parent, found under the canvas, not on
            // its Text child.
            canvas.Find("DeviceManager").gameObject.AddComponent<DeviceIdentifier>();
            // The overlay is made last, so as the canvas's last child it draws over the other UI.
            Make(canvas, "FadeOverlay", typeof(Image), typeof(FadeOverlay)).GetComponent<Image>().color = Color.black;
        }

        static void MenuButtons(Transform parent, GameManager gm)
        {
            // These three buttons are shared by the pause menu and the end screen.
            Btn(parent, "Button_Menu", gm.LoadMainMenu);
            Btn(parent, "Button_Shop", gm.LoadShop);
            Btn(parent, "Button_Map", gm.LoadLevelSelection);
        }

        static void Hud(Transform canvas, GameManager gm)
        {
            Transform hud = Make(canvas, "Hud", typeof(Animator), typeof(HudManager), typeof(AnimEventEnableObject)).transform;
            // Text labels found by path, including the leaderboard notification that is hidden
            // below.
            foreach (string path in new[] { "Score/Value", "BonusScore/Value", "Time/Value", "Countdown", "LeaderBoard/Panel/Notification" }) {
                Make(hud, path, typeof(Text));
            }
            // Each leaderboard row has a Name and a Time text.
            foreach (string row in new[] { "World_01", "Friend_01", "Friend_02", "Friend_03" }) {
                Make(hud, "LeaderBoard/Panel/" + row + "/Name", typeof(Text));
                Make(hud, "LeaderBoard/Panel/" + row + "/Time", typeof(Text));
            }
            // Each of three slots gets a Collectibles image and a star with a grey Item, a
            // disabled Glow and an inactive Glint.
            for (int i = 1; i <= 3; i++) {
                Make(hud, "Collectibles/Item" + i, typeof(Image));
                Make(hud, "Stars/Star" + i + "/Item" + i, typeof(Image)).GetComponent<Image>().color = Color.grey;
                Make(hud, "Stars/Star" + i + "/Glow" + i, typeof(Image)).GetComponent<Image>().enabled = false;
                Make(hud, "Stars/Star" + i + "/Glint" + i).SetActive(false);
            }
            // The share and leaderboard buttons get no listener here.
            foreach (string path in new[] { "EveryplayButton", "Share/TwitterButton", "Share/FacebookButton", "Share/ShareButton", "LeaderBoard/GCButton", "LeaderBoard/GPGButton", "LeaderBoard/GPGSignInButton" }) {
                Btn(hud, path, null);
            }
            Btn(hud, "Button_Pause", gm.TogglePause);
            // Shown by the end screen only while signed out.
            hud.Find("LeaderBoard/Panel/Notification").gameObject.SetActive(false);
            hud.Find("LeaderBoard/GPGSignInButton").gameObject.SetActive(false);

            BoostController boost = Make(hud, "Boost", typeof(BoostController)).GetComponent<BoostController>();
            // The boost button calls ActivateBoost on the BoostController that holds it.
            boost.button = Btn(boost.transform, "Button_Boost", boost.ActivateBoost);
            boost.buttonBorder = Make(boost.transform, "BoostBorder", typeof(Animator));
            boost.boostNotchParent = Make(boost.transform, "Notches").transform;
            boost.notchOn = Color.white;
            boost.notchOff = Color.grey;
            // Six notch images under Notches, coloured white when on and grey when off.
            for (int i = 1; i <= 6; i++) {
                Make(boost.boostNotchParent, "Notch" + i, typeof(Image));
            }

            // The end screen, shown by an animation event once the end (or failed) state is reached.
            Transform end = Make(hud, "EndScreen").transform;
            GameObject bank = Make(end, "Bank", typeof(Text), typeof(EndScreenHudFX));
            // Restart on the end screen opens the wick screen instead of calling RestartLevel.
            Btn(end, "Button_Restart", gm.OpenWickScreen);
            MenuButtons(end, gm);
            // The listener is added only after Btn returns, because it needs adButton. It shows
            // gm.adDialog and hides the ad button itself.
            GameObject adButton = Btn(end, "Button_Ad", null).gameObject;
            adButton.GetComponent<Button>().onClick.AddPersistentListener(() => {
                gm.adDialog.SetActive(true);
                adButton.SetActive(false);
            });
            // The end screen starts hidden, and AnimEventEnableObject's lists name it, the
            // Everyplay button, the bank and the ad button.
            end.gameObject.SetActive(false);
            AnimEventEnableObject shows = hud.GetComponent<AnimEventEnableObject>();
            shows.objectsToEnable = new[] { end.gameObject, hud.Find("EveryplayButton").gameObject };
            shows.objectsToDisable = new[] { bank, adButton };

            Animator animator = hud.GetComponent<Animator>();
            animator.Play("HUDIdle");
            foreach (string trigger in new[] { "Enter", "On", "Exit", "LevelEnd", "TutorialEnd", "Failed" }) {
                // Each trigger leads to the state with HUD before its name, such as LevelEnd to
                // HUDLevelEnd.
                animator.AddTransition(trigger, "HUD" + trigger);
            }
            animator.AddEvent("HUDLevelEnd", 0.5f, "SetEnabled");
            animator.AddEvent("HUDTutorialEnd", 0.5f, "SetEnabled");
            // HUDFailed fires SetEnabled and SetDisabled at the same point, while the level-end
            // states fire only SetEnabled.
            animator.AddEvent("HUDFailed", 1.0f, "SetEnabled");
            animator.AddEvent("HUDFailed", 1.0f, "SetDisabled");
        }

        // The course: tagged ground, pickups, a bounce pad, a jump magnet where the bounce lands, an
        // enemy, a camera zone, lava, a rail, checkpoints and the finish.
        static void Course(GameObject gameManager)
        {
            Transform course = Make(null, "Course").transform;
            // For each piece, the span is start to its end. Ground0 covers -10 to 20, centred at x
            // 5 and 30 wide, and Ground1 covers 20 to 26, centred at 23.
            float start = -10;
            for (int i = 0; i < groundTags.Length; i++) {
                GameObject ground = Make(course, "Ground" + i);
                ground.tag = groundTags[i];
                // Centre y -1 with height 2 puts each top at y 0. Depth 20 spans z -10 to 10.
                ground.transform.position = new Vector3((start + groundEnds[i]) / 2, -1, 0);
                Box(ground, Vector3.zero, new Vector3(groundEnds[i] - start, 2, 20), false);
                start = groundEnds[i];
                // Only Ground3 has the Bounce tag, so it alone gets a BouncePad with its own
                // Animator.
                if (ground.tag == "Bounce") {
                    BouncePad pad = ground.AddComponent<BouncePad>();
                    pad.animator = ground.AddComponent<Animator>();
                    pad.bounceVel = 8;
                    pad.playSoundOnBounce = true;
                }
            }
            for (int i = 0; i < pickupTypes.Length; i++) {
                // Every pickup has pickupId 1. At y 0.5, each 1-unit trigger spans 0.5 to 1.5.
                Coin(course, "Pickup" + i, pickupTypes[i], new Vector3(pickupXs[i], 0.5f, 0)).GetComponent<Pickup>().pickupId = 1;
            }

            Make(course, "JumpMagnet", typeof(JumpMagnet)).GetComponent<JumpMagnet>().xzArea = new Vector2(4, 4);
            // Make returns the object whose component was just taken, so the magnet is found again
            // to place it at x 56.
            course.Find("JumpMagnet").position = new Vector3(56, 0, 0);

            GameObject enemy = Make(course, "Enemy", typeof(Animator), typeof(Enemy));
            enemy.transform.position = new Vector3(64, 0, 0);
            // The enemy trigger covers x 63 to 65, y 0 to 3 and z -3 to 3.
            Trigger(enemy, new Vector3(2, 3, 6));
            Enemy e = enemy.GetComponent<Enemy>();
            e.FX_pos = Make(enemy.transform, "FX_pos").transform;
            e.type = Enemy.EnemyType.CaveMan;
            e.attackSound = AudioManager.SoundType.Caveman;
            Animator bash = enemy.GetComponent<Animator>();
            bash.AddTransition("Bash", "Bash");
            // The Bash state fires Impact a quarter of the way in.
            bash.AddEvent("Bash", 0.25f, "Impact");

            GameObject zone = Make(course, "CameraZone", typeof(CameraZoneModifier));
            zone.transform.position = new Vector3(73, 0, 0);
            // The zone covers x 66 to 80, after the enemy and into Ground4's end.
            Trigger(zone, new Vector3(14, 20, 20));
            CameraZoneModifier zoom = zone.GetComponent<CameraZoneModifier>();
            zoom.offsetY = 9;
            zoom.baseZ = -50;

            // The rail runs from x 90 to 110, drifting 2 along z. RailGroup sits on its Rails
            // parent.
            Make(course, "Rails/Rail", typeof(MyPath)).GetComponent<MyPath>().points = new[] { new Vector3(90, 0, 0), new Vector3(110, 0, 2) };
            course.Find("Rails").gameObject.AddComponent<RailGroup>();

            QualitySpecificAsset decor = Make(course, "Decor", typeof(QualitySpecificAsset)).GetComponent<QualitySpecificAsset>();
            decor.qualityMin = 2;
            // The decor only counts at quality levels 2 to 5.
            decor.qualityMax = 5;

            // Lava off the running line: steering onto it kills the player. It is kept low, under the
            // player's side probes, which would take a standing box for a wall.
            Message(course, "Lava", new Vector3(35, 0, 7), new Vector3(18, 0.3f, 6), "Die").messageOther = true;
            // The finish at x 115 is 2 wide and spans the ground's full depth. It sends LevelEnd
            // to the GameManager's object.
            Message(course, "Finish", new Vector3(115, 0, 0), new Vector3(2, 10, 20), "LevelEnd").targets = new[] { gameManager };

            CheckPointManager checkpoints = Make(null, "CheckPointManager", typeof(CheckPointManager)).GetComponent<CheckPointManager>();
            checkpoints.checkpoints = new[] { Make(course, "Start").transform, Make(course, "Checkpoint").transform };
            checkpoints.checkpoints[0].position = new Vector3(0, 0.2f, 0);
            // Start matches the player's spawn. The Checkpoint at x 60 lies past the jump magnet
            // at 56 and before the enemy at 64.
            checkpoints.checkpoints[1].position = new Vector3(60, 0.2f, 0);
        }

        static MessageTrigger Message(Transform parent, string name, Vector3 position, Vector3 size, string message)
        {
            GameObject g = Make(parent, name, typeof(MessageTrigger));
            g.transform.position = position;
            Trigger(g, size);
            MessageTrigger trigger = g.GetComponent<MessageTrigger>();
            trigger.message = message;
            // Targets default to an empty array so they are never null. Finish replaces it after
            // this returns.
            trigger.targets = new GameObject[0];
            return trigger;
        }

        // A pickup: its trigger, and the renderer child whose visibility it follows.
        static GameObject Coin(Transform parent, string name, Pickup.PickupType type, Vector3 position)
        {
            GameObject coin = Make(parent, name, typeof(Pickup));
            coin.GetComponent<Pickup>().pickupType = type;
            coin.transform.position = position;
            // The trigger is a 1-unit cube rising from the pickup's origin.
            Trigger(coin, Vector3.one);
            // The Mesh child only gets a MeshRenderer, with no mesh filter.
            Make(coin.transform, "Mesh", typeof(MeshRenderer));
            return coin;
        }

        static void Trigger(GameObject g, Vector3 size)
        {
            g.layer = IGNORE_RAYCAST;
            // The centre is raised by half the height, so the box's bottom sits at the object's
            // origin. For example, size (14, 20, 20) gives centre y 10 and a span of 0 to 20.
            Box(g, new Vector3(0, size.y / 2, 0), size, true);
        }

        static void Box(GameObject g, Vector3 center, Vector3 size, bool trigger)
        {
            BoxCollider box = g.AddComponent<BoxCollider>();
            box.center = center;
            box.size = size;
            box.isTrigger = trigger;
        }

        static Button Btn(Transform parent, string path, UnityAction onClick)
        {
            // Each button gets an Image and a Button. A listener is added only when one is given.
            Button button = Make(parent, path, typeof(Image), typeof(Button)).GetComponent<Button>();
            if (onClick != null) {
                button.onClick.AddPersistentListener(onClick);
            }
            return button;
        }

        // The object at path below parent (a root when parent is null), made with any missing
        // objects on the way, with the components given added.
        internal static GameObject Make(Transform parent, string path, params Type[] components)
        {
            Transform t = parent;
            foreach (string name in path.Split('/')) {
                // Only direct children are searched, by exact name. With no parent, the first
                // segment is always a new root, so calling twice with a null parent makes two
                // roots.
                Transform next = t != null ? t.Find(name) : null;
                if (next == null) {
                    next = new GameObject(name).transform;
                    // Passing false to SetParent keeps the new object's local position, rotation
                    // and scale at their defaults under its parent.
                    next.SetParent(t, false);
                }
                t = next;
            }
            // Components go only on the last object of the path; the objects on the way stay bare.
            foreach (Type type in components) {
                t.gameObject.AddComponent(type);
            }
            return t.gameObject;
        }
    }
}
