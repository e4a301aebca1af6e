namespace Player
{
    /// <summary>
    /// The scenes after a level: level complete, post-complete, leaderboards, credits and the end of
    /// the game.
    /// </summary>
    public static class ResultScenes
    {
        /// <summary>
        /// Builds the named scene if it is one of these; false otherwise.
        /// </summary>
        public static bool Build(string name)
        {
            return false;
        }
    }
}
