using System.Collections.Generic;

namespace Facebook.Unity
{
    /// <summary>
    /// Holds result from  FB.AppRequest call.
    /// </summary>
    public interface IAppRequestResult : IResult
    {
        /// <summary>
        /// Gets the request identifier.
        /// </summary>
        string RequestID { get; }

        /// <summary>
        /// Gets the recipients for the users.
        /// </summary>
        IEnumerable<string> To { get; }
    }
}
