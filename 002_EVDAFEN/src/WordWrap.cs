using System;
using System.Text;
using System.Collections.Generic;

public class WordWrap {
	const char NewLine = '\n';

    static char[] splitChars = new char[] { ' ', '-', '\t' };

	/// <summary>
	/// Breaks text into lines of at most width characters. A piece longer than width is cut into
	/// chunks of width - 1 (1 at width 1). For example, width 5 turns "abcdefgh" into "abcd\nefgh".
	/// </summary>
	public static string Wrap(string str,int width) {
        // Split string by  chars, and keep the delimiters.
        var originalLines = Explode(str, splitChars);

		int actualLength = 0;
		var actualLines = new StringBuilder();
		for (int i = 0; i < originalLines.Length; i++) {
			var s = originalLines[i];
			if (actualLength + s.Length > width) {
				if (actualLength > 0) {
					actualLines.Append(NewLine);
					actualLength = 0;
				}
				int chunk = Math.Max(width - 1, 1);
				while (s.Length > width) {
					actualLines.Append(s.Substring(0, chunk));
					s = s.Substring(chunk);
					actualLines.Append(NewLine);
				}
				// A whitespace piece becomes empty here, so a wrapped line never starts with a
				// space.
				s = s.TrimStart();
			}
			actualLines.Append(s);
			actualLength += s.Length;
		}
		return actualLines.ToString();
	}

    /// <summary>
    /// Splits text but keeps the delimiters. For example, "a-b c" gives "a-", "b", " ", "c". Input
    /// with no delimiter gives one piece, and a trailing delimiter leaves a final empty piece.
    /// </summary>
    private static string[] Explode(string str, char[] splitChars)
    {
        List<string> parts = new List<string>();
        int startIndex = 0;
        while (true)
        {
            int index = str.IndexOfAny(splitChars, startIndex);

            if (index == -1)
            {
                parts.Add(str.Substring(startIndex));
                return parts.ToArray();
            }

            string word = str.Substring(startIndex, index - startIndex);
            char nextChar = str.Substring(index, 1)[0];
            // Dashes and the likes should stick to the word occuring before it. Whitespace doesn't have to.
            if (char.IsWhiteSpace(nextChar))
            {
                parts.Add(word);
                parts.Add(nextChar.ToString());
            }
            else
            {
                parts.Add(word + nextChar);
            }
            
            startIndex = index + 1;
        }
    }
}
