/*
 * Evaluates a free-text filter against a string by case-insensitive substring search. It supports
 * an OR list separated by " OR ", ")OR(", semicolons or line breaks, and an AND list separated by
 * " AND " or ")AND(".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melvimex.Synctool.Worker.Utils
{
    internal static class FilterUtils
    {
        public static bool MatchesCriteria(string textToEvaluate, string criterium)
        {
            bool hasCriteriumSignificance = false;
            bool greedy = false;
            List<string> criteria = new List<string>();
            // OR separators are checked first, so in "a OR b AND c" the text "b AND c" is searched
            // for literally.
            if (criterium.Contains(" OR ") || criterium.Contains(")OR(") 
                || criterium.Contains(";")
                || criterium.Contains("\r\n")
                || criterium.Contains("\n"))
            {
                hasCriteriumSignificance = true;
                criteria = criterium.Split(new string[] { " OR ", ")OR(", ";", "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }
            else if(criterium.Contains(" AND ") || criterium.Contains(")AND("))
            {
                hasCriteriumSignificance = true;
                greedy = true;
                criteria = criterium.Split(new string[] { " AND ", ")AND(" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }
            List<string> cleanCriteria = new List<string>();
            foreach(string crit in criteria)
            {
                string cleanCrit = crit;
                // Remove start and end brackets if existing.
                if (cleanCrit.StartsWith("("))
                {
                    // Strips one leading and one trailing bracket, so "(foo)OR(bar)" splits into
                    // "(foo" and "bar)" and ends up as "foo" and "bar".
                    cleanCrit = cleanCrit.Substring(1, cleanCrit.Length - 1);
                }
                if (cleanCrit.EndsWith(")"))
                {
                    cleanCrit = cleanCrit.Substring(0, cleanCrit.Length - 1);
                }
                cleanCriteria.Add(cleanCrit);
            }
            // Status Quo criterium
            if (!hasCriteriumSignificance)
            {
                // With no separator, the whole criterium, brackets included, is one substring
                // test.
                return textToEvaluate.ToLower().Contains(criterium.ToLower());
            }
            // AND criterium: each value must be searchable
            else if (greedy)
            {
                int filterValuesInValue = 0;
                foreach (string filterValue in cleanCriteria)
                {
                    if (textToEvaluate.ToLower().Contains(filterValue.ToLower()))
                    {
                        filterValuesInValue++;
                    }
                }
                // Every part must be found. If splitting left no parts, as with " AND " alone,
                // zero equals zero and the text matches.
                return filterValuesInValue == cleanCriteria.Count;
            }
            // OR criterium: any one filter match is a sufficient match
            else
            {
                // If splitting left no parts, as with ";" alone, the loop finds nothing and the
                // result is false.
                foreach (string filterValue in cleanCriteria)
                {
                    if (textToEvaluate.ToLower().Contains(filterValue.ToLower()))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
