namespace Facebook.Unity
{
    /// <summary>
    /// Enum of supported open graph actions.
    /// </summary>
    public enum OGActionType
    {
        /// <summary>
        /// Send open graph action.
        /// </summary>
        SEND,

        /// <summary>
        /// Ask for open graph action.
        /// </summary>
        ASKFOR,

        /// <summary>
        /// Turn open graph action.
        /// </summary>
        TURN,
    }
}
