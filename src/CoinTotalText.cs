/*
 * Shows the player's total coins. It can jump straight to the stored total or count up to it one
 * step at a time, with a coin sound on each step. activeInstance points at the enabled counter, so
 * other code can start the animation after it adds coins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CoinTotalText : MonoBehaviour {

    private const float COUNT_TIME = 0.05f;

    /// <summary>
    /// Set by the most recently enabled counter and cleared only by that same counter, so disabling
    /// an older one leaves it in place.
    /// </summary>
    public static CoinTotalText activeInstance;

    private int currentCoins;

    private void OnEnable() {
        Refresh();
        activeInstance = this;
    }
    private void OnDisable() {
        if (activeInstance == this) {
            activeInstance = null;
        }
        StopAllCoroutines();
    }

    public void Refresh () {
        // Also resets the baseline that IncrementCoins counts up from.
        currentCoins = GameData.GetTotalCoinCount();
        GetComponent<Text>().text = currentCoins.ToString("N0");
    }

    public void AnimatedRefresh(float countTime=COUNT_TIME) {
        StartCoroutine(IncrementCoins(countTime));
    }

    private IEnumerator IncrementCoins(float countTime) {
        var coinsText = GetComponent<Text>();
        var totalCoins = GameData.GetTotalCoinCount();

        // A do-while, so it runs once even when the total has not grown, playing one sound.
        do {
            int coinsToAdd = totalCoins - currentCoins;

            // The step shrinks as the gap closes. For example, counting from 0 to 250 takes one
            // +100 step, then +10 steps up to 240, then ten +1 steps.
            if (coinsToAdd > 19999) {
                currentCoins += 10000;
            }
            else if (coinsToAdd > 1999) {
                currentCoins += 1000;
            }
            else if (coinsToAdd > 199) {
                currentCoins += 100;
            }
            else if (coinsToAdd > 19) {
                currentCoins += 10;
            }
            else if (coinsToAdd > 0) {
                currentCoins += 1;
            }

            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.CoinSmall);

            coinsText.text = currentCoins.ToString("N0");
            yield return new WaitForSeconds(countTime);

        } while (currentCoins < totalCoins);
    }
}
