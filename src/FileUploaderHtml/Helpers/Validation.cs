/*
 * Static guard helpers throw ArgumentNullException for a null argument and ArgumentException for a
 * null or empty string. ParseDate accepts either an integer count of JavaScript milliseconds or a
 * date string.
 */
using System;


namespace FileUploaderHtml.Helpers
{
    public static class Validation
    {
        public static void ArgumentNotNull(object argumentValue, string argumentName)
        {
            if (argumentValue == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }

        public static void ArgumentNotNullOrEmpty(string argumentValue, string argumentName)
        {
            if ( string.IsNullOrEmpty( argumentValue ) )
            {
                throw new ArgumentException( "Argument must not be null and not empty", argumentName );
            }
        }

        /// <summary>
        /// Reads a date given as JavaScript milliseconds or as text in the invariant culture.
        /// </summary>
        public static DateTime ParseDate(string value)
        {
            long milliseconds;
            // Any text that parses as a long, such as "0", takes the millisecond path. Everything
            // else goes to DateTime.Parse, which throws on text it cannot recognize.
            return long.TryParse(value, out milliseconds)
                ? DateTimeHelper.FromJavaScriptMilliseconds(milliseconds)
                : DateTime.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
