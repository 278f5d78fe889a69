namespace Facebook.Unity
{
    /// <summary>
    /// Hide unity delegate.
    /// </summary>
    public delegate void HideUnityDelegate(bool isUnityShown);
}
