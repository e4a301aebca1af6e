/*
 * Adds a string extension method that parses JSON by forwarding the string to JValue.Decode.
 */
using System;

namespace EVDAFEN.JSON
{
	public static class Extensions
	{
		public static JValue DecodeJSON(this String pString)
		{
			return JValue.Decode(pString);
		}
	}
}
