/*
 * An achievement identified by its Google resource id string.
 */
namespace ProjectSwing.Achievements {
    public class Achievement {
        public string googleResourceId { get; set; }
    }
}
