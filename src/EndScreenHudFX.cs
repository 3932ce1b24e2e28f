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

    void Awake()
    {
        instance = this;
        bankText = GetComponent<Text>();
    }

    void OnDestroy()
    {
        instance = null;
    }

    void OnEnable()
    {
        bankText.text = GameData.GetTotalCoinCount().ToString("N0");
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
