using UnityEngine;
using System;
using System.IO;

public class GameData
{
    #region constants
    private const uint   MAGIC_NONCE  = 0xDEADD0D0;
    private const ushort VERSION_MAJOR = 1;
    private const ushort VERSION_MINOR = 15;

    // original levels were shipped in the first 1.0 release.
    const int ORIGINAL_LEVEL_COUNT = 23;
    // number of levels in current release
    const int LEVEL_COUNT = 29;
    // max gems per each level
    public const int GEMS_PER_LEVEL = 3;
    // max stars per each level
    public const int STARS_PER_LEVEL = 3;

    const int GEM_COUNT = 87; // number of bits used for gems
    const int GEM_BYTES = 11; // number of bytes used to store collected gems

    const int SKIN_COUNT = 48; //skins
    const int SKIN_BYTES = 6; // number of bytes used to store owned skins

    const int HELMET_COUNT = 8; //hats
    const int HELMET_BYTES = 1; // number of bytes used to store owned helmets

    const int ENEMY_TYPE_COUNT = 12; // number of enemy types tracked for achievements

    // sanity test for bitfield (not going to have that many flags probably)
    const int GAME_FLAGS_MAX = 32;
    #endregion

    [Flags]
    public enum GameFlag : uint
    {
		None                	= 0x00000000,
		TutorialCompleted   	= 0x00000004,
		WickTutorialShown   	= 0x00000008
    }

    /// Essential persisted game data
    private uint          flags = 0;
    private int           skin = 0; // index into skin array
    private int           helmet = 0; // index into helmet array
    private int           coinsEarned = 0; // coins earned on levels (or just bad data from versions < 1.9)
    private int           coinsByAd = 0; // coins earned by watching ad
    private int           coinsByStarBonus = 0; // coins earned from star bonuses
    private int           coinsByPresent = 0; // coins earned from starter present
    private int           coinsPurchased = 0; // coins purchased by the user
    private int           coinsSpent = 0;
    private int           starsTotal = 0; // total stars collected across all levels
    private DateTime      presentLastAwardedTime = DateTime.UtcNow;
    private int           trialsRunsSinceLast = 0; // number of normal level runs since last trial award
    private int           presentsAwarded = 0; // how many starter presents that have been given
    private int           trialsAwarded = 0; // how many free trial runs awarded
    private uint          distanceTotal = 0; // total distance accumulated
    private uint          distanceSkiing = 0; // total distance spent skiing
    private uint          themesUnlocked = 0; // 1 << 0 -> 4: which themes have been unlocked
    private byte[]        skinsOwned = null; // 0 if not owned, 1 of owned
    private byte[]        helmetsOwned = null; // 0 if not owned, 1 of owned
    private byte[]        gems = null; // 3 bits per level
    private byte[]        stars = null; // one int byte per level (value is numerber of stars, 0 - 3)
    private float[]       bestTimes = null; // one float per level, 0 means level not completed, > 0 means completed
    private ushort[]      enemyHits = null;

    /// The currently loaded player game data.
    private static GameData      current = null;

    private static bool         levelIsTrialRun = false;

	// Skin and helmet selected can be different during a Trial
	// run. This value is set after the end of the trial results.
	public static int trialSkin = 0;
	public static int trialHelmet = 0;
    
    private static byte         levelGems = 0;
    private static int          levelCoins = 0;
    private static float        levelDistance = 0;
    private static float        levelSkiing = 0;
    private static ushort[]     levelEnemyHits = new ushort[ENEMY_TYPE_COUNT];

    /// Themes purchased with real money we've seen (theme 0 is always available)
    private static uint         themesIAP = 0x01;
    private static bool         coinDoubler = false;

#region public controller methods
    
    /// <summary>
    /// The static constructor loads saved data into a fresh instance; if loading fails partway,
    /// fields already read are discarded by building another fresh instance, so a bad file never
    /// leaves a half-filled record.
    /// </summary>
    static GameData()
    {
        current = new GameData();
        if (!Persist.LoadGame()) {
			// Revert to default data
			Debug.Log("Resetting GameData");
        	current = new GameData();
        }
    }

    private GameData()
    {
        skinsOwned = new byte[SKIN_BYTES];
        for (int i = 0; i < SKIN_BYTES; ++i) {
            skinsOwned[i] = 0;
        }
        // Always make the first skin available by default
        skinsOwned[0] = 0x01;

        helmetsOwned = new byte[HELMET_BYTES];
        for (int i = 0; i < HELMET_BYTES; ++i) {
            helmetsOwned[i] = 0;
        }
        // Always make the first helmet available by default
        helmetsOwned[0] = 0x01;

        gems = new byte[GEM_BYTES];
        for (int i = 0; i < GEM_BYTES; ++i) {
            gems[i] = 0;
        }

        stars = new byte[LEVEL_COUNT];
        for (int i = 0; i < LEVEL_COUNT; ++i) {
            stars[i] = 0;
        }

        bestTimes = new float[LEVEL_COUNT];
        for (int i = 0; i < LEVEL_COUNT; ++i) {
            bestTimes[i] = 0.0f;
        }

        enemyHits = new ushort[ENEMY_TYPE_COUNT];
        for (int i = 0; i < ENEMY_TYPE_COUNT; ++i) {
            enemyHits[i] = 0;
        }
    }

    // Clear the level specific data, called by the level manager when a
    // level is loaded.
    public static void ResetLevelData()
    {
        levelGems = 0;
        levelCoins = 0;
        levelDistance = 0;
        levelSkiing = 0;
        for (int i = 0; i < levelEnemyHits.Length; ++i) {
            levelEnemyHits[i] = 0;
        }
    }

    // Check whether the specified boolean flag is set in the game data
    public static bool GetFlag(GameFlag flag)
    {
        return (current.flags & (uint)flag) == (uint)flag;
    }

    // Set the specified boolean flag in the game data
    public static void SetFlag(GameFlag flag, bool state)
    {
        if (state) {
            current.flags |= (uint)flag;
        } else {
            current.flags &= (~(uint)flag);
        }
    }

    // Mark the specified theme as unlocked
    public static void SetThemeUnlocked(int theme)
    {
        current.themesUnlocked |= (uint)(1 << theme);
    }

    // Check if the specified theme is unlocked
    public static bool GetThemeUnlocked(int theme)
    {
        return (((1 << theme) & current.themesUnlocked) != 0);
    }

    // Check if the specified theme has been purchased with real money
    public static bool GetThemeInAppPurchased(int theme)
    {
        // Theme 0 is counted as available through themesIAP's initial bit.
        return ((1 << theme) & themesIAP) != 0;
    }

    // Check it the specified theme has been unlocked by combination of
    // purchasing and in-app purchasing
    public static bool GetThemeAvailable(int theme)
    {
        return GetThemeUnlocked(theme) || GetThemeInAppPurchased(theme);
    }

    // Select the current skin
    public static void SetCurrentSkin(int index)
    {
        current.skin = index;
    }

    // Retrieve the current skin
    public static int GetCurrentSkin()
    {
		return IsTrialRun() ? trialSkin : current.skin;
    }

    // Mark the specified skin as owned
    public static void SetSkinOwned(int index)
    {
        // Owned items are a bitfield: index 10 sits in byte 1 (10 >> 3) at bit 2 (10 & 7).
        current.skinsOwned[index >> 3] |= (byte)(1 << (index & 7));
    }

    // Check if the specified skin index
    // is owned by the user
    public static bool GetSkinOwned(int index)
    {
        return ((current.skinsOwned[index >> 3] >> (index & 7)) & 0x01) == 1;
    }

    // Get count of skins owned
    public static int GetOwnedSkinCount()
    {
        int count = 0;
        for (int i = 0; i < SKIN_COUNT; ++i) {
            count += GetSkinOwned(i) ? 1 : 0;
        }
        return count;
    }

    // Select the current helmet
    public static void SetCurrentHelmet(int index)
    {
        current.helmet = index;
    }

    // Retrieve the current helmet
    public static int GetCurrentHelmet()
    {
        return IsTrialRun() ? trialHelmet : current.helmet;
    }

    // Mark the specified helmet as owned
    public static void SetHelmetOwned(int index)
    {
        current.helmetsOwned[index >> 3] |= (byte)(1 << (index & 7));
    }

    // Check if the specified helmet index
    // is owned by the user
    public static bool GetHelmetOwned(int index)
    {
		return ((current.helmetsOwned[index >> 3] >> (index & 7)) & 0x01) == 1;
    }

    // Get count of helmets owned
    public static int GetOwnedHelmetCount()
    {
        int count = 0;
        for (int i = 0; i < HELMET_COUNT; ++i) {
            count += GetHelmetOwned(i) ? 1 : 0;
        }
        return count;
    }
    
    // Accumulate the distance traveled on the current level run
    public static void AddDistance(float dist)
    {
        levelDistance += dist;
    }
    
    // Accumulate the distance skiing on the current level run
    public static void AddDistanceSkiing(float dist)
    {
        levelSkiing += dist;
    }

    // Accumulate enemy types hit
    public static void AddEnemyHit(Enemy.EnemyType type)
    {
        levelEnemyHits[(int)type] += 1;
    }

    // Mark the specified gem as collected
    public static void SetGemCollected(int index)
    {
        // Gems for the current run are kept in one byte, bit i for gem i, and are merged into the
        // saved bitfield only when the level's achievements are applied.
        levelGems |= (byte)(1 << index);

        // Update level end statistics
        HudManager.instance.SetGemCollected(index);
    }

    // Check if the specified gem is collecded for the specified
    // level (or if level is unspecified the current level)
    public static bool GetGemCollected(int index, int level = -1)
    {
        if (index < 0 || index >= GEMS_PER_LEVEL) {
            return false;
        }

        // -1 specifies to fetch the current level
        level = level < 0 ? LevelData.GetLoadedLevelIndex() : level;
        if (level < 0) {
            return false;
        }
        
        // Gem bit for level 5, gem 2 is 5 * 3 + 2 = 17, which is byte 2, bit 1.
        int i = level * GEMS_PER_LEVEL + index;
        return ((current.gems[i >> 3] >> (i & 7)) & 0x01) == 1;
    }

    // Spend some coins
    public static void SpendCoins(int count)
    {
        current.coinsSpent += count;
    }

    // Adds a bunch of coins to the level goal!
    public static void AddCheatCoins()
    {
        current.coinsEarned += 99999999;
        Persist.SaveGame();
    }

    // Awards some coins for the starter present
    public static void AddPresentCoins(int count, bool forAd)
    {
        current.coinsByPresent += count;
        Analytics.CoinEvent("Present", forAd ? "Ad" : "Base", count);
    }

    // Set the present as awarded now
    public static void SetPresentAwarded()
    {
        // Don't save now, because we also awarded some coins again
        current.presentLastAwardedTime = DateTime.UtcNow;
        current.presentsAwarded++;
    }

    // Set the trial as awarded now
    public static void SetTrialAwarded()
    {
        current.trialsRunsSinceLast = 0;
        current.trialsAwarded ++;
    }

    // Check if the present should be awarded
    public static bool IsPresentAvailable()
    {
        // The first present needs two counted runs; after that, and also before the first if two
        // runs haven't been reached, it depends on six hours having passed since the last award
        // time, which starts at construction time.
        if (current.presentsAwarded == 0 && current.trialsRunsSinceLast >= 2) {
            return true;
        }

        DateTime lastAwarded = current.presentLastAwardedTime;
        DateTime nextAvailable = lastAwarded.AddHours(6);
        DateTime now = DateTime.UtcNow;

        return nextAvailable < now;
    }
//free trial flow
    public static bool IsTrialAvailable()
    {
        // The first free trial needs five counted runs, later trials need three; SetTrialAwarded
        // resets the count.
        int runs = current.trialsRunsSinceLast;
        if (current.trialsAwarded == 0) {
            return runs >= 5;
        }
        return runs >= 3;
    }

    public static void SetTrialRunMode(bool isTrial)
    {
        levelIsTrialRun = isTrial;
    }

    public static bool IsTrialRun()
    {
        return levelIsTrialRun;
    }

    // Add coins from watching an ad
    public static void AddCoinsByAd(int count)
    {
        current.coinsByAd += count;
        Persist.SaveGame();
        Analytics.CoinEvent("Purchased", "Ad", count);
    }

    // Accumulate the coins captured on the current level run
    public static void AddCoins(int count)
    {
        levelCoins += count;
        HudManager.instance.SetScore(levelCoins);
    }

    // Retrieve the coin count for the current level run
    public static int GetLevelCoinCount()
    {
        return levelCoins;
    }
    
    public static int GetTotalCoinCount()
    {
        // The balance is every income source minus spending; coins counted on a level only join it
        // after ApplyLevelAchievements.
        return -current.coinsSpent + current.coinsEarned + current.coinsByAd + current.coinsByStarBonus + current.coinsByPresent + current.coinsPurchased;
    }
    
    // Retrieve the best time for the specified level
    public static float GetBestTime(int level)
    {
        return current.bestTimes[level];
    }

    // Retrieve the star count for the specified level
    public static int GetStarCount(int level)
    {
        return current.stars[level];
    }

    // Check if the specified level is unlocked (the first level of each theme
    // is always unlocked)
	public static bool IsLevelUnlocked(int level)
	{
		if(LevelData.GetLevelIsFirstOfTheme(level)) {
			return true;
		}
		// A level opens once the level before it has a recorded best time greater than zero; level
		// 0 must be reported as first of its theme or this reads index -1.
		return GetBestTime(level - 1) > 0.0f;
	}

    // Get the last level unlocked by searching the level range, narrowing
    // the search space until only one level remains
    public static int GetLastUnlockedLevel()
    {
        // Binary search that assumes unlocked levels form a prefix: level k is unlocked when level
        // k-1 has a best time. With 29 levels the first probe is level 14; if unlocked, the space
        // becomes 14 to 28.
        int i = 0;                      // last level known to be unlocked
        int range = LEVEL_COUNT;        // size of the search space starting at i

        // maintain the search space
        while (range > 1) {
            // check in the middle of the space
            int index = i + range / 2;

            // move search space up or down by the amount known to be completed
            if (IsLevelUnlocked(index)) {
                // Shrinking by the distance moved keeps the space ending at the same last index,
                // so i never passes the final level.
                range -= index - i;     // search space now starts at index
                i = index;
            } else {
                range /= 2;             // search space now only contains indicies less than the index
            }
        }

        return i; // return last valid index
    }

    // Retrieve total stars collected across all levels
    public static int GetStarsTotal()
    {
        return current.starsTotal;
    }
    #endregion

    #region private controller functions
    public static void ApplyLeaderboard()
    {
        // Leaderboards are only applicable if the user is signed in
        if (!Global.UserSignedIn) {
            return;
        }

        // Which level?
        int level = LevelData.GetLoadedLevelIndex();
        if (level < 0) {
            return;
        }

        // A Hack!, what should we do?
        if (HudManager.instance == null) {
            return;
        }

        // How fast did we do, check to see if we improved
        float time = HudManager.instance.GetTimer();

        // Submit new time to leaderboards, and update the current display
		Leaderboards.ReportTime(level, time, (current.bestTimes[level] <= 0.0f), (success) => {
            LeaderboardScore[] highScore = null;
            LeaderboardScore[] friendScores = null;

            // Get back the top score, continue result when other finishes
            bool gotOne = false;
            Leaderboards.GetScores(level, false, GKLeaderboardTimeScope.AllTime, 0, 1, delegate(LeaderboardScore[] scores) {
                highScore = scores;
                // Sanity test in the unlikely chance this result comes back
                // later than the HudManger result
                if (gotOne && HudManager.instance != null) {
                    HudManager.instance.SetLeaderboardScores(highScore, friendScores);
                }
                gotOne = true;
            });
            Leaderboards.GetScores(level, true, GKLeaderboardTimeScope.AllTime, 0, 3, delegate(LeaderboardScore[] scores) {
                friendScores = scores;
                // Sanity test in the unlikely chance this result comes back
                // later than the HudManger result
                if (gotOne && HudManager.instance != null) {
                    HudManager.instance.SetLeaderboardScores(highScore, friendScores);
                }
                gotOne = true;
            });
        });
    }
    
    /// <summary>
    /// Called at level end. Order matters: the leaderboard is reported before the best time is
    /// updated, and the save happens before achievements so progress is kept even when the user
    /// isn't signed in.
    /// </summary>
    public static void ApplyLevelAchievements()
    {
        // Ignore free run mode
        if (levelIsTrialRun) {
            return;
        }
        
        // Has the user won the level?
        int level = LevelData.GetLoadedLevelIndex();
        if (level >= 0) {
            // Time Completed?
            float time = HudManager.instance.GetTimer();
            ApplyLeaderboard();
            if (current.bestTimes[level] <= 0.0f || time < current.bestTimes[level]) {
                current.bestTimes[level] = time;
            }

            // New Star?
            int lastStar = TimerSelectScreen.levelTimer;
            // levelTimer is the chosen star target, 0 to 2, or negative when none; a star count is
            // raised only when the run beat that target's time and the target is above the stars
            // already held.
            if (lastStar >= 0 && lastStar+1 > current.stars[level]
                && time <= LevelData.GetStarTimes(level)[lastStar]) {
                int oldStars = current.stars[level];
                current.stars[level] = (byte)(lastStar+1);
                // Adds only the gain, e.g. moving from 1 to 3 stars adds 2, so the total matches
                // the per-level sum rebuilt at load.
                current.starsTotal += current.stars[level] - oldStars;
                
                // Check if there's a star bonus
                int themeIndex = (int)LevelData.GetLevelTheme(level);
                // The bonus is checked only when stars rise, so a theme that is already complete
                // pays out only on the run that completes it.
                if (current.CheckStarBonusComplete(themeIndex)) {
                    current.coinsByStarBonus += LevelData.starBonusAmount[themeIndex];
                    Frontend.starRewardComplete = true;
                    Analytics.CoinEvent("Level", "StarBonus_" + LevelData.themeName[themeIndex], LevelData.starBonusAmount[themeIndex]);
                }
            }

            // Gem Collecting?
            for (int i = 0; i < GEMS_PER_LEVEL; ++i) {
                int index = level * GEMS_PER_LEVEL + i;
                int val = (levelGems >> i) & 1;
                current.gems[index >> 3] |= (byte)(val << (index & 7));
            }
        } else {
            SetFlag(GameFlag.TutorialCompleted, true);
            Tutorial.tutorialplayed = true;
        }

        // Accumulate the level run statistics
        int totalCoins = GameData.levelCoins + GetBonusCoinsCount();
        current.coinsEarned += totalCoins;
        Analytics.CoinEvent("Level", (TimerSelectScreen.levelTimer + 1) + "_Star", totalCoins);
        // Run distances are floats cut to whole units before being added.
        current.distanceTotal += (uint)levelDistance;
        current.distanceSkiing += (uint)levelSkiing;
        for (int i = 0; i < ENEMY_TYPE_COUNT; ++i) {
            current.enemyHits[i] += levelEnemyHits[i];
        }

        // Count this run (change with v2.0c update.. potential to use this for
        // trial run counts.. shouldn't matter since requirement will be less
        // than trial run count).
        current.trialsRunsSinceLast++;

        // Save the changes
        Persist.SaveGame();

        // Achievements are only applicable if the user is signed in!
        if (!Global.UserSignedIn) {
            return;
        }
        CheckStaticAchievements();

        // Gem and Star Achievements require called logic.. only check if necessary
        if (level >= 0) {
            int star = TimerSelectScreen.levelTimer+1;
            int gems = 0;
            for (int i = 0; i < GEMS_PER_LEVEL; ++i) {
                if (GetGemCollected(i, level)) {
                    ++gems;
                }
            }
            if (star == STARS_PER_LEVEL || gems == GEMS_PER_LEVEL) {
                CheckStarAchievements();
                CheckGemAchievements();
                // New Achievements
                Achievements.SetProgress(AchievmentId.CartoonNinja, 0.5f * (Achievements.GetProgress(AchievmentId.StarLord) + Achievements.GetProgress(AchievmentId.TreasureKing)));
                Achievements.SetProgress(AchievmentId.TheIceKing, 0.5f * (Achievements.GetProgress(AchievmentId.StarChief) + Achievements.GetProgress(AchievmentId.TreasureMonarch)));
            }
        }

        // Report all the achievement progress
        Achievements.ReportAll();
    }
    
    private static void CheckStaticAchievements()
    {
        // -- CoinFinder, CoinCollector, CoinLover, CartoonCoinChampion, and CartoonCoinTycoon --
        int totalCoinCount = current.coinsEarned + current.coinsByAd + current.coinsByStarBonus + current.coinsByPresent;
        Achievements.SetProgress(AchievmentId.CoinFinder, Mathf.Clamp01(totalCoinCount/25000.0f));
        Achievements.SetProgress(AchievmentId.CoinCollector, Mathf.Clamp01(totalCoinCount/50000.0f));
        Achievements.SetProgress(AchievmentId.CoinLover, Mathf.Clamp01(totalCoinCount/100000.0f));
        Achievements.SetProgress(AchievmentId.CartoonCoinChampion, Mathf.Clamp01(totalCoinCount/500000.0f));
        Achievements.SetProgress(AchievmentId.CartoonCoinTycoon, Mathf.Clamp01(totalCoinCount/1000000.0f));

        // -- Distance Achievements -- //
        Achievements.SetProgress(AchievmentId.Runner, Mathf.Clamp01(current.distanceTotal/1000.0f));
        Achievements.SetProgress(AchievmentId.MiddleDistanceRunner, Mathf.Clamp01(current.distanceTotal/10000.0f));
        Achievements.SetProgress(AchievmentId.DistanceRunner, Mathf.Clamp01(current.distanceTotal/50000.0f));
        Achievements.SetProgress(AchievmentId.MarathonMan, Mathf.Clamp01(current.distanceTotal/100000.0f));
        Achievements.SetProgress(AchievmentId.WinterOlympics, Mathf.Clamp01(current.distanceSkiing/10000.0f));

        // -- Enemies -- //
        Achievements.SetProgress(AchievmentId.SlapHappy, Mathf.Clamp01(current.enemyHits[(int)Enemy.EnemyType.Penguin]/50.0f));
        Achievements.SetProgress(AchievmentId.PunchDrunk, Mathf.Clamp01(current.enemyHits[(int)Enemy.EnemyType.Skunk]/50.0f));
        Achievements.SetProgress(AchievmentId.CatFood, Mathf.Clamp01(current.enemyHits[(int)Enemy.EnemyType.Cat]/50.0f));
        Achievements.SetProgress(AchievmentId.BatteringRam, Mathf.Clamp01(current.enemyHits[(int)Enemy.EnemyType.Bunny]/50.0f));
        Achievements.SetProgress(AchievmentId.PlantFood, Mathf.Clamp01(current.enemyHits[(int)Enemy.EnemyType.Plant]/50.0f));
        Achievements.SetProgress(AchievmentId.BearHug, Mathf.Clamp01(current.enemyHits[(int)Enemy.EnemyType.Bear]/50.0f));
    }

    private static void CheckStarAchievements()
    {
        // Achievements for collecting all the stars!
        int stars = 0;
        int themeStars = 0;
        int[] totalThemeLevels = new int[LevelData.THEME_COUNT];
        int[] themeCount = new int[LevelData.THEME_COUNT];
        // Original Stars
        for (int i = 0; i < LEVEL_COUNT; ++i) {
            // This information will be used below
            int theme = (int)LevelData.GetLevelTheme(i);
            ++totalThemeLevels[theme];

            // This is only applicable if they got all three stars
            if (GetStarCount(i) < STARS_PER_LEVEL) {
                continue;
            }
            if (i < ORIGINAL_LEVEL_COUNT) {
                ++stars;
            }
            ++themeStars;
            ++themeCount[theme];
        }

        if (themeStars == 0) {
            return;
        }

        // They at least got a star achievement
        Achievements.SetProgress(AchievmentId.StarMan, 1.0f);

        // Now let's see the progress they made in each theme
        float[] themeProgress = new float[LevelData.THEME_COUNT];
        float   maxThemeProgress = 0;
        for (int i = 0; i < LevelData.THEME_COUNT; ++i) {
            // Ratio of fully starred levels in a theme, e.g. 3 of 6 levels gives 0.5; the best
            // theme drives SuperStarMan.
            themeProgress[i] = (float)themeCount[i]/(float)totalThemeLevels[i];
            maxThemeProgress = Mathf.Max(maxThemeProgress, themeProgress[i]);
        }
        Achievements.SetProgress(AchievmentId.SuperStarMan, maxThemeProgress);

        // Next, let's fill in the Star Lord/Chief status
        Achievements.SetProgress(AchievmentId.StarLord, stars/(float)ORIGINAL_LEVEL_COUNT);
        Achievements.SetProgress(AchievmentId.StarChief, themeStars/(float)LEVEL_COUNT);
    }

    private static void CheckGemAchievements() {
        // Achievements for collecting all the gems!
        int gems = 0;
        int themeGems = 0;
        int[] totalThemeLevels = new int[LevelData.THEME_COUNT];
        int[] themeCount = new int[LevelData.THEME_COUNT];
        // Original Gems
        for (int i = 0; i < LEVEL_COUNT; ++i) {
            // This information will be used below
            int theme = (int)LevelData.GetLevelTheme(i);
            ++totalThemeLevels[theme];

            // This is only applicable if they got all three gems
            int levelGems = 0;
            for (int g = 0; g < GEMS_PER_LEVEL; ++g) {
                if (GetGemCollected(g, i)) {
                    ++levelGems;
                }
            }
            if (levelGems < GEMS_PER_LEVEL) {
                continue;
            }
            if (i < ORIGINAL_LEVEL_COUNT) {
                ++gems;
            }
            ++themeGems;
            ++themeCount[theme];
        }

        if (themeGems == 0) {
            return;
        }
        
        // They at least got a gem achievement
        Achievements.SetProgress(AchievmentId.TreasureHunter, 1.0f);

        // Now let's see the progress they made in each theme
        float[] themeProgress = new float[LevelData.THEME_COUNT];
        float   maxThemeProgress = 0;
        for (int i = 0; i < LevelData.THEME_COUNT; ++i) {
            themeProgress[i] = (float)themeCount[i]/(float)totalThemeLevels[i];
            maxThemeProgress = Mathf.Max(maxThemeProgress, themeProgress[i]);
        }
        Achievements.SetProgress(AchievmentId.TreasureCollector, maxThemeProgress);

        // Next, let's fill in the Treasure King/Monarch status
        Achievements.SetProgress(AchievmentId.TreasureKing, gems/(float)ORIGINAL_LEVEL_COUNT);
        Achievements.SetProgress(AchievmentId.TreasureMonarch, themeGems/(float)LEVEL_COUNT);
    }
    
    // When a level completed, call this to check
    // if a level bonus has been completed
    private bool CheckStarBonusComplete(int themeIndex)
    {
        // A theme counts as complete only when every level of that theme has exactly three stars;
        // a theme with no levels counts as complete.
        for (int i = 0; i < LevelData.LEVEL_COUNT; i++) {
            // skip this level?
            if ((int)LevelData.GetLevelTheme(i) != themeIndex) {
                continue;
            }

            // this level not completed, break out
            if (this.stars[i] != STARS_PER_LEVEL) {
                return false;
            }
        }
        return true;
    }
    
    // Determine the bonus coins for the level
    public static int GetBonusCoinsCount()
    {
        // Bonus is 10 coins per star of the chosen target plus 5 per second under its time; e.g.
        // target 2 (3 stars) beaten by 4.2 s gives 30 + 21 = 51, then scaled by any active
        // collectable multipliers and floored.
        int level = LevelData.GetLoadedLevelIndex();
        float seconds = 0.0f;
        if (TimerSelectScreen.levelTimer >= 0) {
            float starTime = LevelData.GetStarTimes(level)[TimerSelectScreen.levelTimer];
            seconds = starTime - HudManager.instance.GetTimer();
        }
        int starCount = TimerSelectScreen.levelTimer+1;
        float count = starCount * 10 + seconds * 5.0f;

		if(GameManager.instance.T4_GemAllCollected_COIN) {
			count *= GameManager.instance.T4_Collectable_Bonus;
		}

		if(GameManager.instance.T5_GemAllCollected_COIN) {
			count *= GameManager.instance.T5_Collectable_Bonus;
		}
		
        return Mathf.FloorToInt(count);
    }
    
    // User has finished watching the rewarded video, so double coins!
    public static void DoubleLevelCoins()
    {
        // Rewarded video credits the run's coins and bonus a second time under ad coins, which is
        // what doubles them.
        int count = GameData.levelCoins + GameData.GetBonusCoinsCount();
        current.coinsByAd += count;
        Persist.SaveGame();
        Analytics.CoinEvent("Level", "Ad", count);
    }

    private int CalculateCoinsSpent()
    {
        int coins = 0;

        for (int i = 0; i < LevelData.SKIN_COUNT; ++i) {
            if (GetSkinOwned(i)) {
                coins += LevelData.skinPrice[i];
            }
        }

        for (int i = 0; i < LevelData.HELMET_COUNT; ++i) {
            if (GetHelmetOwned(i)) {
                coins += LevelData.helmetPrice[i];
            }
        }

        for (int i = 0; i < LevelData.THEME_COUNT; ++i) {
            if (GetThemeUnlocked(i)) {
                coins += LevelData.themePrice[i];
            }
        }

		// no analytics tracking now
		return 0;
    }
    #endregion

    #region iap
    private const string PRODUCT_ID_SEASON_ALL = "season_all";
    private const string PRODUCT_ID_SEASON_2 = "season_2";
    private const string PRODUCT_ID_SEASON_3 = "season_3";
    private const string PRODUCT_ID_SEASON_4 = "season_4";
    private const string PRODUCT_ID_SEASON_5 = "season_5";
    private const string PRODUCT_ID_COIN_DOUBLER = "coin_doubler";
    private const string PRODUCT_ID_COINPACK_A = "coinpack_a";
    private const string PRODUCT_ID_COINPACK_B = "coinpack_b";
    private const string PRODUCT_ID_COINPACK_C = "coinpack_c";
    private const string PRODUCT_ID_COINPACK_E = "coinpack_e";
    private const string PRODUCT_ID_COINPACK_F = "coinpack_f";
    private const string PRODUCT_ID_COINPACK_PREFIX = "coinpack_";

    public static bool IsCoinPack(string product_id) {
        return product_id.StartsWith(PRODUCT_ID_COINPACK_PREFIX);
    }

    // Process a particular in app purchase
    public static void ApplyPurchase(IAP.InAppPurchaseReceipt receipt)
    {
        if (IsCoinPack(receipt.product_id)) {
            // A receipt quantity of zero is treated as one pack.
            ApplyCoinPack(receipt.product_id, receipt.quantity != 0 ? receipt.quantity : 1);
        } else {
            ApplyNonConsumable(receipt.product_id);
        }
    }

    // Apply an in-app purchase for the specified season pass
    public static void ApplyNonConsumable(string product_id)
    {
        if (product_id == PRODUCT_ID_SEASON_ALL) {
            // The all-season pass sets bits 1 to 3 (value 14); bit 0 is already set for the free
            // theme.
            themesIAP |= 14;
        } else if (product_id == PRODUCT_ID_SEASON_2) {
            themesIAP |= (1 << 1);
        } else if (product_id == PRODUCT_ID_SEASON_3) {
            themesIAP |= (1 << 2);
        } else if (product_id == PRODUCT_ID_SEASON_4) {
            themesIAP |= (1 << 3);
        } else if (product_id == PRODUCT_ID_SEASON_5) {
            themesIAP |= (1 << 4);
		} else if (product_id == PRODUCT_ID_COIN_DOUBLER) {
            coinDoubler = true;
        }
    }

    // Apply an in-app purchase for the specified coin pack
    public static void ApplyCoinPack(string product_id, long quantity)
    {
        // Unknown pack ids are worth 0 coins but are still saved and reported.
        int increment = GetCoinPackValue(product_id) * (int)quantity;
        current.coinsPurchased += increment;
        Persist.SaveGame();
        Analytics.CoinEvent("Purchased", product_id, increment);
    }

    // Retrieve the coin count associated with the
    // specified product
    public static int GetCoinPackValue(string product_id)
    {
        if (product_id == PRODUCT_ID_COINPACK_A) {
            return 50000;
        } else if (product_id == PRODUCT_ID_COINPACK_B) {
            return 150000;
        } else if (product_id == PRODUCT_ID_COINPACK_C) {
            return 250000;
        } else if (product_id == PRODUCT_ID_COINPACK_E) {
            return 500000;
        } else if (product_id == PRODUCT_ID_COINPACK_F) {
            return 1000000;
        }
        return 0;
    }

    public static bool HasCoinDoubler()
    {
        return coinDoubler;
    }
    #endregion

    public static void Save(Stream output)
    {
        GameData.current.SaveInternal(output);
    }

    /// <summary>
    /// Layout: nonce, version, counters, present time as ticks, skin and helmet as a single byte
    /// each, then the owned bitfields, gems, one star byte per level, one float per level and one
    /// 16-bit count per enemy type, then the nonce again. Any change here needs a new minor version
    /// and a matching branch in Load_v_01_X.
    /// </summary>
    private void SaveInternal(Stream output)
    {
        BinaryWriter bout = new BinaryWriter(output);
        bout.Write(MAGIC_NONCE);
        bout.Write(VERSION_MAJOR);
        bout.Write(VERSION_MINOR);

        bout.Write(flags);
        bout.Write(coinsEarned);
        bout.Write(coinsByAd);
        bout.Write(coinsByStarBonus);
        bout.Write(coinsByPresent);
        bout.Write(coinsPurchased);
        bout.Write(coinsSpent);
        bout.Write(presentLastAwardedTime.Ticks);
        bout.Write(trialsRunsSinceLast);
        bout.Write(presentsAwarded);
        bout.Write(trialsAwarded);
        bout.Write(distanceTotal);
        bout.Write(distanceSkiing);
        bout.Write(themesUnlocked);
        // The selected skin and helmet are stored as one byte, so only indices 0 to 255 survive a
        // save.
        bout.Write((byte)skin);
        bout.Write(skinsOwned);
        bout.Write((byte)helmet);
        bout.Write(helmetsOwned);
        bout.Write(gems);
        bout.Write(stars);

        for (int i = 0; i < LEVEL_COUNT; ++i) {
            bout.Write(bestTimes[i]);
        }

        for (int i = 0; i < ENEMY_TYPE_COUNT; ++i) {
            bout.Write(enemyHits[i]);
        }

        bout.Write(MAGIC_NONCE);
    }
    
    public static bool Load(Stream input)
    {
        return GameData.current.LoadInternal(input);
    }

    /// <summary>
    /// Reads the header written by SaveInternal: a nonce, then major and minor version as two
    /// unsigned 16-bit values, and only versions 0.13 to 1.15 are accepted, with 1.x and 0.x
    /// sharing one reader.
    /// </summary>
    private bool LoadInternal(Stream input)
    {
        BinaryReader bin = new BinaryReader(input);
        
        // magic nonce
        uint nonce = bin.ReadUInt32();
        if (nonce != MAGIC_NONCE) {
            Debug.Log("BAD MAGIC_NONCE: 0x" + nonce.ToString("X8"));
            return false;
        }

        // version major
        ushort versionMajor = bin.ReadUInt16();

        // version minor
        ushort versionMinor = bin.ReadUInt16();
        
        if (versionMajor >= 0 && versionMajor <= 1 && versionMinor >= 13 && versionMinor <= 15) {
            return Load_v_01_X(bin, versionMajor, versionMinor);
        } else {
            Debug.Log("BAD SAVEGAME VERSION: " + versionMajor + "." + versionMinor);
            return false;
        }
    }

    /// <summary>
    /// BinaryReader.Read may return fewer bytes than asked for at the end of the stream, so a short
    /// read is turned into an IOException.
    /// </summary>
    private void BufferRead(BinaryReader bin, byte[] buffer, int count)
    {
        int read = bin.Read(buffer, 0, count);
        if (read < count) {
            throw new IOException();
        }
    }
    
    /// <summary>
    /// Fields must be read in the same order SaveInternal writes them; fields added in a later
    /// minor version are read only when the stored minor version is at least that number, otherwise
    /// the constructor defaults remain.
    /// </summary>
    private bool Load_v_01_X(BinaryReader bin, ushort versionMajor, ushort versionMinor)
    {
        // Major version 0 files hold the original 23 levels, so stars, times and gems are read for
        // that many levels and the remaining entries stay zero.
        int levelCount = versionMajor == 0 ? ORIGINAL_LEVEL_COUNT : LEVEL_COUNT;
        int skinBytes = versionMinor >= 15 ? SKIN_BYTES : 4; // 1.15 -> 6 bytes (48 skins)
        int helmetBytes = 1; // in previous versions, helmets had one byte (8 available)
        int enemyTypeCount = versionMinor >= 15 ? ENEMY_TYPE_COUNT : 11; // 1.15 -> 12 enemies
        // gems will always fill full bytes to avoid padding
        int gemCount = levelCount * GEMS_PER_LEVEL;
        // Gem bits are packed 3 per level and rounded up to whole bytes: 23 levels give 69 bits
        // and 9 bytes, 29 levels give 87 bits and 11 bytes, matching GEM_BYTES.
        int gemBytes = (gemCount + 7) / 8;

        // game flags
        flags = bin.ReadUInt32();
        
        // coins earned
        coinsEarned = bin.ReadInt32();
        
        // coins by ad
        coinsByAd = bin.ReadInt32();
        
        // added in 1.14
        if (versionMinor >= 14) {
            // coins by star bonus
            coinsByStarBonus = bin.ReadInt32();

            // coins by present
            coinsByPresent = bin.ReadInt32();
        }
        
        // coins purchased
        coinsPurchased = bin.ReadInt32();
        
        // coins spent
        coinsSpent = bin.ReadInt32();

        // present info - added in 1.14
        if (versionMinor >= 14) {
            // time present awarded
            presentLastAwardedTime = new DateTime(bin.ReadInt64(), DateTimeKind.Utc);

            // trials runs count
            trialsRunsSinceLast = bin.ReadInt32();

            // num presents awarded
            presentsAwarded = bin.ReadInt32();
        }
        
        // trials awarded - 1.15
        if (versionMinor >= 15) {
            trialsAwarded = bin.ReadInt32();
        }

        // distance from all time
        distanceTotal = bin.ReadUInt32();

        // 1.15
        if (versionMinor >= 15) {
            distanceSkiing = bin.ReadUInt32();
        }

        // themes
        if (versionMinor >= 13) {
            themesUnlocked = bin.ReadUInt32();
        }
      
        // skin
        skin = bin.ReadByte();
        // Older files store 4 skin bytes (32 skins); the remaining bytes of the 6-byte array keep
        // their constructor value, so the first skin stays owned even when the file has it cleared
        // only in the bytes read.
        BufferRead(bin, skinsOwned, skinBytes);
                
        // helmet
        helmet = bin.ReadByte();
        BufferRead(bin, helmetsOwned, helmetBytes);
                
        // gems
        BufferRead(bin, gems, gemBytes);
        
        // stars
        BufferRead(bin, stars, levelCount);
        
        // The total is rebuilt from the per-level stars because it is never written to the file;
        // ApplyLevelAchievements keeps it in step afterwards by adding only the gain for a level.
        starsTotal = 0;
        for (int i = 0; i < levelCount; ++i) {
            starsTotal += stars[i];
        }

        // best times
        for (int i = 0; i < levelCount; ++i) {
            bestTimes[i] = bin.ReadSingle();
        }

        // enemy hits
        for (int i = 0; i < enemyTypeCount; ++i) {
            enemyHits[i] = bin.ReadUInt16();
        }
 
        // Apply testData bug fix to determine if a user has already been
        // awarded the star bonus (don't want to mess with version numbers
        // though, so we're just going to see star count on a per theme
        // basis now)
        if (versionMinor <= 13) {
            for (int themeIndex = 0; themeIndex < LevelData.THEME_COUNT; ++themeIndex) {
                if (CheckStarBonusComplete(themeIndex)) {
                    coinsByStarBonus += LevelData.starBonusAmount[themeIndex];
                }
            }
        }
        
        // nonce at end of file
        uint nonce = bin.ReadUInt32();
        return nonce == MAGIC_NONCE;
    }
}
