/*
 * Static entry points that create and check short time-based tokens through iJob5Token, and wrap
 * text as a five-character local-time prefix followed by its UTF-8 bytes in Base64. Each token
 * call builds a fresh iJob5Token, so every call reflects the current UTC time at that moment.
 * EncodeString and DecodeString are paired only by that fixed prefix length.
 */
using System;
using System.Text;

namespace iJob5Tokenizer
{
    public static class Tokenizer
    {
        private static int _selfAndAdminCode = 4263;

        public static int SelfAndAdminCode
        {
            get
            {
                return _selfAndAdminCode;
            }
        }

        public static bool IsValidToken(string tokenSingleString)
        {
            return iJob5Token.IsValidToken(tokenSingleString);
        }

        public static bool IsValidToken(string tokenBase, string token)
        {
            return iJob5Token.IsValidToken(tokenBase, token);
        }

        public static string MakeTokenSingleString()
        {
            return (new iJob5Token()).TokenSingleString;
        }

        /// <summary>
        /// Each read builds a new token, so two reads a moment apart can return different bases.
        /// </summary>
        public static string TokenBase
        {
            get
            {
                return (new iJob5Token()).TokenBase;
            }
        }

        /// <summary>
        /// Both outputs come from one instance, so the token always matches its base; the result is
        /// always true.
        /// </summary>
        public static bool MakeTokenStrings(out string strTokenBase, out string strToken)
        {
            iJob5Token t = new iJob5Token();
            strTokenBase = t.TokenBase;
            strToken = t.Token;
            return true;
        }

        public static string EncodeString(string plainText)
        {
            string tokenBase5 = iJob5Token.TokenBase5(DateTime.Now);
            if (String.IsNullOrEmpty(plainText))
                return tokenBase5;
            byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return tokenBase5 + System.Convert.ToBase64String(plainTextBytes);
        }

        public static string DecodeString(string encodedString)
        {
            if (String.IsNullOrEmpty(encodedString))
                return String.Empty;
            // Five characters or fewer is only the prefix that EncodeString returns for empty
            // input, so nothing is left to decode; a remainder that is not Base64 makes
            // FromBase64String throw.
            if (encodedString.Length <= 5)
                return String.Empty;
            string encoded = encodedString.Substring(5);
            if (String.IsNullOrEmpty(encoded))
                return String.Empty;
            byte[] plainTextBytes = System.Convert.FromBase64String(encoded);
            return System.Text.Encoding.UTF8.GetString(plainTextBytes);
        }
    }
}
