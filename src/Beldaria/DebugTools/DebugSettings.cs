/*
 * Answers debug-setting queries, and reports every setting as disabled whatever is passed.
 */
namespace Beldaria.DebugTools
{
    public class DebugSettings
    {
        public static bool IsEnabled(DebugSetting setting)
        {
            return false;
        }
    }
}
