using System.Collections.Generic;
using System.Text;

namespace EVDAFEN
{
	public static class EnumerableExtensions
	{
		/// Returns the first element of the enumerable or throws if there are none
		public static T First<T>(this IEnumerable<T> pEnumerable)
		{
			// Disposes the enumerator even when throwing on an empty sequence.
			using (IEnumerator<T> it = pEnumerable.GetEnumerator())
			{
				if (it.MoveNext())
				{
					return it.Current;
				}

				throw new System.InvalidOperationException("Enumerable is empty");
			}
		}

		/// Turns an enumerable into a list
		public static List<T> ToList<T>(this IEnumerable<T> pEnumerable)
		{
			List<T> arr = new List<T>();

			foreach (T value in pEnumerable)
			{
				arr.Add(value);
			}

			return arr;
		}

		/// <summary>
		/// No separator is added before the first value or after the last; an empty input gives an
		/// empty string.
		/// </summary>
		public static string Join(string pSeparator, System.Collections.Generic.IEnumerable<string> pValues)
		{
			StringBuilder sb = new StringBuilder();

			System.Collections.Generic.IEnumerator<string> enumerator = pValues.GetEnumerator();

			if (enumerator.MoveNext())
			{
				sb.Append(enumerator.Current);

				while (enumerator.MoveNext())
				{
					sb.Append(pSeparator).Append(enumerator.Current);
				}
			}

			return sb.ToString();
		}

		/// Returns a copy of the enumerable, in sorted order.
		public static IEnumerable<T> Sorted<T>(this IEnumerable<T> pEnumerable, System.Comparison<T> pComparer = null)
		{
			// Sorts a new list, so the source is left untouched. Without a comparer T must support
			// default comparison, or Sort throws.
			List<T> arr = new List<T>(pEnumerable);
			if (pComparer != null)
			{
				arr.Sort(pComparer);
			}
			else
			{
				arr.Sort();
			}
			return arr;
		}

		/// Concatenates two or more arrays together into one output array.
		public static T[] Concatenate<T>(this T[] pArray1, params T[][] pMore)
		{
			// Sizes the output once from all inputs so each array is copied in a single pass.
			int totalLength = pArray1.Length;
			foreach (T[] moreArray in pMore)
			{
				totalLength += moreArray.Length;
			}

			T[] output = new T[totalLength];

			pArray1.CopyTo(output, 0);
			int offset = pArray1.Length;

			foreach (T[] moreArray in pMore)
			{
				moreArray.CopyTo(output, offset);
				offset += moreArray.Length;
			}

			return output;
		}
	}
}
