/*
 * Abstract base for platform Facebook back ends. It holds the app id, user id and permission lists
 * that subclasses set, plus a singleton that is created on first use and is always an
 * AndroidFacebookManager. Subclasses report login outcomes through OnAuthorized, which raises
 * Authorized with a cancelled flag. Permission checks are built on the abstract GrantedPermissions
 * list, and the GraphGet and GraphPost overloads all go to the abstract GraphRequest with the verb
 * strings "GET" and "POST" that subclasses match.
 */
using System.Collections.Generic;
using System.Linq;

namespace EVDAFEN
{
	public abstract class FacebookManager
	{
		private static FacebookManager _instance;

		public event System.Action<bool> Authorized;

		public string ApplicationId { get; protected set; }
		public string UserId { get; protected set; }
		public string[] ReadPermissions { get; protected set; }
		public string[] PublishPermissions { get; protected set; }

		public abstract void Initialize(string pAppId, string[] pReadPermissions, string[] pPublishPermissions);
		public abstract void Authorize(System.Action pCallback);
		public abstract void EndSession();

		public static FacebookManager Instance
		{
			get
			{
				// The instance is created on first access and never replaced; Initialize is not
				// called here, so callers must call it before relying on the ids or permission
				// lists.
				if (_instance == null)
				{
					_instance = new AndroidFacebookManager();
				}
				return _instance;
			}
		}

		public abstract bool CanUseNativeComposer { get; }

		public bool IsAvailable { get; protected set; }

		protected void OnAuthorized(bool pWasCancelled)
		{
			// The null check is needed because raising an event with no subscribers would throw
			// NullReferenceException.
			if (Authorized != null)
			{
				Authorized(pWasCancelled);
			}
		}

		public abstract void ShowPostDialog(string pTitle, string pCaption, string pMessage, string pLinkURL, string pPictureURL);

		public bool HasBasicInformation
		{
			get
			{
				// If user is friends with this app, user can assign it permissions to see some basic information
				// Even if we don't get explicit permission to know this information
				var permissions = GrantedPermissions;
				// One granted permission among the three is enough to return true.
				foreach(var permission in permissions)
				{
					if (permission == "user_birthday" || permission == "email" || permission == "user_location")
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool HasAllPermissions
		{
			get
			{
				// ReadPermissions and PublishPermissions are null until Initialize has run.
				return HasPermissions(ReadPermissions.Concatenate(PublishPermissions));
			}
		}

		public bool HasPermission(string pPermission)
		{
			return HasPermissions(new[] { pPermission });
		}

		/// <summary>
		/// An empty array returns true. GrantedPermissions is read once per call, and on Android
		/// that builds a new list from the plugin.
		/// </summary>
		public bool HasPermissions(string[] pPermissions)
		{
			var granted = GrantedPermissions;
			foreach (var permission in pPermissions)
			{
				if (!granted.Contains(permission))
				{
					return false;
				}
			}
			return true;
		}

		public abstract List<string> GrantedPermissions { get; }

		public void GraphGet(string pPath, System.Action<object> pCallback)
		{
			// Parameters are passed as null, not as an empty dictionary.
			GraphGet(pPath, null, pCallback);
		}

		public void GraphGet(string pPath, Dictionary<string, object> pParameters, System.Action<object> pCallback)
		{
			GraphRequest(pPath, "GET", pParameters, pCallback);
		}

		public void GraphPost(string pPath, Dictionary<string, object> pParameters)
		{
			GraphPost(pPath, pParameters, null);
		}

		public void GraphPost(string pPath, Dictionary<string, object> pParameters, System.Action<object> pCallback)
		{
			GraphRequest(pPath, "POST", pParameters, pCallback);
		}

		protected abstract void GraphRequest(string pPath, string pMethod, Dictionary<string, object> pParameters, System.Action<object> pCallback);

		protected abstract void ShowNativeComposer(string pText);

		protected abstract void ShowNativeComposer(string pText, string pImagePath, string pLinkURL);
	}
}
