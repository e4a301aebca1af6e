/*
 * FacebookManager that does no work and only records the app id and permission lists. Authorize
 * calls its callback at once, graph requests answer with null, and the granted list is always
 * empty, so HasPermissions is false for any non-empty list. IsAvailable is never set, so it stays
 * false.
 */
using System.Collections.Generic;

namespace EVDAFEN
{
	public class DummyFacebookManager : FacebookManager
	{
		public override void Initialize(string pAppId, string[] pReadPermissions, string[] pPublishPermissions)
		{
			ApplicationId = pAppId;
			ReadPermissions = pReadPermissions;
			PublishPermissions = pPublishPermissions;
		}

		public override void Authorize(System.Action pCallback)
		{
			if (pCallback != null)
			{
				pCallback();
			}
		}

		public override void EndSession()
		{
		}

		protected override void GraphRequest(string pPath, string pMethod, Dictionary<string, object> pParameters, System.Action<object> pCallback)
		{
			if (pCallback != null)
			{
				pCallback(null);
			}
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
		}

		protected override void ShowNativeComposer(string pText, string pImagePath, string pLinkURL)
		{
		}

		public override void ShowPostDialog(string pTitle, string pCaption, string pMessage, string pLinkURL, string pPictureURL)
		{
		}

		public override List<string> GrantedPermissions
		{
			get { return new List<string>(); }
		}
	}
}
