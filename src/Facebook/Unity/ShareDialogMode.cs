namespace Facebook.Unity
{
    /// <summary>
    /// Share dialog mode.
    /// </summary>
    public enum ShareDialogMode
    {
        /// <summary>
        /// Automatic mode.
        /// </summary>
        AUTOMATIC,

        /// <summary>
        /// Native mode.
        /// </summary>
        NATIVE,

        /// <summary>
        /// Web mode.
        /// </summary>
        WEB,

        /// <summary>
        /// Feed mode.
        /// </summary>
        FEED,
    }
}
