/*
 * Shared vocabulary for sync progress: event ids attached to every status and error, log levels,
 * the progress and counting-progress interfaces, and the analytics and logger contracts that
 * SyncProgress reports to. Event ids are written to logs as integers, so their numeric values act
 * as stable codes.
 */
using System;
using Newtonsoft.Json;
using PhoneNumbers;
using Melvimex.Synctool.Worker.Extensions;

namespace Melvimex.Synctool.Worker.Common
{
	/// <summary>
	/// Ids follow area numbering. A general event is its area times 100 plus a number, such as
	/// ExcelParsing at 201 to 204, and its errors usually add 10000 to the same area, giving 10201
	/// onward for Excel parsing. Some ids break the pattern, such as OrganizationalUnitError at
	/// 11001 and CheckingVersionNotActiveError at 11505, so check for duplicates before adding a
	/// value.
	/// </summary>
	public enum EEventId
	{
		/// <summary>
		/// Default event id of ReportStatus when a caller gives none.
		/// </summary>
		Unknown = -1,

		/// <summary>
		/// Used by ProgressSteps when a step throws an exception.
		/// </summary>
		UnknownError = -2,

		#region General

		ComparerCompare = 101,

		ExcelParsingCsv = 201,
		ExcelParsingExcel = 202,
		ExcelParsingGroups = 203,
		ExcelParsingUsers = 204,

		ExchangeLoadGroups = 301,
		ExchangeLoadMembers = 302,
		ExchangeO365CertificateInitConnection = 303,
		ExchangeO365MFAInitConnection = 304,
		ExchangeOnPremiseInitConnection = 305,
		ExchangeRunCommand = 306,
		ExchangeLoadUsers = 307,

		LDAPLoadObjects = 401,
		LDAPMemberMapping = 402,

		MapperStoreWrite = 501,

		SafetyCheckAllowed = 601,

		SanitizeData = 701,

		SCIMLoadGroups = 801,
		SCIMLoadUsers = 802,
		SCIMUpdateDeleted = 803,
		SCIMUpdateSuccess = 804,

		UpdaterSkipOperations = 901,
		UpdaterStartOperation = 902,
		UpdaterStartOperations = 903,

		ReportSendEmail = 1001,
		WindowsEvents = 1002,
		FileReporting = 1003,
		SummaryReport = 1004,
		CheckingVersion = 1101,
		CheckingUpdate = 1601,

		#endregion

		#region Errors

		CompareEmailTwiceError = 10101,
		CompareGroupMismatchError = 10102,
		CompareMultipleTargetsError = 10103,
		CompareUserMismatchError = 10104,

		ExcelParsingFileError = 10201,
		ExcelParsingGroupsAliasError = 10202,
		ExcelParsingGroupsColumnError = 10203,
		ExcelParsingGroupsEmailError = 10204,
		ExcelParsingGroupsMemberError = 10205,
		ExcelParsingMultipleTablesError = 10206,
		ExcelParsingNoTablesError = 10207,
		ExcelParsingUnknownTableError = 10208,
		ExcelParsingUsersAliasError = 10209,
		ExcelParsingUsersColumnError = 10210,
		ExcelParsingUsersDelegateError = 10211,
		ExcelParsingUsersDuplicateError = 10212,
		ExcelParsingUsersEmailError = 10213,

		ExchangeO365CertificateInitConnectionError = 10301,
		ExchangeO365MFAInitConnectionError = 10302,
		ExchangeOnPremiseInitConnectionError = 10303,
		ExchangeRunCommandError = 10304,
		ExchangeRunCommandException = 10305,
		ExchangeLoadGroupsError = 10306,
		ExchangeLoadUsersError = 10307,

		LDAPLoadConnectionError = 10401,
		LDAPLoadObjectsError = 10402,
		LDAPGenericLoadObjectsError = 10403,

		MapperLoadError = 10501,

		OrganizationalUnitError = 11001,

		SafetyCheckFailed = 10601,

		SanitizeDataGroupAliasError = 10701,
		SanitizeDataGroupDuplicateError = 10702,
		SanitizeDataGroupEmailError = 10703,
		SanitizeDataGroupMemberError = 10704,
		SanitizeDataUserAliasError = 10705,
		SanitizeDataUserDelegateError = 10706,
		SanitizeDataUserDuplicateError = 10707,
		SanitizeDataUserEmailError = 10708,
		SanitizeDataUserPhonenumberError = 10709,

		SCIMConnectionAuthorizationError = 10801,
		SCIMConnectionError = 10802,
		SCIMConnectionResponseError = 10803,
		SCIMConnectionURIError = 10804,
		SCIMLoadGroupsAuthorizationError = 10805,
		SCIMLoadGroupsDeserializationError = 10806,
		SCIMLoadGroupsResponseError = 10807,
		SCIMLoadUsersAuthorizationError = 10808,
		SCIMLoadUsersDeserializationError = 10809,
		SCIMLoadUsersResponseError = 10810,
		SCIMUpdateBadRequestError = 10811,
		SCIMUpdateForbiddenError = 10812,
		SCIMUpdateHttpError = 10813,
		SCIMUpdateProcessingError = 10814,
		SCIMUpdateUnauthorizedError = 10815,

		SettingsLoadError = 11101,
		SettingsParseError = 11102,

		SourceMergeConflictError = 11201,
		SourceMergeError = 11202,
		SourceMergeUpdateError = 11203,
		SourceMergeDuplicateIds = 11204,
		SourceMergeDuplicateEmail = 11205,

		UpdaterOperationFailedError = 10901,
		UpdaterUpdateError = 10902,

		WorkerNoSourcesError = 11301,

		EmailSettingsError = 11401,
		WindowsEventsError = 11402,
		FileReportingPathError = 11403,
		FileReportingFileError = 11404,
		SummaryReportFileError = 11405,

		CheckingVersionNotActiveError = 11505,
		#endregion

		/// <summary>
		/// The update check keeps the area pattern: its status is 1601 and its errors start at
		/// 11601.
		/// </summary>
		CheckingUpdateUnknownDelegate = 11601,
		CheckingUpdateInvalidSecret = 11602,
		CheckingUpdateUnknownMembers = 11603,

		EncryptionError = 11701,
		DecryptionError = 11702,
	}

	/// <summary>
	/// Ordered by rising severity, from Trace at 0 to Fatal at 5; SyncProgress logs statuses as
	/// Trace and errors as Warning.
	/// </summary>
	public enum ESyncLogLevel
	{
		Trace,
		Debug,
		Info,
		Warning,
		Error,
		Fatal
	}

	/// <summary>
	/// Adds counting to the progress contract; how far each Increment advances is left to
	/// implementations.
	/// </summary>
	public interface ICountProgress : ISyncProgress, IProgress<double>
	{
		void Increment();
		void Increment(string status, EEventId eventId);
	}

	/// <summary>
	/// SyncProgress passes each recorded status and error to LogEvent; the other members take
	/// settings, change lists or sync counts.
	/// </summary>
	public interface ISyncAnalytics
	{
		void LogEvent(ProgressLogData eventData);
		void LogPageLeft(string page, System.Collections.Generic.List<string> changes);
		void LogPageView(string page);
		void LogProfileSave(Settings.Current.SyncSettings settings, System.Collections.Generic.List<string> changes);
		void LogSync(Settings.Current.SyncSettings settings, int successful, int failed, System.Collections.Generic.List<string> domains);
		void SetCurrentSettings(Settings.Current.SyncSettings settings);
	}

	public interface ISyncLogger
	{
		void Log(string message, ESyncLogLevel level);
		void LogError(string message, Exception e, ESyncLogLevel level);
	}

	public interface ISyncProgress : IProgress<double>
	{
		/// <summary>
		/// In SyncProgress this is false once canceled or after any fatal error; ProgressSteps
		/// checks it before each step.
		/// </summary>
		bool CanContinue { get; }
		bool HasFatalError { get; }
		bool IsCanceled { get; }

		/// <summary>
		/// Default parameter values come from the static type at the call site, so details is
		/// optional only when called through this interface, while SyncProgress's own ReportError
		/// requires it.
		/// </summary>
		ProgressErrorLogData ReportError(string error, bool fatal, EEventId eventId, string details = null);

		ProgressResourceErrorLogData ReportResourceError(string error, bool fatal, bool isBlockingResource, EEventId eventId, string details = null);

		/// <summary>
		/// A null value reports a status without moving progress.
		/// </summary>
		ProgressLogData ReportStatus(string status, EEventId eventId = EEventId.Unknown, double? value = null);
	}
}
