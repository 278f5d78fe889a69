namespace Facebook.Unity
{
    /// <summary>
    /// Http methods supported by Graph API.
    /// </summary>
    public enum HttpMethod
    {
        /// <summary>
        /// Gets the specified Open Graph Object(s).
        /// </summary>
        GET,

        /// <summary>
        /// Updates the specified Open Graph Object(s).
        /// </summary>
        POST,

        /// <summary>
        /// Removes the specified Open Graph Object(s).
        /// </summary>
        DELETE,
    }
}
