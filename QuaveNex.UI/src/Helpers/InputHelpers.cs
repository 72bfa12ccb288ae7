/*
 * Checks that text is an unsigned decimal number such as 12 or 3.5, so it rejects signs, exponents
 * and ".5".
 */
using System.Text.RegularExpressions;

namespace QuaveNex.UI.Helpers
{
    internal class InputHelpers
    {
        private static readonly Regex _regex = new(@"^\d+(\.\d+)?$");

        public static bool IsNumber(string text)
        {
            return _regex.IsMatch(text);
        }
    }
}
