using UnityEngine;

namespace Host
{
    public static class Boot
    {
        // The engine cleared, every scene registered, the game's persistent Global object made (it adds
        // its QualityManager and starts the services in Awake), then the front end loaded.
        public static void Start()
        {
            EngineHost.Reset();
            Scenes.RegisterAll();
            new GameObject("Global").AddComponent<Global>();
            Application.LoadLevel("Frontend");
        }
    }
}
