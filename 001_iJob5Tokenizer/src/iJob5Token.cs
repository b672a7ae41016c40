/*
 * Builds and checks a token pair taken from the current UTC time: a five-digit base of minutes,
 * seconds and tenths, and that base right-shifted by an amount derived from the minute. The
 * constructor fills both strings once. The static checks recompute the shift from the base,
 * compare it with the token, and then require the base's minute and second to fall within a shared
 * timeout of the current UTC time. The single-string form joins both parts with a separator and is
 * split back apart before checking.
 */
using System;

namespace iJob5Tokenizer
{
    internal class iJob5Token
    {
        #region Declarations
        private string _tokenBase;
        private string _token;
        private const string _tokenSeparator = @"|";
        /// <summary>
        /// Static, so setting it through any instance changes the window for every later check; the
        /// setter ignores zero, negative or unchanged values.
        /// </summary>
        private static double _allowedTimeoutSeconds = 60.0;
        #endregion

        #region CTOR
        public iJob5Token()
        {
            init_instance();
        }

        internal static string TokenBase5(DateTime date)
        {
            return date.ToString("mmssf");
        }

        private void init_instance()
        {
            DateTime dt = DateTime.UtcNow;
            _tokenBase = TokenBase5(dt);
            int tokenBase = Int32.Parse(_tokenBase);
            // The shift is the minute's last digit, except that 9 becomes 2, so it ranges 0 to 8;
            // e.g. 12:34.5 gives base 12345, shift 2 and token 3086.
            int shift = dt.Minute % 10;
            if (shift > 8)
                shift %= 7;
            _token = (tokenBase >> shift).ToString();
        }
        #endregion

        #region Properties
        public string TokenBase
        {
            get { return _tokenBase; }
        }

        public string Token
        {
            get { return _token; }
        }

        public string TokenSingleString
        {
            get
            {
                return _tokenBase + _tokenSeparator + _token;
            }
        }

        public double AllowedTimeoutSeconds
        {
            get { return _allowedTimeoutSeconds; }
            set
            {
                if (value <= 0.0) return;
                if (value == _allowedTimeoutSeconds) return;
                _allowedTimeoutSeconds = value;
            }
        }
        #endregion

        #region Methods
        public static bool IsValidToken(string tokenSingleString)
        {
            // verify tokenSingleString (minimum length is 7: a length 5 base, the separator and a token)
            if (String.IsNullOrEmpty(tokenSingleString) || tokenSingleString.Length < 7 || tokenSingleString.IndexOf(_tokenSeparator) < 0) return false;
            string[] aTokens = tokenSingleString.Split(new string[] { _tokenSeparator }, StringSplitOptions.RemoveEmptyEntries);
            // RemoveEmptyEntries lets a doubled separator still yield two parts, while any third
            // non-empty part fails.
            if (aTokens == null || aTokens.Length != 2) return false;
            return IsValidToken(aTokens[0], aTokens[1]);
        }

        public static bool IsValidToken(string tokenBase, string token)
        {
            if (String.IsNullOrEmpty(tokenBase) || String.IsNullOrEmpty(token) || tokenBase.Length != 5) return false;

            int parsedToken = 0;
            if (!Int32.TryParse(token, out parsedToken)) return false;
            int parsedTokenBase = 0;
            if (!Int32.TryParse(tokenBase, out parsedTokenBase)) return false;
            int minutesFromTokenBase = 0;
            if (!Int32.TryParse(tokenBase.Substring(0, 2), out minutesFromTokenBase)) return false;
            int secondsFromTokenBase = 0;
            if (!Int32.TryParse(tokenBase.Substring(2, 2), out secondsFromTokenBase)) return false;
            if (minutesFromTokenBase < 0 || minutesFromTokenBase > 59 || secondsFromTokenBase < 0 || secondsFromTokenBase > 59) return false;

            // Same shift rule as init_instance, so a token only matches when checked against the
            // minute it was made in.
            int shift = minutesFromTokenBase % 10;
            if (shift > 8)
                shift %= 7;
            if ((parsedTokenBase >> shift) != parsedToken) return false;

            DateTime dt = DateTime.UtcNow;
            // The tenths digit is ignored here; e.g. base 59500 checked at 00:00:10 becomes
            // 00:59:50, is moved back one hour, and counts as 20 seconds old.
            DateTime dtTokenBase = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, minutesFromTokenBase, secondsFromTokenBase);
            // A token base later than now in this hour was made in the previous hour.
            if (dtTokenBase > dt)
                dtTokenBase = dtTokenBase.AddHours(-1);
            double secondsPassed = dt.Subtract(dtTokenBase).TotalSeconds;
            return secondsPassed <= _allowedTimeoutSeconds;
        }
        #endregion
    }
}
