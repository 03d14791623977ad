/*
 * Two ad kinds, Normal and OptIn, numbered 0 and 1.
 */
namespace ProjectSwing.Ads {
    public enum AdType {
        Normal,
        OptIn
    }
}
