/*
 * Defines three authorization outcome levels; Authorize takes a callback but does nothing with it.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace EVDAFEN
{
	public static class FacebookAuthorizationFlow
	{
		public enum AuthorizationResponse
		{
			NotAuthorized,
			PartiallyAuthorized,
			FullyAuthorized
		}

		public static void Authorize(System.Action<AuthorizationResponse> pCallback)
		{
		}
	}
}
