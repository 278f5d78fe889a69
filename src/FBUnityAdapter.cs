/*
 * Wraps the Facebook SDK for startup and link sharing, and reports results through static fields
 * that other code polls. Start initializes the SDK and keeps this object alive across scene loads.
 * FBPost starts a share, and PostListener later sets shareStatus to 1 for an error or cancel, 2
 * for a post with an ID, or 3 for a post without one. shareStatus stays 0 while a share is
 * pending.
 */
using UnityEngine;
using System;
using Facebook.Unity;

public class FBUnityAdapter : MonoBehaviour
{
	public static bool FBReady;
	public static int shareStatus;
	public static string status;
	public static int loginStatus;

	// Use this for initialization
	void Start () {
		FBInit();
		shareStatus = 0;
		status = string.Empty;
		DontDestroyOnLoad(gameObject);
	}

	public static void FBInit()
	{
		FBReady = FB.IsInitialized;
		if (!FB.IsInitialized)
		{
			FB.Init(InitListener, onHide);
			}
	}

	static void InitListener()
	{
		if (FB.IsInitialized)
		{
			FB.ActivateApp();
			FBReady = true;
			print("FB Activated.");
		}
		else
		{
			print("FB Failed.");
		}
	}

	/// <summary>
	/// Passed to FB.Init as the hide callback: game time stops while the SDK takes focus and
	/// resumes when focus returns.
	/// </summary>
	public static void onHide(bool focus)
	{
		if (focus)
		{
			Time.timeScale = 1;
		}
		else
		{
			Time.timeScale = 0;
		}
	}

	public static void FBPost(string msg)
	{
		shareStatus = 0;
		try
		{
			FacebookDelegate<IShareResult> callback = PostListener;
			FB.ShareLink(
				new Uri("https://game-page.example/"),
				"TsumaMia!",
				msg,
				null,
				callback
			);
		}
		catch(Exception ex)
		{
			// An exception thrown while starting the share marks it failed at once, without
			// waiting for PostListener.
			print(ex.StackTrace);
			shareStatus = 1;
			return;
		}
	}

	static void PostListener(IShareResult result)
	{
		if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
		{
			shareStatus = 1;
			print("Share error.");
		}
		else if (!String.IsNullOrEmpty(result.PostId))
		{
			shareStatus = 2;
			print("Posted: " + result.PostId);
		}
		else
		{
			shareStatus = 3;
			print("Posted.");
		}
	}

	// Update is called once per frame
	void Update () {
	}
}
