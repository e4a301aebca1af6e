/*
 * Facebook manager for iOS whose members do no work: Initialize only logs an error and stores
 * nothing, Authorize never calls its callback, graph requests never answer, and granted
 * permissions are always an empty list, so IsAvailable stays false.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EVDAFEN
{
	public class iOSFacebookManager : FacebookManager
	{
		public override void Initialize(string pAppId, string[] pReadPermissions, string[] pPublishPermissions)
		{
			Debug.LogError("Unsupported platform");
		}

		public override void Authorize(System.Action pCallback)
		{
		}

		public override void EndSession()
		{
		}

		protected override void GraphRequest(string pPath, string pMethod, Dictionary<string, object> pParameters, System.Action<object> pCallback)
		{
		}

		public override bool CanUseNativeComposer
		{
			get
			{
				return false;
			}
		}

		public override void ShowPostDialog(string pTitle, string pCaption, string pMessage, string pLinkURL, string pPictureURL)
		{
		}

		protected override void ShowNativeComposer(string pText)
		{
		}

		protected override void ShowNativeComposer(string pText, string pImagePath, string pLinkURL)
		{
		}

		public override List<string> GrantedPermissions
		{
			get
			{
				var permissions = new List<string>();

				return permissions;
			}
		}
	}
}
