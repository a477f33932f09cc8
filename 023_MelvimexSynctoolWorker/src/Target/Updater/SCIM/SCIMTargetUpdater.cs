/*
 * Writes synchronised users and groups to a SCIM service through the HTTP client and settings
 * inherited from SCIMClientWorkerBase. Each create, update, disable, delete or secret method
 * builds a request body from a source resource or a ResourceChange and sends it to a relative path
 * from CreateURI. It then passes the response to ProcessHTTPResult, which reports progress, maps
 * the status code to an UpdateResult and, on 200 or 201, decodes the returned JSON with DecodeUser
 * or DecodeGroup. An exception raised while building or sending a request is caught in that method
 * and turned into a failed UpdateResult by ProcessHTTPException instead of propagating.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Microsoft.SystemForCrossDomainIdentityManagement;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Target.SCIM;
using Melvimex.Synctool.Worker.Utils;
using static Melvimex.Synctool.Worker.Target.Updater.SCIM.SCIMTargetUpdater;
using Resource = Melvimex.Synctool.Worker.DataModel.Resource;
using PhoneNumber = Microsoft.SystemForCrossDomainIdentityManagement.PhoneNumber;

namespace Melvimex.Synctool.Worker.Target.Updater.SCIM;

class SCIMTargetUpdater : SCIMClientWorkerBase, ITargetUpdater
{
	/// <summary>
	/// Fixed at false because every method here sends real requests; the factory builds a separate
	/// type for the trial-run interface.
	/// </summary>
	public bool IsTrialRun => false;

	public SCIMTargetUpdater(Settings.Current.SyncSettings settings, TypeRegistery factories) : base(settings, factories)
	{
		
	}

	/// <summary>
	/// Source members are looked up in sourceTargetMapping, and any member with no target
	/// counterpart is dropped; for example, a group of 3 members of which 2 are mapped is created
	/// with 2 Member entries holding those targets' InternalIds.
	/// </summary>
	public async Task<UpdateResult<Group>> CreateGroup(Group source, Dictionary<Resource, Resource> sourceTargetMapping, ISyncProgress progress)
	{
		try
		{
			var response = await _scimClient.PostAsJsonAsync(CreateURI(ESCIMEndpoint.Groups, null, _settings.UpdateSettings.MergeGuestAliases),
				new ScimMelvimexGroup()
				{
					Group = new Core2Group
					{
						DisplayName = source.Name,
						ExternalIdentifier = source.PrimaryEmailAddress.Canonical,
						Members = source.Members.Select(m => sourceTargetMapping.Get(m)).Where(m => m != null).Select(m => new Member { Value = m.InternalId }).ToList(),
						Metadata = new Core2Metadata { ResourceType = "Group", }
					},
					OrgUnitId = source.OrganizationalUnitId,
					Aliases = source.Aliases.Select(a => a.Canonical).ToList()
				});

			// A 200 or 201 response body is decoded into a Group; the description names the
			// interface method so the result can be traced to CreateGroup.
			return await ProcessHTTPResult(source, response, DecodeGroup, progress, null, GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(ITargetUpdater.CreateGroup)));
		}
		catch (Exception ex)
		{
			return ProcessHTTPException(source, ex, progress, null, GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(ITargetUpdater.CreateGroup)));
		}
	}

	/// <summary>
	/// Sends userName as the canonical primary address and always creates the user as active. The
	/// phone number becomes a list of zero or one entries via ToEnumerable. Password and
	/// SsoAccountKey are both sent only at creation. Null source alias or delegate lists stay null
	/// rather than becoming empty lists.
	/// </summary>
	public async Task<UpdateResult<User>> CreateUser(User source, ISyncProgress progress)
	{
		try
		{
			var response = await _scimClient.PostAsJsonAsync(CreateURI(ESCIMEndpoint.Users, null, _settings.UpdateSettings.MergeGuestAliases),
				new ScimMelvimexUser()
				{
					UserName = source.PrimaryEmailAddress.Canonical,
					Name = new Name
					{
						Formatted = source.Name
					},
					PhoneNumbers = source.PhoneNumber.ToEnumerable().Select(p => new PhoneNumber
					{
						Value = p.Canonical
					}).ToList(),
					Active = true,
					Division = source.OrganizationalUnitId,
					Aliases = source.Aliases?.Select(a => a.Canonical)?.ToList(),
					Delegates = source.Delegates?.Select(a => a.Canonical)?.ToList(),
					Password = source.Password,
					SsoAccountKey = source.SsoAccountKey
				});

			return await ProcessHTTPResult(source, response, DecodeUser, progress, null, GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(ITargetUpdater.CreateUser)));
		}
		catch (Exception ex)
		{
			return ProcessHTTPException(source, ex, progress, null, GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(ITargetUpdater.CreateUser)));
		}
	}

	/// <summary>
	/// Deletes by the target's InternalId without the merge flag. No parser is passed because a
	/// delete is answered with 204, which is reported as deleted; a 200 would succeed with a null
	/// TargetResult.
	/// </summary>
	public async Task<UpdateResult<Group>> DeleteGroup(Group target, ISyncProgress progress)
	{
		try
		{
			// A blank InternalId makes CreateURI return just "Groups", so the target must already
			// carry its service id.
			var response = await _scimClient.DeleteAsync(CreateURI(ESCIMEndpoint.Groups, target.InternalId));
			return await ProcessHTTPResult(target, response, null, progress, null, GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(ITargetUpdater.DeleteGroup)));
		}
		catch (Exception ex)
		{
			return ProcessHTTPException(target, ex, progress, null, GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(ITargetUpdater.DeleteGroup)));
		}
	}

	/// <summary>
	/// Same flow as DeleteGroup, but against the Users path.
	/// </summary>
	public async Task<UpdateResult<User>> DeleteUser(User target, ISyncProgress progress)
	{
		try
		{
			var response = await _scimClient.DeleteAsync(CreateURI(ESCIMEndpoint.Users, target.InternalId));
			return await ProcessHTTPResult(target, response, null, progress, null, GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(ITargetUpdater.DeleteUser)));
		}
		catch (Exception ex)
		{
			return ProcessHTTPException(target, ex, progress, null, GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(ITargetUpdater.DeleteUser)));
		}
	}

	/// <summary>
	/// Disabling a group leaves the group in place and only empties its member list; UpdateGroup
	/// rebuilds the members when IsActive later changes back to true.
	/// </summary>
	public async Task<UpdateResult<Group>> DisableGroup(Group target, ISyncProgress progress)
	{
		try
		{
			// Remove all group members
			var removeMemberResponse = await _scimClient.PatchAsJsonAsync(CreateURI(ESCIMEndpoint.Groups, target.InternalId, _settings.UpdateSettings.MergeGuestAliases), ScimPatchBuilder.BuildGroupRemoveMembers());
			return await ProcessHTTPResult(target, removeMemberResponse, DecodeGroup, progress, null, GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(ITargetUpdater.DisableGroup)));
		}
		catch (Exception ex)
		{
			return ProcessHTTPException(target, ex, progress, null, GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(ITargetUpdater.DisableGroup)));
		}

	}

	/// <summary>
	/// Sends a PUT whose body sets only Active = false, with no merge flag, and decodes the
	/// returned user.
	/// </summary>
	public async Task<UpdateResult<User>> DisableUser(User target, ISyncProgress progress)
	{
		try
		{
			var result = await _scimClient.PutAsJsonAsync(CreateURI(ESCIMEndpoint.Users, target.InternalId), new Core2EnterpriseUser
			{
				Active = false
			});
			return await ProcessHTTPResult(target, result, DecodeUser, progress, null, GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(ITargetUpdater.DisableUser)));
		}
		catch (Exception ex)
		{
			return ProcessHTTPException(target, ex, progress, null, GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(ITargetUpdater.DisableUser)));
		}
	}

	/// <summary>
	/// Picks the member list before sending a full PUT of the group, so the body reflects both the
	/// field changes and the activation state.
	/// </summary>
	public async Task<UpdateResult<Group>> UpdateGroup(ResourceChange<Group> changes, Dictionary<Resource, Resource> sourceTargetMapping, ISyncProgress progress)
	{
		try
		{
			List<Member> members;
			// Reactivation rebuilds members from the complete source list, because DisableGroup
			// emptied them; a change to inactive sends none; otherwise only the mapped members
			// from UpdatedFieldValue are sent.
			if (changes.Changes.Any(c => c.ChangedFieldName == nameof(changes.Source.IsActive) ) && changes.Source.IsActive) 
			{
				// Restore members on reactivation
				members = changes.Source.Members.Select(m => sourceTargetMapping.Get(m)).Where(m => m != null).Select(m => new Member { Value = m.InternalId }).ToList();
			}
			else if (changes.Changes.Any(c => c.ChangedFieldName == nameof(changes.Source.IsActive)) && !changes.Source.IsActive)
			{
				// Don't bother updating members of inactive groups
				members = [];
			}
			else
			{
				// WhereNotNull has the same effect as the Where in CreateGroup: source members
				// without a mapped target are left out.
				members = changes.UpdatedFieldValue(x => x.Members).Select(m => sourceTargetMapping.Get(m)).WhereNotNull().Select(m => new Member { Value = m.InternalId }).ToList();
			}

			// Every field comes from UpdatedFieldValue, so the PUT carries a full group
			// representation rather than only the changed fields.
			var response = await _scimClient.PutAsJsonAsync(CreateURI(ESCIMEndpoint.Groups, changes.Target.InternalId, _settings.UpdateSettings.MergeGuestAliases),
				new ScimMelvimexGroup()
				{
					Group = new Core2Group
					{
						Identifier = changes.UpdatedFieldValue(x => x.InternalId),
						DisplayName = changes.UpdatedFieldValue(x => x.Name),
						ExternalIdentifier = changes.UpdatedFieldValue(x => x.PrimaryEmailAddress).Canonical,
						Members = members,
						Metadata = new Core2Metadata { ResourceType = "Group", }
					},
					OrgUnitId = changes.UpdatedFieldValue(x => x.OrganizationalUnitId),
					Aliases = changes.UpdatedFieldValue(x => x.Aliases)?.Select(a => a.Canonical)?.ToList()
				});

			// The result is attributed to changes.Source and keeps the change itself, so callers
			// can see which update produced it.
			return await ProcessHTTPResult(changes.Source, response, DecodeGroup, progress, changes, GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(ITargetUpdater.UpdateGroup)));
		}
		catch (Exception ex)
		{
			return ProcessHTTPException(changes.Source, ex, progress, changes, GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(ITargetUpdater.UpdateGroup)));
		}
	}

	/// <summary>
	/// Unlike UpdateGroup, Identifier comes straight from the target's InternalId. Active follows
	/// the updated IsActive value. Password and SsoAccountKey are not sent; secrets change only
	/// through UpdateUserSecret.
	/// </summary>
	public async Task<UpdateResult<User>> UpdateUser(ResourceChange<User> changes, ISyncProgress progress)
	{
		try
		{
			var response = await _scimClient.PutAsJsonAsync(CreateURI(ESCIMEndpoint.Users, changes.Target.InternalId, _settings.UpdateSettings.MergeGuestAliases),
				new ScimMelvimexUser()
				{
					Identifier = changes.Target.InternalId,
					UserName = changes.UpdatedFieldValue(x => x.PrimaryEmailAddress).Canonical,
					Name = new Name
					{
						Formatted = changes.UpdatedFieldValue(x => x.Name)
					},
					PhoneNumbers = changes.UpdatedFieldValue(x => x.PhoneNumber).ToEnumerable().Select(p => new PhoneNumber
					{
						Value = p.Canonical
					}).ToList(),
					Active = changes.UpdatedFieldValue(x => x.IsActive),
					Division = changes.UpdatedFieldValue(x => x.OrganizationalUnitId),
					Aliases = changes.UpdatedFieldValue(x => x.Aliases)?.Select(a => a.Canonical)?.ToList(),
					Delegates = changes.UpdatedFieldValue(x => x.Delegates)?.Select(a => a.Canonical)?.ToList()
				});

			return await ProcessHTTPResult(changes.Source, response, DecodeUser, progress, changes, GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(ITargetUpdater.UpdateUser)));
		}
		catch (Exception ex)
		{
			return ProcessHTTPException(changes.Source, ex, progress, changes, GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(ITargetUpdater.UpdateUser)));
		}
	}

	/// <summary>
	/// PATCHes the delegate list using the full changes.Source.Delegates, not the UpdatedFieldValue
	/// used by UpdateUser.
	/// </summary>
	public async Task<UpdateResult<User>> UpdateUserDelegations(ResourceChange<User> changes, ISyncProgress progress)
	{
		try
		{
			var result = await _scimClient.PatchAsJsonAsync(CreateURI(ESCIMEndpoint.Users, changes.Target.InternalId, _settings.UpdateSettings.MergeGuestAliases), ScimPatchBuilder.BuildUsersSetDelegates(changes.Source.Delegates));
			return await ProcessHTTPResult(changes.Source, result, DecodeUser, progress, changes, GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(ITargetUpdater.UpdateUserDelegations)));
		}
		catch (Exception ex)
		{
			return ProcessHTTPException(changes.Source, ex, progress, changes, GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(ITargetUpdater.UpdateUserDelegations)));
		}
	}

	/// <summary>
	/// With NoSSOLogin set, the source Password is sent with the second argument false; otherwise
	/// the SsoAccountKey is sent with true. The request goes to the target's id, but the result is
	/// attributed to the source and carries no change.
	/// </summary>
	public async Task<UpdateResult<User>> UpdateUserSecret(User target, User source, ISyncProgress progress)
	{
		try
		{
			var result = await _scimClient.PatchAsJsonAsync(
				CreateURI(ESCIMEndpoint.Users, target.InternalId, _settings.UpdateSettings.MergeGuestAliases),
				 ScimPatchBuilder.BuildUserSetSecret(_settings.UpdateSettings.NoSSOLogin ? source.Password : source.SsoAccountKey, !_settings.UpdateSettings.NoSSOLogin));
			return await ProcessHTTPResult(source, result, DecodeUser, progress, null, GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(ITargetUpdater.UpdateUserSecret)));
		}
		catch (Exception ex)
		{
			return ProcessHTTPException(source, ex, progress, null, GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(ITargetUpdater.UpdateUserSecret)));
		}
	}

	/// <summary>
	/// Member names double as path segments, because CreateURI concatenates the enum value as a
	/// string.
	/// </summary>
	private enum ESCIMEndpoint
	{
		Users,
		Groups
	}
	/// <summary>
	/// Examples: (Users, "42", true) gives "Users/42?merge_guest_aliases=true", and (Groups) gives
	/// "Groups". The path is relative and is resolved against the client's base address.
	/// </summary>
	private string CreateURI(ESCIMEndpoint endpoint, string id = null, bool mergeGuests = false) =>
			endpoint + (string.IsNullOrWhiteSpace(id) ? "" : "/" + id) + (mergeGuests ? "?merge_guest_aliases=true" : "");

	/// <summary>
	/// A missing "active" defaults to true, and missing member or alias lists become empty lists.
	/// Members decode as MemberUser objects carrying only the id.
	/// </summary>
	private Group DecodeGroup(string response)
	{
		var result = DecodeResponse(response);
		var group = new Group() { InternalId = result.GetString("id"), PrimaryEmailAddress = new EmailAddress(result.GetString("externalId")), Name = result.GetString("displayName"), IsActive = result.GetBool("active") ?? true };
		group.Members = result.GetListArray("members")?.Select(m => new MemberUser() { InternalId = m.GetString("value") }).Cast<Resource>().ToList() ?? new List<Resource>();
		group.Aliases = result.GetMap("urn:ietf:params:scim:schemas:melvimex:0.1:Group")?.GetStringArray("aliases")?.Select(d => new EmailAddress(d))?.ToList() ?? new List<EmailAddress>();
		// The division is read from the enterprise User extension even when decoding a group.
		group.OrganizationalUnitId = result.GetMap("urn:ietf:params:scim:schemas:extension:enterprise:2.0:User")?.GetString("division");
		return group;
	}

	/// <summary>
	/// MaxJsonLength is raised to int.MaxValue so large responses, such as groups with many
	/// members, are not rejected by the serializer's default length limit.
	/// </summary>
	private Dictionary<string, object> DecodeResponse(string response) => new System.Web.Script.Serialization.JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Deserialize<Dictionary<string, object>>(response);

	/// <summary>
	/// The primary address comes from userName and only the first phone number is kept. Active
	/// defaults to true. Delegates and aliases come from the tool's own user extension and division
	/// from the enterprise extension, with empty lists when absent.
	/// </summary>
	private User DecodeUser(string response)
	{
		var result = DecodeResponse(response);
		var user = new User() { InternalId = result.GetString("id"), PrimaryEmailAddress = new EmailAddress(result.GetString("userName")) };
		user.Name = result.GetMap("name")?.GetString("formatted");
		user.PhoneNumber = Melvimex.Synctool.Worker.Common.PhoneNumber.From(result.GetListArray("phoneNumbers")?.FirstOrDefault()?.GetString("value"), "");
		user.IsActive = result.GetBool("active") ?? true;
		user.Delegates = result.GetMap("urn:ietf:params:scim:schemas:melvimex:0.1:User")?.GetStringArray("delegates")?.Select(d => new EmailAddress(d))?.ToList() ?? new List<EmailAddress>();
		user.Aliases = result.GetMap("urn:ietf:params:scim:schemas:melvimex:0.1:User")?.GetStringArray("aliases")?.Select(d => new EmailAddress(d))?.ToList() ?? new List<EmailAddress>();
		user.OrganizationalUnitId = result.GetMap("urn:ietf:params:scim:schemas:extension:enterprise:2.0:User")?.GetString("division");
		return user;
	}

	/// <summary>
	/// Reports the exception text both in the progress details and in ResponseDetails. ResponseCode
	/// is left at its default because no response exists.
	/// </summary>
	private UpdateResult<T> ProcessHTTPException<T>(T resourceProcessed, Exception ex, ISyncProgress progress, ResourceChange<T> changes = null, string methodDescription = "") where T : Resource
	{
		progress.ReportError($"Error processing {resourceProcessed.Name} ({resourceProcessed.PrimaryEmailAddress}) with Exception", false, EEventId.SCIMUpdateHttpError, details: ex.ToString());
		return new UpdateResult<T>() { Success = false, Source = resourceProcessed, ResponseDetails = ex.ToString(), Change = changes, MethodDescription = methodDescription };
	}

	/// <summary>
	/// OK and Created succeed with a parsed body, and NoContent succeeds without one. BadRequest
	/// and unlisted codes keep the body in ResponseDetails. Unauthorized and Forbidden return no
	/// details, and only Unauthorized passes true to ReportError.
	/// </summary>
	private async Task<UpdateResult<T>> ProcessHTTPResult<T>(T resourceProcessed, HttpResponseMessage result, Func<string, T> parseResult, ISyncProgress progress, ResourceChange<T> changes = null, string methodDescription = "") where T : Resource
	{
		switch (result.StatusCode)
		{
			case System.Net.HttpStatusCode.OK:
			case System.Net.HttpStatusCode.Created:
				{
					var response = await result.Content.ReadAsStringAsync();
					progress.ReportStatus($"Succesfully processed {resourceProcessed.Name} ({resourceProcessed.PrimaryEmailAddress})", EEventId.SCIMUpdateSuccess);
					// parseResult is null for deletes, so TargetResult is then null even on
					// success.
					return new UpdateResult<T>() { ResponseCode = result.StatusCode, Source = resourceProcessed, Success = true, TargetResult = parseResult?.Invoke(response), Change = changes, MethodDescription = methodDescription };
				}
			case System.Net.HttpStatusCode.Unauthorized:
				progress.ReportError($"Unauthorized; possibly invalid API-key? {resourceProcessed.Name} ({resourceProcessed.PrimaryEmailAddress})", true, EEventId.SCIMUpdateUnauthorizedError);
				return new UpdateResult<T>() { ResponseCode = result.StatusCode, Source = resourceProcessed, Success = false, Change = changes, MethodDescription = methodDescription };
			case System.Net.HttpStatusCode.Forbidden:
				progress.ReportError($"Error processing {resourceProcessed.Name} ({resourceProcessed.PrimaryEmailAddress}) with status code Forbidden. You are not allowed to add this address to your organization. Does the account belong to a registered domain name?", false, EEventId.SCIMUpdateForbiddenError);
				return new UpdateResult<T>() { ResponseCode = result.StatusCode, Source = resourceProcessed, Success = false, Change = changes, MethodDescription = methodDescription };
			case System.Net.HttpStatusCode.BadRequest:
				{
					var response = await result.Content.ReadAsStringAsync();
					progress.ReportError($"Error processing {resourceProcessed.Name} ({resourceProcessed.PrimaryEmailAddress}) with status code BadRequest", false, EEventId.SCIMUpdateBadRequestError, details: response);
					return new UpdateResult<T>() { ResponseCode = result.StatusCode, ResponseDetails = response, Source = resourceProcessed, Success = false, Change = changes, MethodDescription = methodDescription };
				}
			// Any call answered with 204 is logged as a deletion, including a PUT or PATCH.
			case System.Net.HttpStatusCode.NoContent: // 204
				progress.ReportStatus($"Succesfully deleted {resourceProcessed.Name} ({resourceProcessed.PrimaryEmailAddress})", EEventId.SCIMUpdateDeleted);
				return new UpdateResult<T>() { ResponseCode = result.StatusCode, Source = resourceProcessed, Success = true, Change = changes, MethodDescription = methodDescription };
			// Covers every other code, for example 404 or 500. The body is stored on the result
			// but not included in the reported message.
			default:
				{
					var response = await result.Content.ReadAsStringAsync();
					progress.ReportError($"Error processing {resourceProcessed.Name} ({resourceProcessed.PrimaryEmailAddress}) with status code {result.StatusCode}. Details unknown", false, EEventId.SCIMUpdateProcessingError);
					return new UpdateResult<T>() { ResponseCode = result.StatusCode, ResponseDetails = response, Source = resourceProcessed, Success = false, Change = changes, MethodDescription = methodDescription };
				}
		}
	}
}
