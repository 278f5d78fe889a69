namespace Facebook.Unity
{
    /// <summary>
    /// Holds result from  FB.Feed, FB.ShareLink, FB.FeedShare, and dialogs.
    /// </summary>
    public interface IShareResult : IResult
    {
        /// <summary>
        /// Gets the post identifier.
        /// </summary>
        string PostId { get; }
    }
}
