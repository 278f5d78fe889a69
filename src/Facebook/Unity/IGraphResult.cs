namespace Facebook.Unity
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Holds result from FB.API call.
    /// </summary>
    public interface IGraphResult : IResult
    {
        /// <summary>
        /// Gets the result as a list parsed from a json.
        /// </summary>
        /// <value>The result list.</value>
        IList<object> ResultList { get; }

        /// <summary>
        /// Gets the texture for the result.
        /// </summary>
        /// <value>The texture.</value>
        Texture2D Texture { get; }
    }
}
