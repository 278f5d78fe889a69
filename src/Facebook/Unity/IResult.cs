namespace Facebook.Unity
{
    using System.Collections.Generic;

    /// <summary>
    /// Base interface for results from API calls.
    /// </summary>
    public interface IResult
    {
        /// <summary>
        /// Gets any error passed back from the API call.
        /// </summary>
        string Error { get; }

        /// <summary>
        /// Gets the result as a dictionary parsed from a json.
        /// </summary>
        /// <value>The result dictionary.</value>
        IDictionary<string, object> ResultDictionary { get; }

        /// <summary>
        /// Gets the raw result from the call.
        /// </summary>
        /// <value>The raw json result.</value>
        string RawResult { get; }

        /// <summary>
        /// Gets a value indicating whether the call was cancelled either
        /// manually by the user or the app.
        /// </summary>
        bool Cancelled { get; }
    }
}
