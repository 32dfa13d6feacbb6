using System.Text;
using System.Text.RegularExpressions;

namespace FileMatching
{
    /// <summary>
    /// Matches file names against shell wildcards: * (any characters), ? (one character),
    /// [abc] (one of a set) and {a,b} (one of the alternatives).
    /// </summary>
    internal class FileNameMatcher
    {
        internal bool Matches(string pattern, string name)
        {
            return Regex.IsMatch(name, ToRegex(pattern));
        }

        private static string ToRegex(string pattern)
        {
            StringBuilder regex = new StringBuilder("^");
            bool inAlternatives = false;
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                switch (c)
                {
                    case '*': regex.Append(".*"); break;
                    case '?': regex.Append('.'); break;
                    case '[':
                        int end = pattern.IndexOf(']', i + 1);
                        if (end < 0)
                            goto default;
                        regex.Append('[').Append(pattern.Substring(i + 1, end - i - 1).Replace("\\", "\\\\")).Append(']');
                        i = end;
                        break;
                    case '{': inAlternatives = true; regex.Append("(?:"); break;
                    case '}': inAlternatives = false; regex.Append(')'); break;
                    case ',':
                        regex.Append(inAlternatives ? "|" : ",");
                        break;
                    default: regex.Append(Regex.Escape(c.ToString())); break;
                }
            }
            return regex.Append('$').ToString();
        }
    }
}
