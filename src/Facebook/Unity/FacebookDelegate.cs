namespace Facebook.Unity
{
    /// <summary>
    /// Callback for when an API call completes.
    /// </summary>
    /// <typeparam name="T">An IResult type.</typeparam>
    public delegate void FacebookDelegate<T>(T result)
        where T : IResult;
}
