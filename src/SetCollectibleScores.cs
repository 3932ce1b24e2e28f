using UnityEngine;
using UnityEngine.UI;

public class SetCollectibleScores : MonoBehaviour
{
	// - Sprites for the result medal depending on players's score
	public Sprite lockedImage;   // Displayed when the theme has not been completed yet
	public Sprite unlockedImage;   // Displayed when the theme has been completed

	/// <summary>
	/// One slot per theme, so theme indices must be 0 to 4.
	/// </summary>
	int[] starCount;
	int[] gemCount;
	int[] levelCount;

	// text and image for the displayed scores and stats
	Text[] starScore;
	Image[] starMedal;

	Text[] trophyScore;
	Image[] trophyMedal;

	// * Initializations
	void Awake()
	{
		// Find the number of theme pages
		int pageCount = transform.childCount;

		// Initialize globals
		starScore = new Text[pageCount];
		starMedal = new Image[pageCount];
		trophyScore = new Text[pageCount];
		trophyMedal = new Image[pageCount];

		// Check for available pages
		for (int i = 0; i < pageCount; i++)
		{
			// Each child page must contain Stars/Score_Label/Medal and Trophies/Score_Label/Medal,
			// or Awake throws.
			Transform page = transform.GetChild(i);

			// Stars theme counter
			Transform starsPage = page.FindChild("Stars");
			Transform starsTab = starsPage.FindChild("Score_Label");
			Transform starsMedal = starsTab.FindChild("Medal");

			starScore[i] = starsTab.GetComponent<Text>();
			starMedal[i] = starsMedal.GetComponent<Image>();


			// Trophies theme counter
			Transform trophiesPage = page.FindChild("Trophies");
			Transform trophiesTab = trophiesPage.FindChild("Score_Label");
			Transform trophiesMedal = trophiesTab.FindChild("Medal");

			trophyScore[i] = trophiesTab.GetComponent<Text>();
			trophyMedal[i] = trophiesMedal.GetComponent<Image>();
		}
	}

	// Get cumulative star and trophy counters of each level's theme
	void RefreshThemeCounters()
	{
		// Initialize theme counters
		starCount = new int[LevelData.THEME_COUNT];
		// Counters are rebuilt from zero on each enable, so repeated refreshes never accumulate.
		gemCount = new int[LevelData.THEME_COUNT];
		levelCount = new int[LevelData.THEME_COUNT];

		// Iterate over levels
		for (int i = 0; i < LevelData.LEVEL_COUNT; i++)
		{
			// Get index of the corresponding theme
			int theme = (int)LevelData.GetLevelTheme(i);

			// Add star count
			starCount[theme] += GameData.GetStarCount(i);

			// Add level count
			levelCount[theme]++;

			// Iterate over 3 trophies of a level
			for (int j = 0; j < GameData.GEMS_PER_LEVEL; j++)
			{
				// If it was collected, add gem count
				if (GameData.GetGemCollected(j, i))
					gemCount[theme]++;
			}
		}
	
		// Validity test
		int pages = Mathf.Min(transform.childCount, LevelData.THEME_COUNT);

		// Check for available pages
		for (int i = 0; i < pages; i++)
		{
			// Set star Text
			int maxCount = levelCount[i] * GameData.STARS_PER_LEVEL;
			// The maximum is three per level. For example, 4 levels in a theme gives "n/12".
			starScore[i].text = starCount[i].ToString() + "/" + maxCount.ToString();

			// Set theme medal image
			starMedal[i].sprite = starCount[i] != maxCount ? lockedImage : unlockedImage;

			// Set trophy Text
			maxCount = levelCount[i] * GameData.GEMS_PER_LEVEL;
			// Gems are also counted against three per level, matching the three checks per level
			// above.
			trophyScore[i].text = gemCount[i].ToString() + "/" + maxCount.ToString();

			// Set theme medal image
			trophyMedal[i].sprite = gemCount[i] != maxCount ? lockedImage : unlockedImage;
		}
	}
	

	// * On enable
	void OnEnable()
	{
		// Refresh theme counters
		RefreshThemeCounters();
	}
}
