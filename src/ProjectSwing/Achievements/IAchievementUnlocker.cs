/*
 * A single parameterless Initialize method is the whole contract.
 */
namespace ProjectSwing.Achievements {
    public interface IAchievementUnlocker {
        void Initialize();
    }
}
