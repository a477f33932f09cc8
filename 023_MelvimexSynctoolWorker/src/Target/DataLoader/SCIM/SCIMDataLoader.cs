/*
 * Load reads users first and groups second, because group members are resolved to the already
 * loaded User objects by their InternalId. Both then pass through an ITargetFilter made by the
 * factory registry. Each page's JSON is parsed on a pool thread. The page is first read into plain
 * dictionaries; then each resource is handed alone to the SCIM library's deserializer. That way
 * the raw dictionary of the same resource can still be searched for extension attributes that the
 * typed objects lack. TestConnection is a separate probe that reads only the Users endpoint once.
 */
using Microsoft.SystemForCrossDomainIdentityManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Target.SCIM;

namespace Melvimex.Synctool.Worker.Target.DataLoader.SCIM
{
    /// <summary>
    /// Reads the accounts that already exist at the SCIM target. Both reads ask for page after page,
    /// each from the first resource not yet loaded, until totalResults are loaded or a page brings
    /// none.
    /// </summary>
    internal class SCIMDataLoader : SCIMClientWorkerBase, ITargetDataLoader
    {
        public SCIMDataLoader(SyncSettings settings, TypeRegistery factories) : base(settings, factories)
        {

        }

        /// <summary>
        /// Filtering runs after both loads, so group members were matched against the full,
        /// unfiltered user list.
        /// </summary>
        public async Task<TargetResources> Load(ISyncProgress progress)
        {
            var users = await this.LoadUsers(progress);
            var groups = await this.LoadGroups(users, progress);

            var filter = _factories.Create<ITargetFilter>(_settings);
            users = filter.FilterUsers(users).ToList();
            groups = filter.FilterGroups(groups).ToList();

            return new TargetResources()
            {
                Users = users,
                Groups = groups,
            };
        }

        /// <summary>
        /// Returns true only for a 200 response whose media type is application/scim+json. In every
        /// other case it reports at least one error and returns false.
        /// </summary>
        public async Task<bool> TestConnection(ISyncProgress progress)
        {
            try
            {
                var response = await _scimClient.GetAsync("Users/");
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    if (response.Content?.Headers?.ContentType?.MediaType == "application/scim+json")
                    {
                        return true;
                    }
                    else
                    {
                        // Neither this branch nor the 401 branch returns, so the generic status
                        // error below is reported as well. For a wrong media type, that error
                        // shows status OK.
                        progress.ReportError("Wrong media type, probably the wrong URI?", true, eventId: EEventId.SCIMConnectionURIError);
                    }
                }
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    progress.ReportError("You are not authorized to get data from the Melvimex-API. Did you enter the correct API-key?", true, eventId: EEventId.SCIMConnectionAuthorizationError);
                }
                progress.ReportError($"Connection with target failed. Status: {response.StatusCode}, message: {response.ReasonPhrase}", true, eventId: EEventId.SCIMConnectionResponseError);
            }
            catch (Exception ex)
            {
                // Network or client exceptions end up here, with the full exception text as
                // details.
                progress.ReportError("Connection with target failed.", true, details: ex.ToString(), eventId: EEventId.SCIMConnectionError);
            }

            return false;
        }

        /// <summary>
        /// Reads blob[schemaType][attributeType]. An array becomes a list of its strings, and a
        /// single string becomes a one-item list. A missing key or any other value type gives an
        /// empty list.
        /// </summary>
        private List<string> GetAttributeForSchemaType(string schemaType, string attributeType, Dictionary<string, object> userBlob)
        {
            var result = new List<string>();
            if (userBlob.TryGetValue(schemaType, out var value)) 
            {
                if (value is Dictionary<string, object> dict && dict.TryGetValue(attributeType, out var value1))
                {
                    if (value1 is ArrayList arrayList)
                    {
                        // Cast<string> throws if an element is not a string; the callers catch
                        // that.
                        result = arrayList.ToArray().ToList().Cast<string>().ToList();
                    }
                    else if (value1 is string)
                    {
                        result.Add(value1.ToString());
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Looks up the raw JSON resource whose "id" equals the group's identifier. It merges the
        /// attribute from the enterprise user extension and the melvimex group extension, in that
        /// order.
        /// </summary>
        private List<string> GetGroupAdditionalAttributes(ArrayList allJsonResources, Core2Group group, string attributeType)
        {
            List<string> result = new List<string>();
            try
            {
                // An "id" that is not a string never matches. Because callers pass a one-item
                // range, this finds either that single resource or nothing.
                var genericResource = allJsonResources.Cast<Dictionary<string, object>>().FirstOrDefault(s => s.TryGetValue("id", out var id) && id as string == group.Identifier);
                if (genericResource != null) 
                {
                    // Enterprise values come first, so for "division" the enterprise extension
                    // wins over the group extension when callers take FirstOrDefault. If the
                    // second lookup throws, the values already added from the first are still
                    // returned.
                    result.AddRange(GetAttributeForSchemaType("urn:ietf:params:scim:schemas:extension:enterprise:2.0:User", attributeType, genericResource));
                    result.AddRange(GetAttributeForSchemaType("urn:ietf:params:scim:schemas:melvimex:0.1:Group", attributeType, genericResource));
                }
            }
            catch { } // swallow any exceptions
            return result;
        }

        /// <summary>
        /// Unlike the group variant, this reads only the melvimex user extension and accepts only
        /// array values. A single string value yields an empty list.
        /// </summary>
        private List<string> GetUserAdditionalAttributes(ArrayList allJsonResources, Core2EnterpriseUser user, string attributeType)
        {
            List<string> result = new List<string>();
            try
            {
                // Only an array value is copied. A string, a missing key or an exception leaves
                // the result empty.
                var genericResource = allJsonResources.Cast<Dictionary<string, object>>().FirstOrDefault(s => s.TryGetValue("id", out var id) && id as string == user.Identifier);
                if (genericResource != null && genericResource.TryGetValue("urn:ietf:params:scim:schemas:melvimex:0.1:User", out var value))
                {
                    if (value is Dictionary<string, object> dict && dict.TryGetValue(attributeType, out var value1))
                    {
                        if (value1 is ArrayList arrayList)
                        {
                            result = arrayList.ToArray().ToList().Cast<string>().ToList();
                        }
                    }
                }
            }
            catch { } // swallow any exceptions
            return result;
        }

        /// <summary>
        /// Paging example: with totalResults 250 and pages of 100, the requests use startIndex 1,
        /// 101 and 201. Loading then stops at 250. A failed or empty page adds nothing, so Count
        /// equals loaded and the loop ends.
        /// </summary>
        private async Task<List<Group>> LoadGroups(List<User> users, ISyncProgress progress)
        {
            progress.ReportStatus("Loading groups from SCIM API", eventId: EEventId.SCIMLoadGroups);
            // ToDictionary throws if two users share an InternalId, before any group request is
            // made.
            var userIdMapping = users.ToDictionary(p => p.InternalId);
            var groupList = new List<Group>();
            // totalResults stays 0 until a page parses, so a first-page failure ends the loop
            // after one pass.
            int totalResults = 0, loaded;
            do
            {
                loaded = groupList.Count;
                // SCIM startIndex is 1-based, hence loaded + 1.
                var response = await _scimClient.GetAsync($"Groups?startIndex={loaded + 1}");

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    progress.ReportError("You are not authorized to get Groups from the Melvimex-API. Did you enter the correct API-key?", true, eventId: EEventId.SCIMLoadGroupsAuthorizationError);
                }
                else if (!response.IsSuccessStatusCode)
                {
                    progress.ReportError("Unable to get Groups from Melvimex API", true, eventId: EEventId.SCIMLoadGroupsResponseError, details: response.ReasonPhrase);
                }
                else
                {

                    // Progress is 0.2 once a page is in. Parsing then advances it from 0.5 to 1.
                    progress.Report(0.2);

                    _logger.Log("Reading json data from SCIM stream", ESyncLogLevel.Trace);
                    var json = await response.Content.ReadAsStringAsync();
                    _logger.Log($"Finished reading json data from SCIM stream - {json.Length} charactes", ESyncLogLevel.Trace);

                    // totalResults is assigned through the out parameter inside the lambda and is
                    // read by the loop condition once the await completes.
                    groupList.AddRange(await Task.Run(() => ParseGroupData(progress, userIdMapping, json, out totalResults)));
                }
            } while (groupList.Count > loaded && groupList.Count < totalResults);

            _logger.Log("Finished loading groups from SCIM stream", ESyncLogLevel.Trace);

            // On an HTTP error the groups of the pages before it are returned, after the error has
            // been reported.
            return groupList;
        }

        /// <summary>
        /// Parses one page of groups. On any exception it reports the error and returns the groups
        /// built so far. totalResults keeps whatever was set before the failure.
        /// </summary>
        private List<Group> ParseGroupData(ISyncProgress progress, Dictionary<string, User> userIdMapping, string json, out int totalResults)
        {
            var arrayGroups = new List<Group>();
            totalResults = 0;
            try
            {
                var scimSerializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
                var dictObject = scimSerializer.Deserialize<Dictionary<string, object>>(json);
                var groupDeserializer = new QueryResponseJsonDeserializingFactory<Core2Group>(new SchematizedJsonDeserializingFactory());

                var allResources = dictObject["Resources"] as ArrayList;
                // If "Resources" is missing or not an array, allResources is null and the next
                // line throws into the catch below, with totalResults already set.
                totalResults = Convert.ToInt32(dictObject["totalResults"]);

                var counter = new CountProgress(progress, allResources.Count, 0.5, end: 1);

                _logger.Log($"Finished deserializing json data from SCIM stream - {allResources.Count} items", ESyncLogLevel.Trace);
                for (int i = 0; i < allResources.Count; i++)
                {
                    int total = 1;
                    var resources = allResources.GetRange(i, total);
                    // Wrapping a single resource as a one-item query response lets the library
                    // build the typed group. The same one-item range then serves the extension
                    // lookups.
                    var dictObject2 = new Dictionary<string, object> { { "Resources", resources }, { "totalResults", total } };
                    foreach (var groupItem in groupDeserializer.Create(dictObject2).Resources)
                    {
                        counter++;
                        // Member values are user ids. Members that map to no loaded user are
                        // dropped, and the remaining ones keep their order.
                        var members = groupItem.Members.Select(m => userIdMapping.GetOrElse(m.Value, null)).Where(u => u != null).Cast<DataModel.Resource>().ToList();
                        // A group counts as active only when at least one member resolved to a
                        // loaded user. Its address comes from externalId, not from an email
                        // attribute.
                        var arrayGroup = new Group()
                        {
                            InternalId = groupItem.Identifier,
                            IsActive = members.Any(),
                            PrimaryEmailAddress = new EmailAddress(groupItem.ExternalIdentifier),
                            Name = groupItem.DisplayName,
                            OrganizationalUnitId = GetGroupAdditionalAttributes(resources, groupItem, "division").FirstOrDefault(),
                            Aliases = GetGroupAdditionalAttributes(resources, groupItem, "aliases").Select(d => new EmailAddress(d)).ToList(),
                            Members = members
                        };

                        arrayGroups.Add(arrayGroup);
                    }
                }
            }
            catch (Exception e)
            {
                // Only the first 100 characters of the payload go into the message; the full
                // exception goes into the details.
                progress.ReportError($"Json deserialize groups failed: {(json.Length > 100 ? json.Substring(0, 100) : json)}", true, EEventId.SCIMLoadGroupsDeserializationError, e.ToString());
            }
            return arrayGroups;
        }

        /// <summary>
        /// Same paging, stop rules and error handling as LoadGroups. On an HTTP error, the users of
        /// earlier pages are still returned.
        /// </summary>
        private async Task<List<User>> LoadUsers(ISyncProgress progress)
        {
            progress.ReportStatus("Loading users from SCIM API", eventId: EEventId.SCIMLoadUsers);
            var userList = new List<User>();
            int totalResults = 0, loaded;
            do
            {
                loaded = userList.Count;
                var response = await _scimClient.GetAsync($"Users?startIndex={loaded + 1}");

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    progress.ReportError("You are not authorized to get Users from the Melvimex-API. Did you enter the correct API-key?", true, eventId: EEventId.SCIMLoadUsersAuthorizationError);
                }
                else if (!response.IsSuccessStatusCode)
                {
                    progress.ReportError("Unable to get Users from Melvimex API", true, eventId: EEventId.SCIMLoadUsersResponseError, details: response.ReasonPhrase);
                }
                else
                {
                    // Same progress scheme as for groups: 0.2 after each page, then 0.5 to 1 while
                    // parsing.
                    progress.Report(0.2);

                    _logger.Log("Reading json data from SCIM stream", ESyncLogLevel.Trace);
                    var json = await response.Content.ReadAsStringAsync();
                    _logger.Log($"Finished reading json data from SCIM stream - {json.Length} charactes", ESyncLogLevel.Trace);

                    userList.AddRange(await Task.Run(() => ParseUserData(progress, json, out totalResults)));
                }
            } while (userList.Count > loaded && userList.Count < totalResults);
            _logger.Log("Finished loading users from SCIM stream", ESyncLogLevel.Trace);

            return userList;
        }

        /// <summary>
        /// Same one-resource-at-a-time parsing as ParseGroupData. The user is built from typed
        /// fields, except delegates and aliases, which come from the melvimex user extension in the
        /// raw dictionary.
        /// </summary>
        private List<User> ParseUserData(ISyncProgress progress, string json, out int totalResults)
        {
            var arrayUsers = new List<User>();
            totalResults = 0;
            try
            {
                var scimSerializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
                var dictObject = scimSerializer.Deserialize<Dictionary<string, object>>(json);
                var userDeserializer = new QueryResponseJsonDeserializingFactory<Core2EnterpriseUser>(new SchematizedJsonDeserializingFactory());

                var allResources = dictObject["Resources"] as ArrayList;
                totalResults = Convert.ToInt32(dictObject["totalResults"]);

                var counter = new CountProgress(progress, allResources.Count, 0.5, end: 1);

                _logger.Log($"Finished deserializing json data from SCIM stream - {allResources.Count} items", ESyncLogLevel.Trace);
                for (int i = 0; i < allResources.Count; i++)
                {
                    int total = 1;
                    var resources = allResources.GetRange(i, total);
                    var dictObject2 = new Dictionary<string, object> { { "Resources", resources }, { "totalResults", total } };
                    foreach (var userItem in userDeserializer.Create(dictObject2).Resources)
                    {
                        counter++;
                        // PhoneNumber is the first number that PhoneNumber.From turns into a
                        // non-null value. The division comes from the typed enterprise extension,
                        // whereas groups read it from the raw dictionary.
                        var arrayUser = new User()
                        {
                            InternalId = userItem.Identifier,
                            PrimaryEmailAddress = new EmailAddress(userItem.UserName),
                            Name = userItem?.Name?.Formatted,
                            PhoneNumber = userItem.PhoneNumbers.Select(r => Common.PhoneNumber.From(r.Value, "")).WhereNotNull().FirstOrDefault(),
                            IsActive = userItem.Active,
                            Delegates = GetUserAdditionalAttributes(resources, userItem, "delegates").Select(d => new EmailAddress(d)).ToList(),
                            Aliases = GetUserAdditionalAttributes(resources, userItem, "aliases").Select(d => new EmailAddress(d)).ToList(),
                            OrganizationalUnitId = userItem.EnterpriseExtension.Division
                        };
                        arrayUsers.Add(arrayUser);
                    }
                }
            }
            catch (Exception e)
            {
                // On failure, the users parsed before the exception are still returned.
                progress.ReportError($"Json deserialize users failed:  {(json.Length > 100 ? json.Substring(0, 100) : json)}", true, EEventId.SCIMLoadUsersDeserializationError, e.ToString());
            }

            return arrayUsers;
        }
    }
}
