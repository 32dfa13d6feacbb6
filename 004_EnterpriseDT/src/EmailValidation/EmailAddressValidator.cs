/*
 * Checks whether a string is a plausible email address. The domain after the first '@' is first
 * converted to its ASCII (punycode) form, and the whole address is then matched against one
 * case-insensitive pattern. The MatchEvaluator cannot return a failure, so MapDomain reports an
 * unconvertible domain through the invalidDomain field, which IsValid resets on each call.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
namespace EmailValidation
{
    class EmailAddressValidator
    { 
        bool invalidDomain;
        public bool IsValid(string email)
        {
            invalidDomain = false;
            if (string.IsNullOrEmpty(email))
            {
                return false;
            }
            try
            {
                email = Regex.Replace(email, @"(@)(.+)$", new MatchEvaluator(MapDomain), RegexOptions.None);
            }
            catch (Exception)
            {
                return false;
            }
            if (invalidDomain)
            {
                return false;
            }
            try
            {
                // Any exception thrown by the match yields false instead of propagating to the
                // caller.
                return Regex.IsMatch(email, @"^(?("")(""[^""]+?""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,24}))$", RegexOptions.IgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }
        string MapDomain(Match match)
        {
            IdnMapping idn = new IdnMapping();
            string domainName = match.Groups[2].Value;
            try
            {
                domainName = idn.GetAscii(domainName);
            }
            catch (ArgumentException)
            {
                // The original text is still returned so Regex.Replace can finish; IsValid then
                // rejects the address through this flag.
                invalidDomain = true;
            }
            return match.Groups[1].Value + domainName;
        } 
    }
}
