/*
 * Names of debug options, each a plain enum value from zero.
 */
namespace Beldaria.DebugTools
{
    public enum DebugSetting
    {
        RunInSlowMotion,
        OnlyRewardSegments,
        DisableCloudSync,
        UseEditorSaveState,
        ManyLives,
        KillPlayerWhenDPressed
    }
}
