namespace Facebook.Unity
{
    /// <summary>
    /// Holds result from Mobile FB.GameGroupCreate.
    /// </summary>
    public interface IGroupCreateResult : IResult
    {
        /// <summary>
        /// Gets the group identifier of the created group.
        /// </summary>
        string GroupId { get; }
    }
}
