/*
 * Holds two read-only lookup tables that map two-letter region keys to lists of numeric prefixes.
 * Every American prefix starts with 1, and every non-empty GB prefix starts with 44.
 */
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Melvimex.Internal.WPF.Resources {
    public static class CountryCodes {
        /// <summary>
        /// The table is built once when the type is initialized, so a repeated key would make
        /// Dictionary.Add throw and the class fail to load. The dictionary itself is immutable, but
        /// each List&lt;int&gt; value is an ordinary list whose contents can still change. US maps
        /// to an empty list, so a lookup on US succeeds but yields no prefixes.
        /// </summary>
        public static readonly IImmutableDictionary<string, List<int>> AmericanData = new Dictionary<string, List<int>> {
            { "AS", new List<int> { 1684 } },
            { "AI", new List<int> { 1264 } },
            { "AG", new List<int> { 1268 } },
            { "BS", new List<int> { 1242 } },
            { "BB", new List<int> { 1246 } },
            { "BM", new List<int> { 1441 } },
            { "VG", new List<int> { 1284 } },
            { "CA", new List<int> { 1204, 1226, 1236, 1249, 1250, 1289, 1306, 1343, 1365, 1387, 1403, 1416, 1418, 1431, 1437, 1438, 1450, 1506, 1514, 1519, 1548, 1579, 1581, 1587, 1604, 1613, 1639, 1647, 1672, 1705, 1709, 1742, 1778, 1780, 1782, 1807, 1819, 1825, 1867, 1873, 1902, 1905 } },
            { "KY", new List<int> { 1345 } },
            { "DM", new List<int> { 1767 } },
            { "DO", new List<int> { 1809, 1829, 1849 } },
            { "GD", new List<int> { 1473 } },
            { "GU", new List<int> { 1671 } },
            { "JM", new List<int> { 1876, 1658 } },
            { "MS", new List<int> { 1664 } },
            { "MP", new List<int> { 1670 } },
            { "PR", new List<int> { 1787, 1939 } },
            { "KN", new List<int> { 1869 } },
            { "LC", new List<int> { 1758 } },
            { "VC", new List<int> { 1784 } },
            { "SX", new List<int> { 1721 } },
            { "TT", new List<int> { 1868 } },
            { "TC", new List<int> { 1649 } },
            { "VI", new List<int> { 1340 } },
            { "US", new List<int>() }
        }.ToImmutableDictionary();

        /// <summary>
        /// GB has the same shape as the American table: GB maps to an empty list, while GG, IM and
        /// JE each map to one six-digit prefix.
        /// </summary>
        public static readonly IImmutableDictionary<string, List<int>> GBData = new Dictionary<string, List<int>> {
            { "GB", new List<int>() },
            { "GG", new List<int> { 441481 } },
            { "IM", new List<int> { 441624 } },
            { "JE", new List<int> { 441534 } }
        }.ToImmutableDictionary();
    }
}
