using System.Text;

namespace LdapUtilities
{
    /// <summary>
    /// Helpers for LDAP search filters.
    /// </summary>
    internal static class LDAPUtils
    {
        /// <summary>
        /// Escapes each of the given characters in a filter value as a backslash and its two hex
        /// digits (as RFC 4515 escapes a value), so that "a=b" with "=" becomes "a\3db".
        /// </summary>
        internal static string EscapeFilter(string value, string characters)
        {
            StringBuilder escaped = new StringBuilder();
            foreach (char c in value)
            {
                if (characters.IndexOf(c) >= 0)
                    escaped.Append('\\').Append(((int)c).ToString("x2"));
                else
                    escaped.Append(c);
            }
            return escaped.ToString();
        }
    }
}
