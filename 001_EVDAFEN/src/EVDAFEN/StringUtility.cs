/*
 * Extension helpers for byte arrays and strings. They cover lowercase hex encoding, checks on
 * character classes built on char.IsLetterOrDigit and char.IsDigit, identifier validation that
 * reuses IsAlphanumeric, and word wrapping. All shown methods are static and only read their
 * arguments.
 */
using UnityEngine;
using System.Text;

namespace EVDAFEN
{
    public static class StringUtility
    {
        private static int _digitGroupCount;
        private static bool _hasSeparators = false;
        private static char _digitGroupSeparator;
        
        private static readonly char[] _hexCharacters = new char[]
        {
            '0', '1', '2', '3', '4', '5', '6', '7',
            '8', '9', 'a', 'b', 'c', 'd', 'e', 'f'
        };
        
        private static char[] _formatChars = new char[20];
        
        /// <summary>
        /// Returns a lowercase hex string for a byte array.
        /// </summary>
        public static string ToHexString(this byte[] pBytes)
        {
            // Each byte becomes exactly two characters, so the capacity is preset to twice the
            // input length. For example, byte 0xAB maps its high nibble 10 to 'a' and its low
            // nibble 11 to 'b'.
            StringBuilder sb = new StringBuilder(pBytes.Length * 2);
            
            foreach (var b in pBytes)
            {
                sb.Append(_hexCharacters[(b >> 4) & 0xF]);
                sb.Append(_hexCharacters[b & 0xF]);
            }
            
            return sb.ToString();
        }
        
        /// <summary>
        /// An empty string returns true because the loop has nothing to reject. Letters and digits
        /// from any script pass.
        /// </summary>
        public static bool IsAlphanumeric(this string pString)
        {
            foreach (var ch in pString)
            {
                if (!char.IsLetterOrDigit(ch))
                    return false;
            }
            
            return true;
        }
        
        /// <summary>
        /// char.IsDigit accepts any Unicode decimal digit, so signs and decimal points fail. An
        /// empty string yields true.
        /// </summary>
        public static bool IsNumeric(this string pString)
        {
            foreach (var ch in pString)
            {
                if (!char.IsDigit(ch))
                    return false;
            }
            
            return true;
        }

        public static bool IsValidCSharpIdentifier(this string pString)
        {
            // Underscores are removed before the alphanumeric check, so "_a1" passes and "1a"
            // fails on its leading digit. A string of only underscores becomes empty and passes.
            if (string.IsNullOrEmpty(pString) || char.IsDigit(pString[0]) || !pString.Replace("_", "").IsAlphanumeric())
                return false;
            return true;
        }
        
        // hard-wrap text at N characters, and break on whitespace when possible.
        // this adds a bunch of garbage to the GC, so you should do this early in your
        // program and cache the results.
        public static string WordWrap(this string pString, int pMaxCharactersPerLine)
        {
            if (string.IsNullOrEmpty(pString))
                return string.Empty;
            
            int maxCh = pMaxCharactersPerLine;
            
            // Consecutive separators produce empty words, each costing one column. Existing
            // newlines and tabs become single spaces in the output.
            string[] wordsInText = pString.Split(new char[] { ' ', '\t', '\n' });
            StringBuilder lines = new StringBuilder();
            foreach (string curString in wordsInText)
            {
                // one more for space separating words
                if (curString.Length + 1 > maxCh)
                {
                    // wrap line
                    lines.Append('\n');
                    // A word that wraps starts the new line's budget. For "aa bb cc" at width 5,
                    // "aa" leaves 2, so "bb" needs 3 and wraps with a budget of 3, then "cc" needs
                    // 3 and fits, giving "aa \nbb cc".
                    maxCh = pMaxCharactersPerLine - curString.Length;
                }
                else
                {
                    maxCh -= (curString.Length + 1);
                }
                
                lines.Append(curString);
                lines.Append(" ");
                
            }
            // Trim removes the trailing space after the last word, and also the leading newline
            // that appears when the first word alone overflows.
            return lines.ToString().Trim();
        }
    }
}
