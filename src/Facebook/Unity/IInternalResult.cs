namespace Facebook.Unity
{
    /// <summary>
    /// Used by FacebookManager to call the right callback for a result.
    /// </summary>
    internal interface IInternalResult : IResult
    {
        /// <summary>
        /// Gets the callback identifier for the result.
        /// </summary>
        /// <value>The callback identifier.</value>
        string CallbackId { get; }
    }
}
