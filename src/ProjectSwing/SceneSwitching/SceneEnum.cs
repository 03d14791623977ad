using System;
using Beldaria.Logging;

namespace ProjectSwing.SceneSwitching
{
    // The game's scenes; each name is the scene's name in the build.
    public enum SceneEnum
    {
        GameScene
    }

    public static class SceneEnumExtensions
    {
        public static string ToSceneName(this SceneEnum scene)
        {
            return scene.ToString();
        }

        // Any other scene counts as the game scene, the one that a reload should bring back.
        public static SceneEnum GetSceneEnum(this string sceneName)
        {
            if (Enum.TryParse(sceneName, out SceneEnum scene))
            {
                return scene;
            }
            Log.Warning($"Unknown scene '{sceneName}', treating it as {SceneEnum.GameScene}");
            return SceneEnum.GameScene;
        }
    }
}
