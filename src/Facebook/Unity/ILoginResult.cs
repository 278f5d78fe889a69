namespace Facebook.Unity
{
    /// <summary>
    /// Holds result from login calls.
    /// </summary>
    public interface ILoginResult : IResult
    {
        /// <summary>
        /// Gets the access token of the current session.
        /// </summary>
        AccessToken AccessToken { get; }
    }
}
