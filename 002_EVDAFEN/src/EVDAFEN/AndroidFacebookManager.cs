/*
 * Connects the Prime31 Facebook Android plugin to the abstract FacebookManager. Initialize stores
 * the app id and permission lists, hooks the plugin's static events to private handlers and calls
 * the plugin's init; those handlers turn plugin outcomes into the base Authorized event with a
 * cancelled flag. Authorize chains a login or read-permission request and then a
 * publish-permission reauthorization, moving one-shot delegates on and off Authorized between the
 * steps. Graph requests, the feed dialog and permission queries go to the plugin, and the native
 * composer is reported as unsupported. ReadPermissions and PublishPermissions stay null until
 * Initialize sets them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Prime31;

namespace EVDAFEN
{
	public class AndroidFacebookManager : FacebookManager
	{
		public override void Initialize(string pAppId, string[] pReadPermissions, string[] pPublishPermissions)
		{
			ApplicationId = pAppId;
			ReadPermissions = pReadPermissions;
			PublishPermissions = pPublishPermissions;

			// These are static events, so calling Initialize twice subscribes every handler twice
			// and each plugin outcome then raises Authorized twice.
			global::FacebookManager.dialogFailedEvent += OnDialogFailed;
			global::FacebookManager.loginFailedEvent += OnLoginFailed;
			global::FacebookManager.reauthorizationFailedEvent += OnReauthorizationFailed;
			global::FacebookManager.reauthorizationSucceededEvent += OnReauthorizationSucceeded;
			global::FacebookManager.sessionOpenedEvent += OnSessionOpened;

			FacebookAndroid.init();

			// IsAvailable turns true only after the plugin's init call has returned.
			IsAvailable = true;
		}

		public override void Authorize(System.Action pCallback)
		{
			// When every read and publish permission is already granted, the callback runs at once
			// and nothing is sent to the plugin.
			if (HasPermissions(ReadPermissions.Concatenate(PublishPermissions)))
			{
				// Idempotent if we already have all permissions
				Debug.Log("Facebook: already have all permissions");
				if (pCallback != null)
				{
					pCallback();
				}
				return;
			}

			// Wrapper around callback to unsubscribe
			System.Action<bool> callbackWrapper = null;
			if (pCallback != null)
			{
				// The wrapper removes itself before calling pCallback so that a later Authorized
				// raise does not run it again; it ignores the cancelled flag, so pCallback runs
				// whether the publish step succeeded or failed.
				callbackWrapper = delegate
				{
					Authorized -= callbackWrapper;
					pCallback();
				};
			}

			// Function that runs after session has been opened. Goal is to get the permissions.
			System.Action<bool> stepTwoWrapper = null;
			// Step two removes itself first. Adding callbackWrapper while Authorized is being
			// raised does not run it in the same raise, because the invocation list was captured
			// when the event fired, so it waits for the publish reauthorization result.
			stepTwoWrapper = delegate(bool pWasCancelled)
			{
				Authorized -= stepTwoWrapper;
				if (!pWasCancelled)
				{
					// Got read permissions
					// Reauthorize with publish permissions
					if (callbackWrapper != null)
					{
						Authorized += callbackWrapper;
					}
					Debug.Log("Facebook: reauthorizing with publish permissions");

					FacebookAndroid.reauthorizeWithPublishPermissions(PublishPermissions, FacebookSessionDefaultAudience.FRIENDS);
				}
				else
				{
					Debug.Log("Facebook: canceled login");
					// callbackWrapper was never subscribed on this path, so pCallback is called
					// directly.
					if (pCallback != null)
					{
						pCallback();
					}
				}
			};

			// Check if session is valid to decide what permissions to request
			if (FacebookAndroid.isSessionValid())
			{
				// With a valid session that already holds the read permissions, the read step is
				// skipped and only publish permissions are requested.
				if (HasPermissions(ReadPermissions))
				{
					Debug.Log("Facebook: session already started, already have read permissions, reauthorizing with publish permissions");
					if (callbackWrapper != null)
					{
						Authorized += callbackWrapper;
					}
					FacebookAndroid.reauthorizeWithPublishPermissions(PublishPermissions, FacebookSessionDefaultAudience.FRIENDS);
				}
				else
				{
					Debug.Log("Facebook: session already started, reauthorizing with read permissions");
					Authorized += stepTwoWrapper;
					FacebookAndroid.reauthorizeWithReadPermissions(ReadPermissions);
				}
			}
			else
			{
				// Without a valid session a full login is needed; OnSessionOpened or OnLoginFailed
				// then raises Authorized for step two.
				Debug.Log("Facebook: logging in with read permissions");
				Authorized += stepTwoWrapper;
				FacebookAndroid.loginWithReadPermissions(ReadPermissions);
			}
		}

		public override void EndSession()
		{
			FacebookAndroid.logout();
		}

		protected override void GraphRequest(string pPath, string pMethod, Dictionary<string, object> pParameters, System.Action<object> pCallback)
		{
			// Only the exact strings "POST" and "GET" are accepted; any other value logs an error
			// and returns without calling pCallback.
			Prime31.HTTPVerb method;
			if (pMethod == "POST")
			{
				method = Prime31.HTTPVerb.POST;
			}
			else if (pMethod == "GET")
			{
				method = Prime31.HTTPVerb.GET;
			}
			else
			{
				Debug.LogError("Unrecognizable graph request method \"" + pMethod + "\"");
				return;
			}

			// The plugin callback's first argument is dropped and only the result object is passed
			// on.
			global::Facebook.instance.graphRequest(pPath, method, pParameters, (s,obj) =>
			{
				if (pCallback != null)
				{
					pCallback(obj);
				}
			});
		}

		public override bool CanUseNativeComposer
		{
			get
			{
				return false;
			}
		}

		protected override void ShowNativeComposer(string pText)
		{
			Debug.LogWarning("Native composer not supported on Android");
		}

		protected override void ShowNativeComposer(string pText, string pImagePath, string pLinkURL)
		{
			Debug.LogWarning("Native composer not supported on Android");
		}

		public override List<string> GrantedPermissions
		{
			get
			{
				var permissions = new List<string>();

				if (FacebookAndroid.isSessionValid())
				{
					// The list is empty without a valid session; an entry that is not a string
					// becomes a null item.
					foreach(var obj in FacebookAndroid.getSessionPermissions())
					{
						permissions.Add(obj as string);
					}
				}

				return permissions;
			}
		}

		public override void ShowPostDialog(string pTitle, string pCaption, string pMessage, string pLinkURL, string pPictureURL)
		{
			// A valid session opens the feed dialog at once. Otherwise the method authorizes and
			// retries only if a session then exists, so a cancelled login ends without showing
			// anything.
			if (FacebookAndroid.isSessionValid())
			{
				var dialog = "feed";
				var dict = new Dictionary<string, string>();
				dict.Add("app_id", ApplicationId);
				dict.Add("link", pLinkURL);
				dict.Add("picture", pPictureURL);
				dict.Add("name", pTitle);
				dict.Add("caption", pCaption);
				dict.Add("description", pMessage);
				FacebookAndroid.showDialog(dialog, dict);
			}
			else
			{
				Authorize(() =>
				{
					if (FacebookAndroid.isSessionValid())
					{
						ShowPostDialog(pTitle, pCaption, pMessage, pLinkURL, pPictureURL);
					}
				});
			}
		}

		private void UpdateUserID()
		{
			// The user id is requested only while it is empty, and once set it is never fetched
			// again; the response must be a Hashtable with an "id" string.
			if (string.IsNullOrEmpty(UserId))
			{
				GraphGet("me", new Dictionary<string, object>(), (obj) =>
				{
					var dict = obj as Hashtable;
					if (dict != null)
					{
						UserId = (string) dict["id"];
						Debug.Log("Got user's Facebook ID: " + UserId);
					}
					else
					{
						Debug.LogWarning("Failed to fetch user's Facebook ID");
					}
				});
			}
		}

		private void OnSessionOpened()
		{
			UpdateUserID();
			Debug.Log(string.Format("Facebook: Authorized. Access token: {0}  Permissions: {1}", FacebookAndroid.getAccessToken(), string.Join(", ",GrantedPermissions.ToArray())));
			// The "me" request is asynchronous, so UserId can still be empty when Authorized is
			// raised here.
			OnAuthorized(false);
		}

		private void OnLoginFailed(P31Error pReason)
		{
			Debug.LogError("Facebook login failed: " + pReason.message);
			FacebookAndroid.logout();
			// Logout is requested before Authorized(true) is raised, the reverse of the order in
			// OnReauthorizationFailed.
			OnAuthorized(true);
		}

		private void OnReauthorizationSucceeded()
		{
			Debug.Log(string.Format("Facebook: Reauthorized. Permissions: {0}", string.Join(", ", GrantedPermissions.ToArray())));
			OnAuthorized(false);
		}

		private void OnReauthorizationFailed(P31Error pReason)
		{
			Debug.LogError("Facebook reauthorization failed: " + pReason.message);
			OnAuthorized(true);
			FacebookAndroid.logout();
		}

		private void OnDialogFailed(P31Error pReason)
		{
			// A dialog failure is only logged and does not raise Authorized.
			Debug.LogError("Facebook dialog failed: " + pReason.message);
		}
	}
}
