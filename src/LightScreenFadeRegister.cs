/*
 * Registers this object's light with ScreenFader, except at quality level 0, where any
 * non-directional light is disabled instead.
 */
using UnityEngine;

public class LightScreenFadeRegister : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        if (QualitySettings.GetQualityLevel() == 0 && GetComponent<Light>().type != LightType.Directional)
        {
            GetComponent<Light>().enabled = false;
            return;
        }
        ScreenFader.instance.AddLight(GetComponent<Light>());
    }
}
