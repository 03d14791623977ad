namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Specifies the collection to which a given leaderboard belongs.
    /// </summary>
    public enum LeaderboardCollection
    {
        /// <summary>
        /// Public leaderboard.
        /// </summary>
        Public = 1,

        /// <summary>
        /// Social leaderboard.
        /// </summary>
        Social
    }

    /// <summary>
    /// Specifies the time span for the scores to be retrieved.
    /// </summary>
    public enum LeaderboardTimeSpan
    {
        /// <summary>
        /// A day's time span.
        /// </summary>
        Daily = 1,

        /// <summary>
        /// A week's time span.
        /// </summary>
        Weekly,

        /// <summary>
        /// Complete available time span from the start.
        /// </summary>
        AllTime
    }

    /// <summary>
    /// Specifies the starting of the page for retrieving the player centered page.
    /// </summary>
    public enum LeaderboardStart
    {
        /// <summary>
        /// Returns leaderboard from the top.
        /// </summary>
        TopScores = 1,

        /// <summary>
        /// Returns leaderboard centered to the logged in player's rank.
        /// </summary>
        PlayerCentered
    }
    
    /// <summary>
    /// Specifies where Google Play game services pop-ups should align on screen.
    /// </summary>
    public enum Gravity
    {
        /// <summary>
        /// These numbers equal Android's Gravity constants, so they pass to the platform unchanged.
        /// Flags can be combined, e.g. TOP | CENTER_HORIZONTAL = 48 | 1 = 49.
        /// </summary>
        TOP = 48,
        BOTTOM = 80,
        /// <summary>
        /// LEFT (3) and RIGHT (5) share bits, so they are not plain single-bit flags.
        /// </summary>
        LEFT = 3,
        RIGHT = 5,
        CENTER_HORIZONTAL = 1,
    }
}
