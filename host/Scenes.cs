/*
 * Registers a builder with EngineHost for every scene name the game loads: the frontend, one level
 * map per theme, the bridge scene, each level under its LevelData name, and the tutorial.
 */
using UnityEngine;

namespace Host
{
    public static class Scenes
    {
        // One builder per scene name the game loads.
        public static void RegisterAll()
        {
            EngineHost.RegisterScene("Frontend", FrontendScene.Build);
            for (int i = 0; i < LevelData.THEME_COUNT; i++) {
                // Each lambda needs its own copy, because capturing i would leave every level map
                // builder with THEME_COUNT.
                int theme = i;
                EngineHost.RegisterScene(LevelData.themeName[i] + "_LevelMap", () => FrontendScene.BuildLevelMap(theme));
            }
            EngineHost.RegisterScene("Bridge", () => new GameObject("Bridge").AddComponent<SceneBridge>());
            for (int i = 0; i < LevelData.LEVEL_COUNT; i++) {
                string name = LevelData.GetLevelName(i);
                EngineHost.RegisterScene(name, () => LevelScene.Build(name));
            }
            EngineHost.RegisterScene("Tutorial", () => LevelScene.Build("Tutorial"));
        }
    }
}
