using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// The end screen's coin bank (its Text): counts the shown total up as coins go into the bank.
/// </summary>
public class EndScreenHudFX : MonoBehaviour
{
    public static EndScreenHudFX instance;

    private const float COUNT_TIME = 1.0f;

    private Text bankText;
    private bool starBonusShown;

    void Awake()
    {
        instance = this;
        bankText = GetComponent<Text>();
    }

    void OnDestroy()
    {
        instance = null;
    }

    // A star bonus that this run earned is left out until GameManager's notice shows it going in.
    void OnEnable()
    {
        int pending = Frontend.starRewardComplete && !starBonusShown ? LevelData.starBonusAmount[(int)LevelData.GetLevelTheme(LevelData.GetLoadedLevelIndex())] : 0;
        bankText.text = (GameData.GetTotalCoinCount() - pending).ToString("N0");
    }

    // The ad's reward: the run's coins and bonus are credited again.
    public void DoubleCoins()
    {
        int before = GameData.GetTotalCoinCount();
        GameData.DoubleLevelCoins();
        StartCoroutine(CountToBank(before));
    }

    // The star bonus is already credited by GameData.ApplyLevelAchievements; this shows it going in.
    public void AddStarBonusCoinsToBank(int amount)
    {
        starBonusShown = true;
        StartCoroutine(CountToBank(GameData.GetTotalCoinCount() - amount));
    }

    IEnumerator CountToBank(int from)
    {
        int to = GameData.GetTotalCoinCount();
        float progress = 0.0f;
        while (progress < 1.0f) {
            progress = Mathf.Min(1.0f, progress + Time.deltaTime / COUNT_TIME);
            bankText.text = Mathf.RoundToInt(Mathf.Lerp(from, to, progress)).ToString("N0");
            yield return null;
        }
    }
}
