/*
 * Names the three kinds of gift: Basic, Daily and OptIn.
 */
namespace ProjectSwing.Gifts.Backend {
	public enum GiftType {
		Basic,
		Daily,
		OptIn
	}
}
