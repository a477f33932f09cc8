/*
 * Generates a synthetic directory of users and groups from seeded random draws and returns it as
 * source data. Load clears the shared state, parses the configured domains and organizational
 * units, then runs its steps: create users, add delegates, add user aliases, create groups, add
 * members, add group aliases, and an organizational unit generator. Each step seeds its own Random
 * from RandomSeed plus a fixed offset, so a step's draws do not depend on how many numbers other
 * steps consumed. _emails and _emailCount are shared by all address-creating steps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Extensions;

namespace Melvimex.Synctool.Worker.Source.DataLoader.RandomData
{
    internal class RandomDataLoader : SourceWorkerBase, ISourceDataLoader
    {
        public RandomDataLoader(Settings.Current.SourceSettings source, Settings.Current.SyncSettings settings, Infrastructure.TypeRegistery factories)
            : base(source, settings, factories)
        {
        }

        private SourceResources _sources = new SourceResources();
        private HashSet<EmailAddress> _emails = new HashSet<EmailAddress>();
        /// <summary>
        /// Keyed by an address without its dash suffix; holds the next suffix number to try for
        /// that base, written by the create steps and read by the alias steps.
        /// </summary>
        private Dictionary<EmailAddress, int> _emailCount = new Dictionary<EmailAddress, int>();
        private RandomMapper<string> _domains;
        private RandomMapper<string> _orgUnits;

        /// <summary>
        /// Weighted picker: each key is repeated Probability times in a flat list and a uniform
        /// index is drawn. For the weights 0:100, 1:100, 2:10, 3:1 the list has 211 entries, so 2
        /// comes up with chance 10/211.
        /// </summary>
        private class RandomMapper<T>
        {
            private readonly List<T> _minList = new List<T>();

            public int Size => _minList.Count;

            public RandomMapper(IEnumerable<(T Key, int Probability)> frequencyMap)
            {
                _minList.Capacity = frequencyMap.Sum(x => x.Probability) + 1;
                frequencyMap.ForEach(p => _minList.AddRange(Enumerable.Repeat(p.Key, p.Probability)));
            }

            public RandomMapper(IEnumerable<T> equalChance) : this(equalChance.Select(k => (k, 1)))
            {
            }

            public T Next(Random rnd)
            {
                if (!_minList.Any()) return default(T);
                var rndPos = rnd.Next(0, _minList.Count);
                return _minList[rndPos];
            }

            /// <summary>
            /// Draws until cnt values are accepted; a repeat (when unique) or a value failing pred
            /// is retried by stepping i back, so this never ends if fewer than cnt distinct
            /// acceptable keys exist and callers cap cnt. Draws happen lazily as the result is
            /// enumerated.
            /// </summary>
            public IEnumerable<T> Next(Random rnd, int cnt, bool unique = false, Func<T, bool> pred = null)
            {
                var chk = new HashSet<T>();
                for (var i = 0; i < cnt; i++)
                {
                    var n = Next(rnd);
                    if (unique)
                    {
                        if (!chk.Add(n))
                        {
                            i--;
                            continue;
                        }
                    }

                    if (pred == null || pred(n))
                    {
                        yield return n;
                    }
                    else
                    {
                        i--;
                    }
                }
            }
        }

        public void Dispose()
        {
        }

        public async Task<SourceResources> Load(ISyncProgress progress)
        {
            _sources = new SourceResources();
            _emails = new HashSet<EmailAddress>();
            _emailCount = new Dictionary<EmailAddress, int>();

            // Entries may be separated by commas, semicolons or line breaks; they are trimmed and
            // blanks dropped, so "a.com; b.com\n" gives two domains of equal weight.
            _domains = new RandomMapper<string>(_source.RandomSourceSettings.Domains.Split(',', ';', '\r', '\n')
                .Select(s => s.Trim()).WhereNot(string.IsNullOrWhiteSpace));

            _orgUnits = new RandomMapper<string>(_source.RandomSourceSettings.OrganizationalUnits.Split(',', ';', '\r', '\n')
                .Select(s => s.Trim()).WhereNot(string.IsNullOrWhiteSpace));


            if (_domains.Size == 0)
            {
                progress.ReportError("Domain cannot be empty!", true, EEventId.Unknown);
            }

            // Delegates and members are drawn from users made in earlier steps, and the alias
            // steps read counters left by the create steps, so the steps are registered in this
            // dependency order.
            var steps = CreateSteps();

            steps.AddStep(2, CreateUsers);
            steps.AddStep(1, AddDelegates);
            steps.AddStep(1, AddAlias);

            steps.AddStep(2, CreateGroups);
            steps.AddStep(1, AddMembers);
            steps.AddStep(1, AddGroupAlias);

            steps.AddStep<ISourceOrgUnitGenerator>(0.2, _source,
                (f, p) => { f.AddOrganizationalUnit(_sources, p); });
            

            await steps.Go(progress);

            return _sources;
        }

        /// <summary>
        /// Gives each group a random number of extra addresses of the form alias-n@domain, numbered
        /// on from the counter CreateGroups left. Example: a group created as "alpha@d" leaves the
        /// counter at 1, so its first alias tries "alpha-1@d", raising n while that is taken; the
        /// counter is written back so later aliases continue the numbering.
        /// </summary>
        private void AddGroupAlias(ISyncProgress progress)
        {
            progress.ReportStatus("Creating random group aliases");
            if (_source.RandomSourceSettings.AverageGroupAliases > 0)
            {
                var cnt = new CountProgress(progress, _sources.Groups.Count);
                var rnd = new Random(_source.RandomSourceSettings.RandomSeed + 12);
                var aliasDist = Poisson(_source.RandomSourceSettings.AverageGroupAliases);


                foreach (var g in _sources.Groups)
                {
                    if (!progress.CanContinue) return;
                    var aliases = aliasDist.Next(rnd);
                    // Needs an entry under the address with its dash suffix removed, which
                    // CreateGroups writes for each group it makes.
                    var ec = _emailCount[g.PrimaryEmailAddress.RemoveDashNumber()];

                    for (var i = 0; i < aliases; i++)
                    {
                        var alias = new EmailAddress($"{g.PrimaryEmailAddress.Alias}-{ec}@{g.PrimaryEmailAddress.Domain}");
                        while (g.PrimaryEmailAddress == alias || g.Aliases.Contains(alias) || !_emails.Add(alias))
                        {
                            ec++;
                            alias = new EmailAddress($"{g.PrimaryEmailAddress.Alias}-{ec}@{g.PrimaryEmailAddress.Domain}");
                        }
                        ec++;

                        g.Aliases.Add(alias);
                    }

                    _emailCount[g.PrimaryEmailAddress.RemoveDashNumber()] = ec;

                    cnt++;
                }
            }

        }

        /// <summary>
        /// Adds to each group a distinct random set of users, each equally likely, with the count
        /// drawn from Poisson. With no users the cap is 0 and groups stay empty.
        /// </summary>
        private void AddMembers(ISyncProgress progress)
        {
            progress.ReportStatus("Adding random group members");
            if (_source.RandomSourceSettings.AverageMembers > 0)
            {
                var cnt = new CountProgress(progress, _sources.Groups.Count);
                var rnd = new Random(_source.RandomSourceSettings.RandomSeed + 11);

                var memDist = Poisson(_source.RandomSourceSettings.AverageMembers);
                var memMail = new RandomMapper<User>(_sources.Users);
                
                _sources.Groups.ForEach(g =>
                {
                    // This return only ends the lambda for the current group; ForEach moves on and
                    // checks again for the next one.
                    if (!progress.CanContinue) return;
                    // The member count can be at most 2 × AverageMembers − 1. It is capped at
                    // the number of users, so the unique draw always ends.
                    g.Members.AddRange(memMail.Next(rnd, Math.Min(memDist.Next(rnd), _sources.Users.Count), true));
                    cnt++;
                });

            }
        }

        /// <summary>
        /// Creates GroupCount groups named after random words, each with a unique primary address
        /// on a random domain. Names, domains and ids come from rnd and org units from a separate
        /// orgRnd, so switching org units on or off does not change the names drawn.
        /// </summary>
        private void CreateGroups(ISyncProgress progress)
        {
            progress.ReportStatus("Creating random groups");
            var groupNameList = LoadNameMapper("words");
            var rnd = new Random(_source.RandomSourceSettings.RandomSeed + 10);
            var orgRnd = new Random(_source.RandomSourceSettings.RandomSeed + 30);

            var cnt = new CountProgress(progress, _source.RandomSourceSettings.GroupCount);
            for (var i = 0; i < _source.RandomSourceSettings.GroupCount; i++)
            {
                if (!progress.CanContinue) return;

                var gName = groupNameList.Next(rnd);
                var domain = _domains.Next(rnd);

                // Capitalises the first letter for the display name, e.g. "apple" becomes "Apple";
                // the address keeps the word as drawn.
                var displayName = char.ToUpper(gName[0]) + gName.Substring(1);



                var mail = new EmailAddress($"{gName}@{domain}".Replace(" ", "-").Replace("..", "."));


                var memEmail = mail;
                // Starts one below the stored next suffix so the loop first tries the plain
                // address. For a word drawn three times: the first call adds "x@d" and stores 1;
                // the second starts at 0, finds "x@d" taken, uses "x-1@d" and stores 2; the third
                // starts at 1 and lands on "x-2@d" unless something already took it.
                var ec = _emailCount.ContainsKey(memEmail) ? _emailCount[mail] - 1 : 0;

                while (!_emails.Add(mail))
                {
                    ec++;
                    mail = new EmailAddress(($"{gName}-{ec}@{domain}".Replace(" ", "-").Replace("..", ".")));
                }
                _emailCount[memEmail] = ec + 1;


                // Sixteen bytes from the seeded rnd form the id, so the same seed reproduces the
                // same ids.
                var id = new byte[16];
                rnd.NextBytes(id);

                // Org units are picked only if the raw setting is not blank; a setting holding
                // only separators leaves _orgUnits empty, and its Next yields null.
                var orgUnitId = !string.IsNullOrWhiteSpace(_source.RandomSourceSettings.OrganizationalUnits)
                    ? _orgUnits.Next(orgRnd)
                    : null;

                var group = new Group
                {
                    Name = displayName,
                    PrimaryEmailAddress = mail,
                    IsActive = true,
                    InternalId = new Guid(id).ToString(),
                    Aliases = new List<EmailAddress>(),
                    Members = new List<Resource>(),
                    OrganizationalUnitId = orgUnitId
                };

                _sources.Groups.Add(group);

                cnt++;
            }


        }

        /// <summary>
        /// Gives each user extra addresses numbered from the counter CreateUsers left for the plain
        /// address, with the same skip-and-write-back scheme as AddGroupAlias; a number is skipped
        /// if it equals the primary, is already in the user's list, or is held anywhere in _emails.
        /// </summary>
        private void AddAlias(ISyncProgress progress)
        {
            progress.ReportStatus("Adding random user aliases");
            if (_source.RandomSourceSettings.AverageAliases > 0)
            {
                var cnt = new CountProgress(progress, _sources.Users.Count);
                var rnd = new Random(_source.RandomSourceSettings.RandomSeed + 2);
                var aliasDist = Poisson(_source.RandomSourceSettings.AverageAliases);


                foreach (var u in _sources.Users)
                {
                    if (!progress.CanContinue) return;
                    var aliases = aliasDist.Next(rnd);
                    var ec = _emailCount[u.PrimaryEmailAddress.RemoveDashNumber()];

                    for (var i = 0; i < aliases; i++)
                    {
                        var alias = new EmailAddress($"{u.PrimaryEmailAddress.Alias}-{ec}@{u.PrimaryEmailAddress.Domain}");
                        while (u.PrimaryEmailAddress == alias || u.Aliases.Contains(alias) || !_emails.Add(alias))
                        {
                            ec++;
                            alias = new EmailAddress($"{u.PrimaryEmailAddress.Alias}-{ec}@{u.PrimaryEmailAddress.Domain}");
                        }
                        ec++;

                        u.Aliases.Add(alias);
                    }

                    _emailCount[u.PrimaryEmailAddress.RemoveDashNumber()] = ec;

                    cnt++;
                }
            }

        }

        /// <summary>
        /// Gives each user a distinct random set of other users' primary addresses as delegates.
        /// </summary>
        private void AddDelegates(ISyncProgress progress)
        {
            progress.ReportStatus("Adding random user delegates");
            if (_source.RandomSourceSettings.AverageDelegates > 0)
            {
                var cnt = new CountProgress(progress, _sources.Users.Count);
                var rnd = new Random(_source.RandomSourceSettings.RandomSeed + 1);
                var delegateDist = Poisson(_source.RandomSourceSettings.AverageDelegates);
                var mails = new RandomMapper<EmailAddress>(_sources.Users.Select(e => (e.PrimaryEmailAddress, 1)));

                foreach (var user in _sources.Users)
                {
                    if (!progress.CanContinue) return;
                    // The cap is Users.Count − 1 because the predicate rejects the user's own
                    // address, leaving that many distinct acceptable values; with one user the cap
                    // is 0.
                    user.Delegates.AddRange(
                        mails.Next(
                            rnd,
                            Math.Min(delegateDist.Next(rnd), _sources.Users.Count - 1),
                            true,
                            e => e != user.PrimaryEmailAddress));
                    cnt++;
                }
            }
        }

        /// <summary>
        /// Creates UserCount users with random names, a unique primary address, a random password
        /// and a seeded id. rnd supplies names, domains, ids and passwords in a fixed per-user
        /// order, while org units come from orgRnd.
        /// </summary>
        private void CreateUsers(ISyncProgress progress)
        {
            progress.ReportStatus("Creating random users");
            var rnd = new Random(_source.RandomSourceSettings.RandomSeed);
            var orgRnd = new Random(_source.RandomSourceSettings.RandomSeed + 20);

            var mNames = LoadNameMapper("male");
            var wNames = LoadNameMapper("female");
            var snames = LoadNameMapper("surname");
            // Weights for the number of middle initials: none and one are equally common, two ten
            // times rarer, three a hundred times rarer.
            var middleCnt = new RandomMapper<int>(new List<(int, int)>
            {
                (0, 100),
                (1, 100),
                (2, 10),
                (3, 1)
            });



            var middle = new RandomMapper<string>("ABCDEFGHIJKLMNOPQRSTUVWXYZ".Select(kv => kv.ToString()));

            var passMap = new RandomMapper<string>(
                "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789!@#$%&*()-+=?".Select(kv => kv.ToString()));

            var cnt = new CountProgress(progress, _source.RandomSourceSettings.UserCount);
            for (var i = 0; i < _source.RandomSourceSettings.UserCount; i++)
            {
                if (!progress.CanContinue) return;
                var fname = rnd.Next(2) == 0 ? mNames.Next(rnd) : wNames.Next(rnd);
                var mname = Enumerable.Repeat(0, middleCnt.Next(rnd)).Select(_ => middle.Next(rnd) + ".").Stringify(" ");
                var sname = snames.Next(rnd);
                var domain = _domains.Next(rnd);

                var dname = (fname + " " + mname + " " + sname).Replace("  ", " ");


                // Spaces are removed and a doubled dot, as left by an empty middle part, shrinks
                // to one.
                var mail = new EmailAddress($"{fname}.{mname}.{sname}@{domain}".Replace(" ", "").Replace("..", "."));


                var memEmail = mail;
                var ec = _emailCount.ContainsKey(memEmail) ? _emailCount[mail] - 1 : 0;
                while (!_emails.Add(mail))
                {
                    ec++;
                    mail = new EmailAddress(($"{fname}.{mname}.{sname}-{ec}@{domain}".Replace(" ", "").Replace("..", ".")));
                }

                _emailCount[memEmail] = ec + 1;


                var id = new byte[16];
                rnd.NextBytes(id);

                // Sixteen characters drawn with repeats allowed; the same value becomes both
                // Password and SsoAccountKey.
                var pass = passMap.Next(rnd, 16).Stringify();

                var orgUnitId = !string.IsNullOrWhiteSpace(_source.RandomSourceSettings.OrganizationalUnits)
                    ? _orgUnits.Next(orgRnd)
                    : null;

                var user = new User
                {
                    Name = dname,
                    PrimaryEmailAddress = mail,
                    IsActive = true,
                    InternalId = new Guid(id).ToString(),
                    Aliases = new List<EmailAddress>(),
                    Delegates = new List<EmailAddress>(),
                    SsoAccountKey = pass,
                    Password = pass,
                    OrganizationalUnitId = orgUnitId
                };


                cnt++;

                _sources.Users.Add(user);
            }
        }

        /// <summary>
        /// Reads the embedded CSV for name, skips its header row and weights each first-column
        /// entry by (max² + 1) / value², truncated, where value is the second column parsed with
        /// the invariant culture. Smaller values get far more weight: with a largest value of 10, a
        /// row with 10 gets weight 1 and a row with 1 gets 101.
        /// </summary>
        private RandomMapper<string> LoadNameMapper(string name)
        {
            var names = new StreamReader(Assembly.GetExecutingAssembly()
                    .GetManifestResourceStream("Melvimex.Synctool.Worker.Source.DataLoader.RandomData.Data." + name +
                                               ".csv")).ReadToEnd().Split("\r\n").Skip(1)
                .Select(r => r.Split(","))
                .Select(s => (s[0], double.Parse(s[1], NumberStyles.Any, CultureInfo.InvariantCulture)))
                .ToList();


            var max = names.Select(ss => ss.Item2).Max();

            return new RandomMapper<string>(names.Select(s => (s.Item1, (int)((max * max + 1) / (s.Item2 * s.Item2)))));
        }


        /// <summary>
        /// Draws uniformly from 0 to 2·mean − 1, so mean 3 gives 0–5, each with chance 1/6,
        /// averaging 2.5. A mean of 0 always gives 0; the callers shown only pass positive means.
        /// </summary>
        private RandomMapper<int> Poisson(int mean)
        {
            if (mean == 0)
            {
                return new RandomMapper<int>(new List<(int, int)>
                {
                    (0, 1)
                });
            }

            return new RandomMapper<int>(Enumerable.Range(0, 2 * mean).Select(n => (n, 1)));
        }

        /// <summary>
        /// Nothing external is contacted, so the test reports success.
        /// </summary>
        public Task<bool> TestConnection(ISyncProgress progress)
        {
            return Task.FromResult(true);
        }
    }
}
