/*
 * Sizes the random source: user and group counts, averages per item, domains and units.
 */
using System;

namespace Melvimex.Synctool.Worker.Settings.Current
{
    public class RandomSourceSettings
    {
        public string Domains { get; set; } = "";
        public string OrganizationalUnits { get; set; } = "";
        public int UserCount { get; set; } = 10;

        public int AverageDelegates { get; set; }
        public int AverageAliases { get; set; }

        public int GroupCount { get; set; } = 0;
        public int AverageMembers { get; set; } = 0;
        public int AverageGroupAliases { get; set; } = 0;

        /// <summary>
        /// Each new instance draws its own non-negative seed, and a loaded file replaces it with
        /// the stored one.
        /// </summary>
        public int RandomSeed { get; set; } = new Random().Next();
    }
}
