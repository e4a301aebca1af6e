/*
 * Posts the game's messages to the player's Facebook feed: each Post* method builds a localized
 * message and hands it to Post, which goes through AssertLoggedIn so that a login is asked for
 * first when the publish permission is missing. The manager is set up lazily, on the first use of
 * Manager. With FacebookEnabled off, AssertLoggedIn returns at once, so a Post's pCallback does
 * not run.
 */
using System;
using System.Collections.Generic;
using EVDAFEN;

/// <summary>
/// The game's posts to Facebook, through FacebookManager. Nothing happens unless
/// BuildSettings.Current.FacebookEnabled is on; a post asks for a login first when needed.
/// </summary>
public static class SolmeLioFacebook
{
	public const string AppId = "FACEBOOK_APP_ID";

	private static readonly string[] ReadPermissions = { "email" };
	private static readonly string[] PublishPermissions = { "publish_actions" };
	private static bool _initialized;

	private static EVDAFEN.FacebookManager Manager
	{
		get
		{
			// Initialize runs once, on the first access through Manager; later accesses return the
			// same instance without setting it up again.
			if (!_initialized)
			{
				_initialized = true;
				EVDAFEN.FacebookManager.Instance.Initialize(AppId, ReadPermissions, PublishPermissions);
			}
			return EVDAFEN.FacebookManager.Instance;
		}
	}

	public static bool IsLoggedIn
	{
		// Logged in here means holding the publish permission. With Facebook off, the && stops
		// before Manager, so the manager is not set up.
		get { return BuildSettings.Current.FacebookEnabled && Manager.HasPermissions(PublishPermissions); }
	}

	public static void Logout()
	{
		if (BuildSettings.Current.FacebookEnabled)
		{
			Manager.EndSession();
		}
	}

	/// <summary>
	/// Asks for a login unless logged in; pCallback runs when the login is over, logged in or not.
	/// </summary>
	public static void AssertLoggedIn(Action pCallback)
	{
		if (!BuildSettings.Current.FacebookEnabled)
		{
			return;
		}
		if (IsLoggedIn)
		{
			if (pCallback != null) pCallback();
			return;
		}
		Manager.Authorize(pCallback);
	}

	public static void PostLevelComplete(int pEpisode, int pLevelNum, float pTime, bool pExpert, StarValue pStar, Action pCallback)
	{
		// Language.Get fills in the level number, then %t is replaced with the time as
		// LevelCompleteTimeSection.ToTimeString formats it.
		string message = Language.Get(pExpert ? "facebook level complete expert" : "facebook level complete", pLevelNum)
			.Replace("%t", LevelCompleteTimeSection.ToTimeString(pTime));
		Post(message, pCallback);
	}

	public static void PostCompletedEpisodeTwoToStream(int pLevelNum, Action pCallback)
	{
		Post(Language.Get("facebook episode complete"), pCallback);
	}

	public static void PostDemonToStream(int pLevelNum, Action pCallback)
	{
		Post(Language.Get("facebook demon", pLevelNum), pCallback);
	}

	public static void PostTrueMasterToStream(int pLevelNum, Action pCallback)
	{
		Post(Language.Get("facebook true master", pLevelNum), pCallback);
	}

	private static void Post(string pMessage, Action pCallback)
	{
		AssertLoggedIn(delegate
		{
			// The login may have been refused; pCallback still runs so the caller's flow goes on,
			// but nothing is posted.
			if (!IsLoggedIn)
			{
				if (pCallback != null) pCallback();
				return;
			}
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters["message"] = pMessage;
			// The post's result is not looked at; pCallback runs whatever it holds.
			Manager.GraphPost("me/feed", parameters, delegate(object pResult)
			{
				if (pCallback != null) pCallback();
			});
		});
	}
}
