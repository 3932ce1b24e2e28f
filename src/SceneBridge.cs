using UnityEngine;

/// <summary>
/// The Bridge scene between the front end and the episodes: loads the front end, or the selected
/// episode when loadFrontend is false.
/// </summary>
public class SceneBridge : MonoBehaviour
{
    public static bool loadFrontend;

    void Start()
    {
        Application.LoadLevel(loadFrontend ? "Frontend" : LevelSelectCameraController.GetSelectedLevel());
    }
}
