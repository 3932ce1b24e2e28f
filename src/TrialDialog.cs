/*
 * Decides once whether to offer a trial episode from a season the player lacks, then picks that
 * season plus a random trial skin and helmet. The popup's text and icon show the choice.
 * IsTrialAvailable must run first, since the theme stays -1 until then. If Awake has not yet set
 * the instance, it is found by its scene path.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class TrialDialog : PopupDialog
{
    private static TrialDialog instance;

    public Sprite[] seasonSprites;

    /// <summary>
    /// -1 means no season was chosen, so OnEnable leaves the dialog unchanged.
    /// </summary>
    private static int trialTheme = -1;
    private static bool trialAvailable;
    /// <summary>
    /// Per instance, so a newly found dialog evaluates the trial again.
    /// </summary>
    private bool availabilityEvaluated;

    private static TrialDialog GetInstance()
    {
        if (instance == null)
        {
            instance = GameObject.Find("FrontEnd_System").transform.Find("TrialDialog").GetComponent<TrialDialog>();
        }
        return instance;
    }

	protected new void Awake ()
	{
		base.Awake();
        
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
	
	protected new void OnEnable ()
	{
        int trialTheme = GetTrialTheme();
        if (trialTheme < 0)
        {
            return;
        }

        string theme = "Season " + (trialTheme + 1) + ": " + LevelData.GetThemeDisplayName(trialTheme);

		transform.FindChild("Body/Text").GetComponent<Text>().text = string.Format("Try an episode from\n{0}?", theme);

        // Theme 0 keeps its existing icon, and theme 2 uses seasonSprites[1].
        if (trialTheme >= 1 && (trialTheme - 1) < seasonSprites.Length)
        {
            transform.FindChild("Body/Icon").GetComponent<Image>().sprite = seasonSprites[trialTheme - 1];
        }
	}

    public static bool IsTrialAvailable()
    {
        TrialDialog instance = GetInstance();
        if (instance.availabilityEvaluated)
        {
            return trialAvailable;
        }
        instance.availabilityEvaluated = true;
        TrialDialog.trialTheme = -1;
        TrialDialog.trialAvailable = false;
        // Only themes 0 to 4 are checked, and each one the player does not have can be chosen.
        List<int> unownedThemes = new List<int>(5);
        if (GameData.IsTrialAvailable())
        {
            for (int theme = 0; theme < 5; theme++)
            {
                if (!GameData.GetThemeAvailable(theme))
                {
                    unownedThemes.Add(theme);
                }
            }

            if (unownedThemes.Count > 0)
            {
                trialAvailable = true;
                TrialDialog.trialTheme = unownedThemes[UnityEngine.Random.Range(0, unownedThemes.Count)];
                // The integer Range excludes its upper bound, so skin is 1 to 41 and helmet is 1
                // to 6.
                GameData.trialSkin = UnityEngine.Random.Range(1, 42);
                GameData.trialHelmet = UnityEngine.Random.Range(1, 7);
            }
        }

        return trialAvailable;
    }

    public static int GetTrialTheme()
    {
        return TrialDialog.trialTheme;
    }

    public static int GetTrialLevel()
    {
        List<int> levels = new List<int>(10);
        for (int k = 0; k < LevelData.LEVEL_COUNT; k++)
        {
            if ((int) LevelData.GetLevelTheme(k) == TrialDialog.trialTheme)
            {
                levels.Add(k);
            }
        }
        // Needs a chosen theme with at least one level, because an empty list cannot be indexed.
        return levels[UnityEngine.Random.Range(0, levels.Count)];
    }
}
