/*
 * Keeps its GameObject active only while the QualitySettings level lies between qualityMin and
 * qualityMax inclusive, checked at Start and on each QualityManager change notification.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class QualitySpecificAsset : MonoBehaviour
{
    public int qualityMin = 0;
    public int qualityMax;

    // Use this for initialization
    void Start()
    {
        // The handler stays subscribed while the object is inactive, which is what lets it switch
        // itself back on.
        QualityManager.onQualityLevelChanged += OnQualityLevelChanged;
        OnQualityLevelChanged();
    }

    private void OnDestroy()
    {
        QualityManager.onQualityLevelChanged -= OnQualityLevelChanged;
    }

    private void OnQualityLevelChanged()
    {
        int quality = QualitySettings.GetQualityLevel();

        if (quality >= qualityMin && quality <= qualityMax) {
            gameObject.SetActive(true);
        } else {
            gameObject.SetActive(false);

        }
    }
}
