/*
 * Extends IFacebook with a share dialog mode, app invites and deferred app link fetching, each
 * answered through a typed callback.
 */
namespace Facebook.Unity.Mobile
{
    using System;

    internal interface IMobileFacebook : IFacebook
    {
        ShareDialogMode ShareDialogMode { get; set; }

        void AppInvite(
            Uri appLinkUrl,
            Uri previewImageUrl,
            FacebookDelegate<IAppInviteResult> callback);

        void FetchDeferredAppLink(FacebookDelegate<IAppLinkResult> callback);
    }
}
