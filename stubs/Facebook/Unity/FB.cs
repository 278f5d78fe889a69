// Stand-in for the social SDK: Init completes and calls back; ShareLink calls back with a result
// that is not cancelled and has no error and no post id. Compiled into the game's assembly beside
// the SDK types that src/Facebook holds. IFacebook, IFacebookCallbackHandler, IAppInviteResult and
// AccessToken are named by src/Facebook and have no members, since nothing calls any.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public interface IFacebook { }
	public interface IFacebookCallbackHandler { }
	public interface IAppInviteResult : IResult { }
	public class AccessToken { }

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		/// <summary>Stand-in only: the state of a freshly started program.</summary>
		public static void Reset() { IsInitialized = false; }

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
		{
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp() { }

		public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
		{
			if (callback != null) callback(new ShareResult());
		}

		class ShareResult : IShareResult
		{
			public string PostId { get { return null; } }
			public string Error { get { return null; } }
			public IDictionary<string, object> ResultDictionary { get { return new Dictionary<string, object>(); } }
			public string RawResult { get { return string.Empty; } }
			public bool Cancelled { get { return false; } }
		}
	}
}
