/*
 * Extends IFacebookCallbackHandler with handlers that take raw message strings for invites and app
 * links.
 */
namespace Facebook.Unity.Mobile
{
    internal interface IMobileFacebookCallbackHandler : IFacebookCallbackHandler
    {
        void OnAppInviteComplete(string message);

        void OnFetchDeferredAppLinkComplete(string message);
    }
}
