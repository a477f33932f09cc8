#pragma warning disable 1591
namespace Melvimex.Analytics.Models.Com.Melvimex.Client {
	
	/// <summary>
	/// Event sent when a synch run has finished.
	/// Schema Id: com.melvimex.client/synctool_sync_ran/jsonschema/1-0-0
	/// </summary>
	public class SynctoolSyncRan {
	    /// <summary>
	    /// Both flags default to false, so an unset run reads as manual and unsuccessful.
	    /// </summary>
	    [Newtonsoft.Json.JsonProperty(PropertyName="is_automatic_sync")]
	    [System.ComponentModel.DataAnnotations.Display(Name="IsAutomaticSync",Description="Is true if the Synctool is ran in silent mode, without admin interaction.")]
	    public bool IsAutomaticSync ;
	    [System.ComponentModel.DataAnnotations.Display(Name="IsSuccessful",Description="Is true if the synchronization did not end with a fatal error, but some sync actions might have failed.")]
	    [Newtonsoft.Json.JsonProperty(PropertyName="is_successful")]
	    public bool IsSuccessful ;
	    /// <summary>
	    /// Only meaningful when IsSuccessful is false. It stays null otherwise unless set.
	    /// </summary>
	    [System.ComponentModel.DataAnnotations.Display(Name="ErrorCode",Description="The fatal error with which the sync failed.")]
	    [Newtonsoft.Json.JsonProperty(PropertyName="error_code")]
	    public string ErrorCode ;
	    /// <summary>
	    /// The two counts are independent. A successful run can still carry FailedSyncActions
	    /// greater than 0.
	    /// </summary>
	    [Newtonsoft.Json.JsonProperty(PropertyName="successful_sync_actions")]
	    [System.ComponentModel.DataAnnotations.Display(Name="SuccessfulSyncActions",Description="Number of sync actions that succeeded.")]
	    public int SuccessfulSyncActions ;
	    [System.ComponentModel.DataAnnotations.Display(Name="FailedSyncActions",Description="Number of sync actions that failed.")]
	    [Newtonsoft.Json.JsonProperty(PropertyName="failed_sync_actions")]
	    public int FailedSyncActions ;
	    /// <summary>
	    /// Gets the Id of the Schema associated with this event.
	    /// </summary>
	    public virtual string GetSchema() {
	        // Returned as a fixed string. It must track the schema version the pipeline validates
	        // against.
	        return "iglu:com.melvimex.client/synctool_sync_ran/jsonschema/1-0-0";
	    }
	}

	/// <summary>
	/// The synctool sync event schema.
	/// Schema Id: com.melvimex.client/synctool_sync_event/jsonschema/1-0-0
	/// </summary>
	public class SynctoolSyncEvent {
	    [System.ComponentModel.DataAnnotations.Display(Name="EventName",Description="The name of the sync event.")]
	    [Newtonsoft.Json.JsonProperty(PropertyName="event_name")]
	    public string EventName ;
	    [System.ComponentModel.DataAnnotations.Display(Name="IsFatalError",Description="Indicates whether the event was a fatal error")]
	    [Newtonsoft.Json.JsonProperty(PropertyName="is_fatal_error")]
	    public bool IsFatalError ;
	    /// <summary>
	    /// Gets the Id of the Schema associated with this event.
	    /// </summary>
	    public virtual string GetSchema() {
	        return "iglu:com.melvimex.client/synctool_sync_event/jsonschema/1-0-0";
	    }
	}

	/// <summary>
	/// The synctool profile setting context schema.
	/// Schema Id: com.melvimex.client/synctool_profile_setting_context/jsonschema/1-0-0
	/// </summary>
	public class SynctoolProfileSettingContext : Snowplow.Tracker.Models.Contexts.IContext {
	    [System.ComponentModel.DataAnnotations.Display(Name="SettingName",Description="The name of the profile setting that has changed.")]
	    [Newtonsoft.Json.JsonProperty(PropertyName="setting_name")]
	    public string SettingName ;
	    /// <summary>
	    /// The context's json.
	    /// </summary>
	    public virtual Snowplow.Tracker.Models.SelfDescribingJson GetJson() {
	        var schema_uri = "iglu:com.melvimex.client/synctool_profile_setting_context/jsonschema/1-0-0";
	        // The same schema URI must appear in GetSchema below. Changing the version in only one
	        // place makes the two disagree.
	        var json = new Snowplow.Tracker.Models.SelfDescribingJson(schema_uri, this);
	        return json;
	    }
	    /// <summary>
	    /// Gets the context's data.
	    /// </summary>
	    public virtual System.Collections.Generic.Dictionary<string, object> GetData() {
	        var dict = new System.Collections.Generic.Dictionary<string, object>();
	        // GetFields() returns only public fields, so each public field becomes one entry keyed
	        // by its C# name (for example "SettingName", not "setting_name"). Adding a public
	        // field adds a key here, and the nested enum types are not fields, so they never
	        // appear.
	        var fieldInfos = GetType().GetFields();
	        foreach(var fieldInfo in fieldInfos)
	        {
	            // Values go in as they are, so an unset string is stored as a null entry, not left
	            // out.
	            dict.Add(fieldInfo.Name, fieldInfo.GetValue(this));
	        }
	        return dict;
	    }
	    /// <summary>
	    /// Gets the Id of the Schema associated with this event.
	    /// </summary>
	    public virtual string GetSchema() {
	        return "iglu:com.melvimex.client/synctool_profile_setting_context/jsonschema/1-0-0";
	    }
	}

	/// <summary>
	/// Event sent when a Synctool profile is newly created or saved after changes.
	/// Schema Id: com.melvimex.client/synctool_profile_saved/jsonschema/1-0-0
	/// </summary>
	public class SynctoolProfileSaved {
	    /// <summary>
	    /// Nullable, so a save with no known count can send null instead of 0.
	    /// </summary>
	    [System.ComponentModel.DataAnnotations.Display(Name="Changes",Description="Number of changes to the settings profile.")]
	    [Newtonsoft.Json.JsonProperty(PropertyName="changes")]
	    public int? Changes ;
	    /// <summary>
	    /// Gets the Id of the Schema associated with this event.
	    /// </summary>
	    public virtual string GetSchema() {
	        return "iglu:com.melvimex.client/synctool_profile_saved/jsonschema/1-0-0";
	    }
	}

	public class Sourcesitem {
	    /// <summary>
	    /// StringEnumConverter writes the member name, for example "EXCHANGE", not the integer 1.
	    /// Renaming a member changes the value sent.
	    /// </summary>
	    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	    public enum ESourceType{
	            /// <summary>
	    	/// The LDAP option.
	    	/// </summary>
	    	[System.ComponentModel.Description("LDAP")]
	    	LDAP,
	            /// <summary>
	    	/// The Exchange option.
	    	/// </summary>
	    	[System.ComponentModel.Description("EXCHANGE")]
	    	EXCHANGE,
	            /// <summary>
	    	/// Excel
	    	/// </summary>
	    	[System.ComponentModel.Description("EXCEL")]
	    	EXCEL
	        }
	    /// <summary>
	    /// Non-nullable, so an unset item reports LDAP, the first member.
	    /// </summary>
	    [Newtonsoft.Json.JsonProperty(PropertyName="source_type")]
	    [System.ComponentModel.DataAnnotations.Display(Name="SourceType",Description="The type of source.")]
	    public ESourceType SourceType ;
	    /// <summary>
	    /// Gets the Id of the Schema associated with this event.
	    /// </summary>
	    public virtual string GetSchema() {
	        // The schema name is written "SourcesItem" with a capital I, while the class is
	        // Sourcesitem. The URI is matched as written.
	        return "iglu:com.melvimex.client/SourcesItem/jsonschema/1-0-0";
	    }
	}

	/// <summary>
	/// The synctool profile context schema.
	/// Schema Id: com.melvimex.client/synctool_profile_context/jsonschema/1-0-0
	/// </summary>
	public class SynctoolProfileContext : Snowplow.Tracker.Models.Contexts.IContext {
	    [Newtonsoft.Json.JsonProperty(PropertyName="profile_uuid")]
	    [System.ComponentModel.DataAnnotations.Display(Name="ProfileUuid",Description="The unique identifier of a Synctool profile.")]
	    public string ProfileUuid ;
	    [System.ComponentModel.DataAnnotations.Display(Name="Sources",Description="A list of sources defined for this profile.")]
	    [Newtonsoft.Json.JsonProperty(PropertyName="sources")]
	    public System.Collections.Generic.List<Sourcesitem> Sources ;
	    /// <summary>
	    /// Members are written by name, so the list serializes as strings such as "CREATE_USER".
	    /// Renaming a member changes the emitted value.
	    /// </summary>
	    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	    public enum ESelectedSyncOptions{
	            /// <summary>
	    	/// The CREATE_USER option.
	    	/// </summary>
	    	[System.ComponentModel.Description("CREATE_USER")]
	    	CREATE_USER,
	            /// <summary>
	    	/// The CREATE_GROUP option.
	    	/// </summary>
	    	[System.ComponentModel.Description("CREATE_GROUP")]
	    	CREATE_GROUP,
	            /// <summary>
	    	/// The UPDATE_USER option.
	    	/// </summary>
	    	[System.ComponentModel.Description("UPDATE_USER")]
	    	UPDATE_USER,
	            /// <summary>
	    	/// The UPDATE_GROUP option.
	    	/// </summary>
	    	[System.ComponentModel.Description("UPDATE_GROUP")]
	    	UPDATE_GROUP,
	            /// <summary>
	    	/// The DISABLE_USER option.
	    	/// </summary>
	    	[System.ComponentModel.Description("DISABLE_USER")]
	    	DISABLE_USER,
	            /// <summary>
	    	/// The DISABLE_GROUP option.
	    	/// </summary>
	    	[System.ComponentModel.Description("DISABLE_GROUP")]
	    	DISABLE_GROUP,
	            /// <summary>
	    	/// The REMOVE_USER option.
	    	/// </summary>
	    	[System.ComponentModel.Description("REMOVE_USER")]
	    	REMOVE_USER,
	            /// <summary>
	    	/// The REMOVE_GROUP option.
	    	/// </summary>
	    	[System.ComponentModel.Description("REMOVE_GROUP")]
	    	REMOVE_GROUP,
	            /// <summary>
	    	/// ONLY_REMOVE_MISSING
	    	/// </summary>
	    	[System.ComponentModel.Description("ONLY_REMOVE_MISSING")]
	    	ONLY_REMOVE_MISSING,
	            /// <summary>
	    	/// UPDATE_USER_SECRETS
	    	/// </summary>
	    	[System.ComponentModel.Description("UPDATE_USER_SECRETS")]
	    	UPDATE_USER_SECRETS
	        }
	    /// <summary>
	    /// A null list and an empty list are different payloads: a null list is written as null and
	    /// an empty list as [].
	    /// </summary>
	    [Newtonsoft.Json.JsonProperty(PropertyName="selected_sync_options")]
	    [System.ComponentModel.DataAnnotations.Display(Name="SelectedSyncOptions",Description="A list of synchronization options that are selected for this profile.")]
	    public System.Collections.Generic.List<ESelectedSyncOptions> SelectedSyncOptions ;
	    /// <summary>
	    /// The context's json.
	    /// </summary>
	    public virtual Snowplow.Tracker.Models.SelfDescribingJson GetJson() {
	        var schema_uri = "iglu:com.melvimex.client/synctool_profile_context/jsonschema/1-0-0";
	        // The object itself is the payload, so the JsonProperty names and StringEnumConverter
	        // on its members decide the JSON keys and enum text.
	        var json = new Snowplow.Tracker.Models.SelfDescribingJson(schema_uri, this);
	        return json;
	    }
	    /// <summary>
	    /// Gets the context's data.
	    /// </summary>
	    public virtual System.Collections.Generic.Dictionary<string, object> GetData() {
	        var dict = new System.Collections.Generic.Dictionary<string, object>();
	        // The keys are C# field names such as "ProfileUuid" and "Sources", so they differ from
	        // the snake_case JsonProperty names used when this object is serialized by
	        // Newtonsoft.Json.
	        var fieldInfos = GetType().GetFields();
	        foreach(var fieldInfo in fieldInfos)
	        {
	            // Sources and SelectedSyncOptions are stored as the list references themselves, or
	            // null when unset.
	            dict.Add(fieldInfo.Name, fieldInfo.GetValue(this));
	        }
	        return dict;
	    }
	    /// <summary>
	    /// Gets the Id of the Schema associated with this event.
	    /// </summary>
	    public virtual string GetSchema() {
	        return "iglu:com.melvimex.client/synctool_profile_context/jsonschema/1-0-0";
	    }
	}

	/// <summary>
	/// The synctool page view schema.
	/// Schema Id: com.melvimex.client/synctool_page_view/jsonschema/1-0-0
	/// </summary>
	public class SynctoolPageView {
	    [System.ComponentModel.DataAnnotations.Display(Name="PageName",Description="The name of the viewed page.")]
	    [Newtonsoft.Json.JsonProperty(PropertyName="page_name")]
	    public string PageName ;
	    /// <summary>
	    /// Gets the Id of the Schema associated with this event.
	    /// </summary>
	    public virtual string GetSchema() {
	        return "iglu:com.melvimex.client/synctool_page_view/jsonschema/1-0-0";
	    }
	}

	/// <summary>
	/// The synctool page left schema.
	/// Schema Id: com.melvimex.client/synctool_page_left/jsonschema/1-0-0
	/// </summary>
	public class SynctoolPageLeft {
	    [System.ComponentModel.DataAnnotations.Display(Name="PageName",Description="The name of the page that was left.")]
	    [Newtonsoft.Json.JsonProperty(PropertyName="page_name")]
	    public string PageName ;
	    /// <summary>
	    /// Gets the Id of the Schema associated with this event.
	    /// </summary>
	    public virtual string GetSchema() {
	        return "iglu:com.melvimex.client/synctool_page_left/jsonschema/1-0-0";
	    }
	}

	/// <summary>
	/// The synctool instance context schema.
	/// Schema Id: com.melvimex.client/synctool_instance_context/jsonschema/1-0-0
	/// </summary>
	public class SynctoolInstanceContext : Snowplow.Tracker.Models.Contexts.IContext {
	    [Newtonsoft.Json.JsonProperty(PropertyName="synctool_instance_id")]
	    [System.ComponentModel.DataAnnotations.Display(Name="SynctoolInstanceId",Description="The ID set for the synctool instance. This ID is generated on first use and is stored in the user's app data folder and therefore is machine and user specific. ")]
	    public string SynctoolInstanceId ;
	    /// <summary>
	    /// The context's json.
	    /// </summary>
	    public virtual Snowplow.Tracker.Models.SelfDescribingJson GetJson() {
	        var schema_uri = "iglu:com.melvimex.client/synctool_instance_context/jsonschema/1-0-0";
	        var json = new Snowplow.Tracker.Models.SelfDescribingJson(schema_uri, this);
	        return json;
	    }
	    /// <summary>
	    /// Gets the context's data.
	    /// </summary>
	    public virtual System.Collections.Generic.Dictionary<string, object> GetData() {
	        var dict = new System.Collections.Generic.Dictionary<string, object>();
	        // This holds a single public field, so the dictionary has exactly one key,
	        // "SynctoolInstanceId".
	        var fieldInfos = GetType().GetFields();
	        foreach(var fieldInfo in fieldInfos)
	        {
	            dict.Add(fieldInfo.Name, fieldInfo.GetValue(this));
	        }
	        return dict;
	    }
	    /// <summary>
	    /// Gets the Id of the Schema associated with this event.
	    /// </summary>
	    public virtual string GetSchema() {
	        return "iglu:com.melvimex.client/synctool_instance_context/jsonschema/1-0-0";
	    }
	}

	/// <summary>
	/// Sent when the user switches Melvimex on or off.
	/// Schema Id: com.melvimex.client/secure_send_changed/jsonschema/1-0-1
	/// </summary>
	public class SecureSendChanged {
	    [System.ComponentModel.DataAnnotations.Display(Name="SecureSendEnabled",Description="Is true if Melvimex was switched on and false if it was switched off.")]
	    [Newtonsoft.Json.JsonProperty(PropertyName="secure_send_enabled")]
	    public bool SecureSendEnabled ;
	    /// <summary>
	    /// Gets the Id of the Schema associated with this event.
	    /// </summary>
	    public virtual string GetSchema() {
	        // Version 1-0-1, unlike most schemas here at 1-0-0.
	        return "iglu:com.melvimex.client/secure_send_changed/jsonschema/1-0-1";
	    }
	}

	/// <summary>
	/// Recipients are the individual addresses specified in one or more recipient
	/// fields. In order to 'know' what features the receiver supports we set up some
	/// context.
	/// Schema Id: com.melvimex.client/recipient_context/jsonschema/1-0-1
	/// </summary>
	public class RecipientContext : Snowplow.Tracker.Models.Contexts.IContext {
	    /// <summary>
	    /// Non-nullable, so a recipient whose type is never set reports TO, the first member.
	    /// </summary>
	    [Newtonsoft.Json.JsonProperty(PropertyName="recipient_type")]
	    [System.ComponentModel.DataAnnotations.Display(Name="RecipientType",Description="The recipient type such as `to`, `cc` or `bcc`.")]
	    public ERecipientType RecipientType ;
	    /// <summary>
	    /// Applied on the enum type, so every field of this type is written as text, for example
	    /// "BCC" rather than 2.
	    /// </summary>
	    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	    public enum ERecipientType{
	            /// <summary>
	    	/// To
	    	/// </summary>
	    	[System.ComponentModel.Description("TO")]
	    	TO,
	            /// <summary>
	    	/// CC
	    	/// </summary>
	    	[System.ComponentModel.Description("CC")]
	    	CC,
	            /// <summary>
	    	/// BCC
	    	/// </summary>
	    	[System.ComponentModel.Description("BCC")]
	    	BCC
	        }
	    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	    public enum EAccessRightType{
	            /// <summary>
	    	/// EMAIL
	    	/// </summary>
	    	[System.ComponentModel.Description("EMAIL")]
	    	EMAIL,
	            /// <summary>
	    	/// GENERATED_CODE
	    	/// </summary>
	    	[System.ComponentModel.Description("GENERATED_CODE")]
	    	GENERATED_CODE,
	            /// <summary>
	    	/// ORGANIZATION_ACCESS_CODE
	    	/// </summary>
	    	[System.ComponentModel.Description("ORGANIZATION_ACCESS_CODE")]
	    	ORGANIZATION_ACCESS_CODE,
	            /// <summary>
	    	/// PASSWORD
	    	/// </summary>
	    	[System.ComponentModel.Description("PASSWORD")]
	    	PASSWORD,
	            /// <summary>
	    	/// SMS
	    	/// </summary>
	    	[System.ComponentModel.Description("SMS")]
	    	SMS,
	            /// <summary>
	    	/// MELVIMEX
	    	/// </summary>
	    	[System.ComponentModel.Description("MELVIMEX")]
	    	MELVIMEX
	        }
	    /// <summary>
	    /// Nullable, so "no access right" can be expressed as null. It is never forced to EMAIL,
	    /// the first member.
	    /// </summary>
	    [Newtonsoft.Json.JsonProperty(PropertyName="access_right_type")]
	    [System.ComponentModel.DataAnnotations.Display(Name="AccessRightType",Description="The access right set up for the recipient.")]
	    public EAccessRightType? AccessRightType ;
	    /// <summary>
	    /// The context's json.
	    /// </summary>
	    public virtual Snowplow.Tracker.Models.SelfDescribingJson GetJson() {
	        var schema_uri = "iglu:com.melvimex.client/recipient_context/jsonschema/1-0-1";
	        // Version 1-0-1, which must match the string returned by GetSchema.
	        var json = new Snowplow.Tracker.Models.SelfDescribingJson(schema_uri, this);
	        return json;
	    }
	    /// <summary>
	    /// Gets the context's data.
	    /// </summary>
	    public virtual System.Collections.Generic.Dictionary<string, object> GetData() {
	        var dict = new System.Collections.Generic.Dictionary<string, object>();
	        // RecipientType and AccessRightType are the only public fields. The two enum
	        // declarations are nested types, so they add no entries.
	        var fieldInfos = GetType().GetFields();
	        foreach(var fieldInfo in fieldInfos)
	        {
	            dict.Add(fieldInfo.Name, fieldInfo.GetValue(this));
	        }
	        return dict;
	    }
	    /// <summary>
	    /// Gets the Id of the Schema associated with this event.
	    /// </summary>
	    public virtual string GetSchema() {
	        return "iglu:com.melvimex.client/recipient_context/jsonschema/1-0-1";
	    }
	}

	/// <summary>
	/// Event tracked when panel (including dialog) status is changed
	/// Schema Id: com.melvimex.client/panel_status_changed/jsonschema/1-0-0
	/// </summary>
	public class PanelStatusChanged {
	    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	    public enum EPanelStatus{
	            /// <summary>
	    	/// OPENED
	    	/// </summary>
	    	[System.ComponentModel.Description("OPENED")]
	    	OPENED,
	            /// <summary>
	    	/// CLOSED
	    	/// </summary>
	    	[System.ComponentModel.Description("CLOSED")]
	    	CLOSED
	        }
	    [System.ComponentModel.DataAnnotations.Display(Name="PanelId",Description="An identifier for the panel. It is unique.")]
	    [Newtonsoft.Json.JsonProperty(PropertyName="panel_id")]
	    public string PanelId ;
	    [System.ComponentModel.DataAnnotations.Display(Name="PanelName",Description="A name of the panel. Preferably human-readable.")]
	    [Newtonsoft.Json.JsonProperty(PropertyName="panel_name")]
	    public string PanelName ;
	    /// <summary>
	    /// Non-nullable, so an unset status reports OPENED, the first member.
	    /// </summary>
	    [Newtonsoft.Json.JsonProperty(PropertyName="panel_status")]
	    [System.ComponentModel.DataAnnotations.Display(Name="PanelStatus",Description="Status of the panel.")]
	    public EPanelStatus PanelStatus ;
	    [Newtonsoft.Json.JsonProperty(PropertyName="parent_screen_id")]
	    [System.ComponentModel.DataAnnotations.Display(Name="ParentScreenId",Description="An identifier of the previous screen - before panel appeared.")]
	    public string ParentScreenId ;
	    /// <summary>
	    /// Gets the Id of the Schema associated with this event.
	    /// </summary>
	    public virtual string GetSchema() {
	        return "iglu:com.melvimex.client/panel_status_changed/jsonschema/1-0-0";
	    }
	}

	/// <summary>
	/// Event tracked when user interacts with a button in Drive or Websystem.
	/// Schema Id: com.melvimex.client/button_clicked/jsonschema/1-0-0
	/// </summary>
	public class ButtonClicked {
	    [Newtonsoft.Json.JsonProperty(PropertyName="button_id")]
	    [System.ComponentModel.DataAnnotations.Display(Name="ButtonId",Description="An identifier for the button that was clicked. It is unique.")]
	    public string ButtonId ;
	    [System.ComponentModel.DataAnnotations.Display(Name="ButtonName",Description="An action performed by button, e.g. reply, reply-all, save-draft. Preferably human-readable.")]
	    [Newtonsoft.Json.JsonProperty(PropertyName="button_name")]
	    public string ButtonName ;
	    /// <summary>
	    /// Gets the Id of the Schema associated with this event.
	    /// </summary>
	    public virtual string GetSchema() {
	        return "iglu:com.melvimex.client/button_clicked/jsonschema/1-0-0";
	    }
	}

	/// <summary>
	/// The business rule violation context schema.
	/// Schema Id: com.melvimex.client/business_rule_violation_context/jsonschema/1-1-0
	/// </summary>
	public class BusinessRuleViolationContext : Snowplow.Tracker.Models.Contexts.IContext {
	    [Newtonsoft.Json.JsonProperty(PropertyName="business_rule_id")]
	    [System.ComponentModel.DataAnnotations.Display(Name="BusinessRuleId",Description="The ID of the business rule that is violated, e.g. `attachments:ssn`.")]
	    public string BusinessRuleId ;
	    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	    public enum EBusinessRuleType{
	            /// <summary>
	    	/// The CLIENT option.
	    	/// </summary>
	    	[System.ComponentModel.Description("CLIENT")]
	    	CLIENT,
	            /// <summary>
	    	/// The SERVER option.
	    	/// </summary>
	    	[System.ComponentModel.Description("SERVER")]
	    	SERVER
	        }
	    /// <summary>
	    /// Non-nullable, so it defaults to CLIENT when not assigned.
	    /// </summary>
	    [Newtonsoft.Json.JsonProperty(PropertyName="business_rule_type")]
	    [System.ComponentModel.DataAnnotations.Display(Name="BusinessRuleType",Description="Whether or not the business rule originates from the client or the server.")]
	    public EBusinessRuleType BusinessRuleType ;
	    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	    public enum EViolationLevel{
	            /// <summary>
	    	/// The ERROR option.
	    	/// </summary>
	    	[System.ComponentModel.Description("ERROR")]
	    	ERROR,
	            /// <summary>
	    	/// The WARNING option.
	    	/// </summary>
	    	[System.ComponentModel.Description("WARNING")]
	    	WARNING,
	            /// <summary>
	    	/// The SUGGESTION option.
	    	/// </summary>
	    	[System.ComponentModel.Description("SUGGESTION")]
	    	SUGGESTION
	        }
	    /// <summary>
	    /// Non-nullable, so it defaults to ERROR, the first member, when not assigned.
	    /// </summary>
	    [Newtonsoft.Json.JsonProperty(PropertyName="violation_level")]
	    [System.ComponentModel.DataAnnotations.Display(Name="ViolationLevel",Description="Determines how the violation is shown in the UI.")]
	    public EViolationLevel ViolationLevel ;
	    [Newtonsoft.Json.JsonProperty(PropertyName="blocking")]
	    [System.ComponentModel.DataAnnotations.Display(Name="Blocking",Description="Whether or not the business rule violation will block message sending.")]
	    public bool Blocking ;
	    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	    public enum EViolationStatus{
	            /// <summary>
	    	/// OPEN option
	    	/// </summary>
	    	[System.ComponentModel.Description("OPEN")]
	    	OPEN,
	            /// <summary>
	    	/// HANDLED option
	    	/// </summary>
	    	[System.ComponentModel.Description("HANDLED")]
	    	HANDLED
	        }
	    /// <summary>
	    /// Defaults to OPEN when not assigned.
	    /// </summary>
	    [Newtonsoft.Json.JsonProperty(PropertyName="violation_status")]
	    [System.ComponentModel.DataAnnotations.Display(Name="ViolationStatus",Description="Open = warning showing, handled = warning no longer showing.")]
	    public EViolationStatus ViolationStatus ;
	    /// <summary>
	    /// Members serialize by name, so inserting a member shifts only the integer values, not the
	    /// emitted text. Code that stores or casts the integer still depends on the order.
	    /// </summary>
	    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	    public enum EViolationType{
	            /// <summary>
	    	/// ACCESS_RIGHTS
	    	/// </summary>
	    	[System.ComponentModel.Description("ACCESS_RIGHTS")]
	    	ACCESS_RIGHTS,
	            /// <summary>
	    	/// BCC_RECIPIENTS
	    	/// </summary>
	    	[System.ComponentModel.Description("BCC_RECIPIENTS")]
	    	BCC_RECIPIENTS,
	            /// <summary>
	    	/// FILES_TO_RECIPIENTS
	    	/// </summary>
	    	[System.ComponentModel.Description("FILES_TO_RECIPIENTS")]
	    	FILES_TO_RECIPIENTS,
	            /// <summary>
	    	/// FILES
	    	/// </summary>
	    	[System.ComponentModel.Description("FILES")]
	    	FILES,
	            /// <summary>
	    	/// TO_RECIPIENTS
	    	/// </summary>
	    	[System.ComponentModel.Description("TO_RECIPIENTS")]
	    	TO_RECIPIENTS,
	            /// <summary>
	    	/// UNSECURED_RECIPIENTS
	    	/// </summary>
	    	[System.ComponentModel.Description("UNSECURED_RECIPIENTS")]
	    	UNSECURED_RECIPIENTS,
	            /// <summary>
	    	/// WITH_TRANSPORT
	    	/// </summary>
	    	[System.ComponentModel.Description("WITH_TRANSPORT")]
	    	WITH_TRANSPORT,
	            /// <summary>
	    	/// TRUSTED_RECIPIENTS
	    	/// </summary>
	    	[System.ComponentModel.Description("TRUSTED_RECIPIENTS")]
	    	TRUSTED_RECIPIENTS
	        }
	    /// <summary>
	    /// Nullable because the description limits it to server-side violations. Client rules can
	    /// leave it null.
	    /// </summary>
	    [Newtonsoft.Json.JsonProperty(PropertyName="violation_type")]
	    [System.ComponentModel.DataAnnotations.Display(Name="ViolationType",Description="Determines the possible ways to resolve the violation. Only for server-side violations.")]
	    public EViolationType? ViolationType ;
	    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	    public enum EViolationCategory{
	            /// <summary>
	    	/// HUMAN_ERROR
	    	/// </summary>
	    	[System.ComponentModel.Description("HUMAN_ERROR")]
	    	HUMAN_ERROR,
	            /// <summary>
	    	/// SECURITY_COMPLIANCE
	    	/// </summary>
	    	[System.ComponentModel.Description("SECURITY_COMPLIANCE")]
	    	SECURITY_COMPLIANCE
	        }
	    /// <summary>
	    /// Non-nullable, so it defaults to HUMAN_ERROR when not assigned.
	    /// </summary>
	    [Newtonsoft.Json.JsonProperty(PropertyName="violation_category")]
	    [System.ComponentModel.DataAnnotations.Display(Name="ViolationCategory",Description="The category of the violation.")]
	    public EViolationCategory ViolationCategory ;
	    /// <summary>
	    /// The context's json.
	    /// </summary>
	    public virtual Snowplow.Tracker.Models.SelfDescribingJson GetJson() {
	        // Version 1-1-0, which must match GetSchema below. Adding or removing a field here
	        // changes what the analytics pipeline receives under this version.
	        var schema_uri = "iglu:com.melvimex.client/business_rule_violation_context/jsonschema/1-1-0";
	        var json = new Snowplow.Tracker.Models.SelfDescribingJson(schema_uri, this);
	        return json;
	    }
	    /// <summary>
	    /// Gets the context's data.
	    /// </summary>
	    public virtual System.Collections.Generic.Dictionary<string, object> GetData() {
	        var dict = new System.Collections.Generic.Dictionary<string, object>();
	        // Six public fields give six entries. ViolationType may hold null, and the enum-typed
	        // fields hold boxed enum values rather than strings.
	        var fieldInfos = GetType().GetFields();
	        foreach(var fieldInfo in fieldInfos)
	        {
	            dict.Add(fieldInfo.Name, fieldInfo.GetValue(this));
	        }
	        return dict;
	    }
	    /// <summary>
	    /// Gets the Id of the Schema associated with this event.
	    /// </summary>
	    public virtual string GetSchema() {
	        return "iglu:com.melvimex.client/business_rule_violation_context/jsonschema/1-1-0";
	    }
	}

	/// <summary>
	/// Event stating that a business rule status is changed.
	/// Schema Id: com.melvimex.client/business_rule_violation_changed/jsonschema/1-0-0
	/// </summary>
	public class BusinessRuleViolationChanged {
	    [Newtonsoft.Json.JsonProperty(PropertyName="business_rule_id")]
	    [System.ComponentModel.DataAnnotations.Display(Name="BusinessRuleId",Description="The id of the business rule of which the violation has changed.")]
	    public string BusinessRuleId ;
	    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	    public enum EBusinessRuleType{
	            /// <summary>
	    	/// The CLIENT option.
	    	/// </summary>
	    	[System.ComponentModel.Description("CLIENT")]
	    	CLIENT,
	            /// <summary>
	    	/// The SERVER option.
	    	/// </summary>
	    	[System.ComponentModel.Description("SERVER")]
	    	SERVER
	        }
	    [Newtonsoft.Json.JsonProperty(PropertyName="business_rule_type")]
	    [System.ComponentModel.DataAnnotations.Display(Name="BusinessRuleType",Description="Whether or not the business rule originates from the client or the server.")]
	    public EBusinessRuleType BusinessRuleType ;
	    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	    public enum EViolationLevel{
	            /// <summary>
	    	/// The ERROR option.
	    	/// </summary>
	    	[System.ComponentModel.Description("ERROR")]
	    	ERROR,
	            /// <summary>
	    	/// The WARNING option.
	    	/// </summary>
	    	[System.ComponentModel.Description("WARNING")]
	    	WARNING,
	            /// <summary>
	    	/// The SUGGESTION option.
	    	/// </summary>
	    	[System.ComponentModel.Description("SUGGESTION")]
	    	SUGGESTION
	        }
	    [Newtonsoft.Json.JsonProperty(PropertyName="violation_level")]
	    [System.ComponentModel.DataAnnotations.Display(Name="ViolationLevel",Description="Determines how the violation is shown in the UI.")]
	    public EViolationLevel ViolationLevel ;
	    [Newtonsoft.Json.JsonProperty(PropertyName="blocking")]
	    [System.ComponentModel.DataAnnotations.Display(Name="Blocking",Description="Whether or not the business rule violation will block message sending.")]
	    public bool Blocking ;
	    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	    public enum EViolationChangeType{
	            /// <summary>
	    	/// TRIGGERED
	    	/// </summary>
	    	[System.ComponentModel.Description("TRIGGERED")]
	    	TRIGGERED,
	            /// <summary>
	    	/// UNTRIGGERED
	    	/// </summary>
	    	[System.ComponentModel.Description("UNTRIGGERED")]
	    	UNTRIGGERED,
	            /// <summary>
	    	/// RESOLVED
	    	/// </summary>
	    	[System.ComponentModel.Description("RESOLVED")]
	    	RESOLVED,
	            /// <summary>
	    	/// DISMISSED
	    	/// </summary>
	    	[System.ComponentModel.Description("DISMISSED")]
	    	DISMISSED,
	            /// <summary>
	    	/// AUTORESOLVED
	    	/// </summary>
	    	[System.ComponentModel.Description("AUTORESOLVED")]
	    	AUTORESOLVED
	        }
	    /// <summary>
	    /// Non-nullable, so it defaults to TRIGGERED, the first member, when not assigned.
	    /// </summary>
	    [Newtonsoft.Json.JsonProperty(PropertyName="violation_change_type")]
	    [System.ComponentModel.DataAnnotations.Display(Name="ViolationChangeType",Description="The type of change to the business rule. Triggered = newly violated, untriggered = no longer violated, resolved / autoresolved = recommended action taken, dismissed = still violated but warning suppressed.")]
	    public EViolationChangeType ViolationChangeType ;
	    /// <summary>
	    /// This enum has no BCC_RECIPIENTS, unlike the context's EViolationType, so the numeric
	    /// values differ from FILES_TO_RECIPIENTS onward (1 here, 2 there). Convert between the two
	    /// by name, never by integer cast.
	    /// </summary>
	    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	    public enum EViolationType{
	            /// <summary>
	    	/// ACCESS_RIGHTS
	    	/// </summary>
	    	[System.ComponentModel.Description("ACCESS_RIGHTS")]
	    	ACCESS_RIGHTS,
	            /// <summary>
	    	/// FILES_TO_RECIPIENTS
	    	/// </summary>
	    	[System.ComponentModel.Description("FILES_TO_RECIPIENTS")]
	    	FILES_TO_RECIPIENTS,
	            /// <summary>
	    	/// FILES
	    	/// </summary>
	    	[System.ComponentModel.Description("FILES")]
	    	FILES,
	            /// <summary>
	    	/// TO_RECIPIENTS
	    	/// </summary>
	    	[System.ComponentModel.Description("TO_RECIPIENTS")]
	    	TO_RECIPIENTS,
	            /// <summary>
	    	/// UNSECURED_RECIPIENTS
	    	/// </summary>
	    	[System.ComponentModel.Description("UNSECURED_RECIPIENTS")]
	    	UNSECURED_RECIPIENTS,
	            /// <summary>
	    	/// WITH_TRANSPORT
	    	/// </summary>
	    	[System.ComponentModel.Description("WITH_TRANSPORT")]
	    	WITH_TRANSPORT,
	            /// <summary>
	    	/// TRUSTED_RECIPIENTS
	    	/// </summary>
	    	[System.ComponentModel.Description("TRUSTED_RECIPIENTS")]
	    	TRUSTED_RECIPIENTS
	        }
	    /// <summary>
	    /// Nullable, so it stays null for client-originated rules.
	    /// </summary>
	    [Newtonsoft.Json.JsonProperty(PropertyName="violation_type")]
	    [System.ComponentModel.DataAnnotations.Display(Name="ViolationType",Description="Determines the possible ways to resolve the violation. Only for server-originated violations.")]
	    public EViolationType? ViolationType ;
	    /// <summary>
	    /// Gets the Id of the Schema associated with this event.
	    /// </summary>
	    public virtual string GetSchema() {
	        return "iglu:com.melvimex.client/business_rule_violation_changed/jsonschema/1-0-0";
	    }
	}

	/// <summary>
	/// The apikey context schema.
	/// Schema Id: com.melvimex.client/api_key_context/jsonschema/1-0-0
	/// </summary>
	public class ApiKeyContext : Snowplow.Tracker.Models.Contexts.IContext {
	    [Newtonsoft.Json.JsonProperty(PropertyName="api_key_hash")]
	    [System.ComponentModel.DataAnnotations.Display(Name="ApiKeyHash",Description="The hash of the API key used.")]
	    public string ApiKeyHash ;
	    /// <summary>
	    /// The context's json.
	    /// </summary>
	    public virtual Snowplow.Tracker.Models.SelfDescribingJson GetJson() {
	        var schema_uri = "iglu:com.melvimex.client/api_key_context/jsonschema/1-0-0";
	        var json = new Snowplow.Tracker.Models.SelfDescribingJson(schema_uri, this);
	        return json;
	    }
	    /// <summary>
	    /// Gets the context's data.
	    /// </summary>
	    public virtual System.Collections.Generic.Dictionary<string, object> GetData() {
	        var dict = new System.Collections.Generic.Dictionary<string, object>();
	        // A single public field gives a single key, "ApiKeyHash".
	        var fieldInfos = GetType().GetFields();
	        foreach(var fieldInfo in fieldInfos)
	        {
	            dict.Add(fieldInfo.Name, fieldInfo.GetValue(this));
	        }
	        return dict;
	    }
	    /// <summary>
	    /// Gets the Id of the Schema associated with this event.
	    /// </summary>
	    public virtual string GetSchema() {
	        return "iglu:com.melvimex.client/api_key_context/jsonschema/1-0-0";
	    }
	}

	/// <summary>
	/// Event containing context as sent to a ScreenViewed event.
	/// </summary>
	public class ContextZofpScreenViewed {
	    /// <summary>
	    /// These members have no GetSchema and are not contexts themselves. Each member is one
	    /// context, and a null member means that context is absent.
	    /// </summary>
	    [System.ComponentModel.DataAnnotations.Display(Name="ConversationContext")]
	    [Newtonsoft.Json.JsonProperty(PropertyName="conversation_context")]
	    public ConversationContext ConversationContext ;
	    [System.ComponentModel.DataAnnotations.Display(Name="DelegationContext")]
	    [Newtonsoft.Json.JsonProperty(PropertyName="delegation_context")]
	    public DelegationContext DelegationContext ;
	    [Newtonsoft.Json.JsonProperty(PropertyName="zofp_draft_context")]
	    [System.ComponentModel.DataAnnotations.Display(Name="ZofpDraftContext")]
	    public ZofpDraftContext ZofpDraftContextClient ;
	    [System.ComponentModel.DataAnnotations.Display(Name="ZofpInstanceContext")]
	    [Newtonsoft.Json.JsonProperty(PropertyName="zofp_instance_context")]
	    public ZofpInstanceContext ZofpInstanceContextClient ;
	}

	/// <summary>
	/// Event containing server context as sent to an ExternalActionTriggered event.
	/// </summary>
	public class ContextZofpExternalActionTriggered {
	    /// <summary>
	    /// Same set as ContextZofpScreenViewed plus the screen context.
	    /// </summary>
	    [Newtonsoft.Json.JsonProperty(PropertyName="zofp_screen_context")]
	    [System.ComponentModel.DataAnnotations.Display(Name="ZofpScreenContext")]
	    public ZofpScreenContext ZofpScreenContextClient ;
	    [Newtonsoft.Json.JsonProperty(PropertyName="conversation_context")]
	    [System.ComponentModel.DataAnnotations.Display(Name="ConversationContext")]
	    public ConversationContext ConversationContext ;
	    [System.ComponentModel.DataAnnotations.Display(Name="DelegationContext")]
	    [Newtonsoft.Json.JsonProperty(PropertyName="delegation_context")]
	    public DelegationContext DelegationContext ;
	    [System.ComponentModel.DataAnnotations.Display(Name="ZofpDraftContext")]
	    [Newtonsoft.Json.JsonProperty(PropertyName="zofp_draft_context")]
	    public ZofpDraftContext ZofpDraftContextClient ;
	    [Newtonsoft.Json.JsonProperty(PropertyName="zofp_instance_context")]
	    [System.ComponentModel.DataAnnotations.Display(Name="ZofpInstanceContext")]
	    public ZofpInstanceContext ZofpInstanceContextClient ;
	}

	/// <summary>
	/// Event containing context.
	/// Schema Id: com.melvimex.client/synctool_sync_ran/jsonschema/1-0-0
	/// </summary>
	public class ContextSynctoolSyncRan {
	    /// <summary>
	    /// A list, so several domain contexts can be attached to one run, while each other context
	    /// is single.
	    /// </summary>
	    [System.ComponentModel.DataAnnotations.Display(Name="DomainContext")]
	    [Newtonsoft.Json.JsonProperty(PropertyName="domain_context")]
	    public System.Collections.Generic.List<DomainContext> DomainContext ;
	    [System.ComponentModel.DataAnnotations.Display(Name="ApiKeyContext")]
	    [Newtonsoft.Json.JsonProperty(PropertyName="api_key_context")]
	    public ApiKeyContext ApiKeyContextClient ;
	    [Newtonsoft.Json.JsonProperty(PropertyName="synctool_instance_context")]
	    [System.ComponentModel.DataAnnotations.Display(Name="SynctoolInstanceContext")]
	    public SynctoolInstanceContext SynctoolInstanceContextClient ;
	    [System.ComponentModel.DataAnnotations.Display(Name="SynctoolProfileContext")]
	    [Newtonsoft.Json.JsonProperty(PropertyName="synctool_profile_context")]
	    public SynctoolProfileContext SynctoolProfileContextClient ;
	}

	/// <summary>
	/// Event containing context.
	/// Schema Id: com.melvimex.client/synctool_sync_event/jsonschema/1-0-0
	/// </summary>
	public class ContextSynctoolSyncEvent {
	    /// <summary>
	    /// Same as ContextSynctoolSyncRan without the domain context list.
	    /// </summary>
	    [Newtonsoft.Json.JsonProperty(PropertyName="api_key_context")]
	    [System.ComponentModel.DataAnnotations.Display(Name="ApiKeyContext")]
	    public ApiKeyContext ApiKeyContextClient ;
	    [System.ComponentModel.DataAnnotations.Display(Name="SynctoolInstanceContext")]
	    [Newtonsoft.Json.JsonProperty(PropertyName="synctool_instance_context")]
	    public SynctoolInstanceContext SynctoolInstanceContextClient ;
	    [Newtonsoft.Json.JsonProperty(PropertyName="synctool_profile_context")]
	    [System.ComponentModel.DataAnnotations.Display(Name="SynctoolProfileContext")]
	    public SynctoolProfileContext SynctoolProfileContextClient ;
	}
}
