/*
 * Enumerates seven safety features: thresholds for adding and disabling users and groups,
 * deletions, and secret updates.
 */
namespace Melvimex.Synctool.Worker.Comparer
{
	#region Safety Features

	public enum ESafetyFeatures
	{
		AddUsersThreshold,
		AddGroupsThreshold,
		DisableUsersThreshold,
		DisableGroupsThreshold,
		DeleteUsers,
		DeleteGroups,
		UpdateSecrets
	}

	#endregion
}
