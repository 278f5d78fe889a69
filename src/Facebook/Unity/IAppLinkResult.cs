namespace Facebook.Unity
{
    using System.Collections.Generic;

    /// <summary>
    /// Holds result from  FB.GetAppLink call.
    /// </summary>
    public interface IAppLinkResult : IResult
    {
        /// <summary>
        /// Gets the url for the current app.
        /// </summary>
        string Url { get; }

        /// <summary>
        /// Gets the target url of the current app.
        /// </summary>
        string TargetUrl { get; }

        /// <summary>
        /// Gets the referer of the current app.
        /// </summary>
        string Ref { get; }

        /// <summary>
        /// Gets the extras of the current app.
        /// </summary>
        IDictionary<string, object> Extras { get; }
    }
}
