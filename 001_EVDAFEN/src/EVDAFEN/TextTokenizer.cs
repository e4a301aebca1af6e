/*
 * Splits a string into tokens by moving a cursor forward. Leading whitespace is skipped, a maximal
 * run of letters or of digits forms one token, and every other non-space character is a token by
 * itself. GetNextToken is the one scanning path: TakeToken, the typed TakeToken and ExpectToken
 * consume through it and throw FormatException on a mismatch or at the end of the text. PeekToken
 * reads a token and stores it in a one-slot putback, which the next GetNextToken returns first.
 * TakeCharacter and TakeCharacters read raw characters at the cursor and bypass both whitespace
 * skipping and the putback slot.
 */
using System;
using System.Text;

namespace EVDAFEN
{
    public class TextTokenizer
    {
        public enum TokenType
        {
            Identifier = 0,
            Digits,
            Punctuation,
            Whitespace
        }
        
        public TextTokenizer(string pText)
        {
            _text = pText;
        }
        
        public bool IsEndOfStream
        {
            get { return _cursor >= _text.Length; }
        }
        
        public string NearContext
        {
            get
            {
                // Starts one character before the cursor, so it includes the last character
                // consumed, and spans at most 16 characters.
                return _text.Substring(_cursor - 1, Math.Min(16, _text.Length - _cursor));
            }
        }
        
        // take the next token from the text.
        public string TakeToken()
        {
            string thisToken;
            TokenType type;
            GetNextToken(out thisToken, out type);
            return thisToken;
        }
        
        public string PeekToken()
        {
            // TakeToken drains the slot first, so a second PeekToken returns the same token again.
            string thisToken = TakeToken();
            _putbackToken = thisToken;
            return thisToken;
        }
        
        public char TakePunctuationToken()
        {
            SkipWhitespace();
            // Punctuation tokens are always one character long.
            return TakeToken(TokenType.Punctuation)[0];
        }

        public string TakeToken(TokenType pExpectedType)
        {
            string thisToken;
            TokenType type;
            
            GetNextToken(out thisToken, out type);
            
            // The type of a putback token is recomputed from its first character, so peeking does
            // not change this check.
            if (type != pExpectedType)
                throw new FormatException("Unexpected token; expected " + pExpectedType + ", got " + type);
            
            return thisToken;
        }
        
        public void ExpectToken(string pToken)
        {
            string thisToken = TakeToken();
            if (thisToken != pToken)
                throw new FormatException("Expected \"" + pToken + "\", got \"" + thisToken + "\"");
        }
        
        protected void GetNextToken(out string pToken, out TokenType pType)
        {
            // Tokens are never empty, so a non-empty slot means a peeked token is waiting.
            if (!string.IsNullOrEmpty(_putbackToken))
            {
                pToken = _putbackToken;
                pType = GetTokenTypeOfCharacter(_putbackToken[0]);
                _putbackToken = null;
                return;
            }
            
            SkipWhitespace();
            
            if (IsEndOfStream)
                throw new FormatException("End of stream");
            
            char ch = _text[_cursor++];
            
            pType = GetTokenTypeOfCharacter(ch);
            
            // Punctuation never groups, so "((" yields two tokens.
            if (pType == TokenType.Punctuation)
            {
                pToken = ch.ToString();
                return;
            }
            
            // The shared builder is cleared and reused for each token.
            _parsingToken.Length = 0;
            _parsingToken.Append(ch);
            
            while (!IsEndOfStream)
            {
                ch = _text[_cursor];
                // A run stops at the first character of another class. For example, "abc123"
                // yields "abc" then "123", and "a_b" yields "a", "_", "b".
                if (GetTokenTypeOfCharacter(ch) != pType)
                    break;
                
                _parsingToken.Append(ch);
                _cursor++;
            }
            
            pToken = _parsingToken.ToString();
        }
        
        public char TakeCharacter()
        {
            if (IsEndOfStream)
                throw new FormatException("End of stream");
            
            return _text[_cursor++];
        }
        
        public string TakeCharacters(int pCount)
        {
            // For example, with 10 characters and the cursor at 8, a count of 2 returns the last
            // two characters and a count of 3 throws.
            if (_cursor > _text.Length - pCount)
                throw new FormatException("End of stream");
            
            string chs = _text.Substring(_cursor, pCount);
            _cursor += pCount;
            return chs;
        }
        
        protected TokenType GetTokenTypeOfCharacter(char pChar)
        {
            // The checks run in this order: whitespace, then digit, then letter. Anything else,
            // including underscore, is punctuation.
            if (char.IsWhiteSpace(pChar))
                return TokenType.Whitespace;
            else if (char.IsDigit(pChar))
                return TokenType.Digits;
            else if (char.IsLetter(pChar))
                return TokenType.Identifier;
            else
                return TokenType.Punctuation;
        }
        
        protected void SkipWhitespace()
        {
            while (!IsEndOfStream && char.IsWhiteSpace(_text[_cursor]))
                _cursor++;
        }
        
        private string _text;
        private int _cursor;
        private StringBuilder _parsingToken = new StringBuilder(1024);
        private string _putbackToken;
    }
}
