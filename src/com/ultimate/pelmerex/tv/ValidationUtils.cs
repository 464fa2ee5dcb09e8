/*
 * Checks user-entered strings. Usernames must be 3 to 50 letters, digits, dots, underscores or
 * hyphens. E-mails need one @ and a later dot, with no spaces. Expiry dates must parse as MM/YY.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace com.ultimate.pelmerex.tv
{
    public static class ValidationUtils
    {
        public static bool IsUsernameValid(string username)
        {
            return Regex.IsMatch(username, @"^[A-Za-z0-9._-]{3,50}$");
        }

        public static bool IsEmailValid(string email)
        {
            return Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// A card expiry "MM/YY" that is not in the past.
        /// </summary>
        public static bool IsExpDateValid(string expDate)
        {
            if (!DateTime.TryParseExact(expDate, "MM/yy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            {
                return false;
            }
            var now = DateTime.Now;
            // Both sides are the first day of a month, so an expiry in the current month still
            // passes.
            return date >= new DateTime(now.Year, now.Month, 1);
        }
    }
}
