using System;
using EVDAFEN.JSON;

/// <summary>
/// This class provides some useful <see cref="DateTime"/> extension methods, which
/// can be used to convert <see cref="DateTime"/> instances to and from the Unix time format.
/// </summary>
public static class DateTimeExtensions
{

   /// <summary>
   /// Gets the UTC date and time of the Unix epoch: 1st of January, 1970
   /// </summary>
   public static DateTime UnixEpoch {
       get { return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc); }
   }

	/// <summary>
	/// A JSON null maps to the epoch. The value is cast to int, so times outside the 32-bit range
	/// cannot be passed through.
	/// </summary>
	public static DateTime FromJsonUnixTime(this JValue jsonUnixTime) {
		if (jsonUnixTime.IsNull) {
			return UnixEpoch;
		}
		return FromUnixTime((int)jsonUnixTime);
	}

	public static DateTime FromUnixTime(this long unixTime) {
		return UnixEpoch.AddSeconds(unixTime);
	}

	public static long ToUnixTime(this DateTime date) {
		// The result is rounded to whole seconds. The date's Kind is not checked, so a local time
		// is treated as if it were UTC.
		return Convert.ToInt64((date - UnixEpoch).TotalSeconds);
	}
}
