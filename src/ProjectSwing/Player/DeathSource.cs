namespace ProjectSwing.Player
{
    /// <summary>
    /// Represents the circumstances the player died in
    /// </summary>
    public enum DeathSource
    {
        /// <summary>
        /// The kinds of death the player can suffer.
        /// </summary>
        Lava, Spikes, Enemy, PressD
    }
}
