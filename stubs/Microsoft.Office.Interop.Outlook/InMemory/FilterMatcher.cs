// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): the part of Items.Restrict's DASL filter
// ("@SQL=" clauses joined by AND) that the add-in writes: dates compared with >= <= > < =, text by like or ci_phrasematch.
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook.InMemory
{
    internal static class FilterMatcher
    {
        private static readonly Regex Clause = new Regex("\"(?<prop>[^\"]+)\"\\s*(?<op>>=|<=|<>|=|>|<|like|ci_phrasematch|ci_startswith)\\s*'(?<value>(?:[^']|'')*)'", RegexOptions.IgnoreCase);

        public static bool Matches(Mail mail, string filter)
        {
            if (string.IsNullOrWhiteSpace(filter))
            {
                return true;
            }

            // Only clauses with a quoted property are read, and all must hold, so OR, NOT and
            // parentheses act as AND, and a Jet filter such as [Subject] = 'x' matches every item;
            // Outlook evaluates both.
            foreach (Match m in Clause.Matches(filter))
            {
                string prop = m.Groups["prop"].Value.ToLowerInvariant();
                string op = m.Groups["op"].Value.ToLowerInvariant();
                string value = m.Groups["value"].Value.Replace("''", "'");
                if (!MatchesClause(mail, prop, op, value))
                {
                    return false;
                }
            }

            return true;
        }

        private static bool MatchesClause(Mail mail, string prop, string op, string value)
        {
            if (prop.EndsWith(":date") || prop.EndsWith(":datereceived") || prop.EndsWith(":lastmodificationtime"))
            {
                DateTime itemDate = prop.EndsWith(":lastmodificationtime") ? mail.LastModificationTime : (mail.Sent ? mail.ReceivedTime : mail.LastModificationTime);
                if (!DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out var date))
                {
                    return false;
                }

                switch (op)
                {
                    case ">=": return itemDate >= date;
                    case "<=": return itemDate <= date;
                    case ">": return itemDate > date;
                    case "<": return itemDate < date;
                    case "<>": return itemDate != date;
                    default: return itemDate == date;
                }
            }

            // Any text property other than subject and body fails the clause.
            string text = prop.EndsWith(":subject") ? mail.Subject : prop.EndsWith(":textdescription") ? mail.Body : (string)null;
            if (text == null)
            {
                return false;
            }

            switch (op)
            {
                case "like":
                    var pattern = "^" + Regex.Escape(value).Replace("%", ".*").Replace("_", ".") + "$";
                    return Regex.IsMatch(text, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                case "ci_phrasematch":
                    return text.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
                case "ci_startswith":
                    return text.StartsWith(value, StringComparison.OrdinalIgnoreCase);
                case "<>":
                    return !string.Equals(text, value, StringComparison.OrdinalIgnoreCase);
                default:
                    return string.Equals(text, value, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
