/*
 * Models the JSON body of a successful fetch of one special: identifier, name and status, plus
 * optional flow initiations, description, additional info and theme. Each property is paired with
 * a static validator, and Validate chains only the Id, Name and Status checks with &&, so it stops
 * at the first failing one. The optional properties carry NullValueHandling.Ignore, so a JSON null
 * for them leaves the property unset, and a null value is left out when serialized.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Specials.SpecialByUuid
{
    public class GetOKContent : ResponseContent
    {
        ///<summary>
        ///Unique identifier
        ///</summary>
        [JsonProperty("id")]
        public string Id { get; set; }
        
        /// <summary>
        /// Id_Validator passes null for its first three arguments and true last. In this class that
        /// final true marks exactly the three properties without NullValueHandling.Ignore, and
        /// those three are the ones Validate checks.
        /// </summary>
        public static ValidatorString Id_Validator = new ValidatorString(
	                                                                                null,
	                                                                                null,
	                                                                                null,
	                                                                                true
	                                                                                );
        ///<summary>
        ///Flow initiation methods for the special to initiate secure messages
        ///</summary>
        [JsonProperty("flowInitiations", NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<EntityFlowInitiation> FlowInitiations { get; set; }
        
        /// <summary>
        /// Built like the list validator for specials, except that its last argument is false.
        /// Validate does not consult it, so a missing or empty flowInitiations array does not
        /// change the result.
        /// </summary>
        public static ValidatorArray FlowInitiations_Validator = new ValidatorArray(
	                                                                                null,
	                                                                                null,
	                                                                                false,
	                                                                                false
	                                                                                );
        ///<summary>
        ///Name of the special
        ///</summary>
        [JsonProperty("name")]
        public string Name { get; set; }
        
        /// <summary>
        /// Passes 255 and 1 where Id_Validator passes null, and is the second of the three checks
        /// in Validate.
        /// </summary>
        public static ValidatorString Name_Validator = new ValidatorString(
	                                                                                255,
	                                                                                1,
	                                                                                null,
	                                                                                true
	                                                                                );
        ///<summary>
        ///Exterior description of the special
        ///</summary>
        [JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }
        
        public static ValidatorString Description_Validator = new ValidatorString(
	                                                                                255,
	                                                                                1,
	                                                                                null,
	                                                                                false
	                                                                                );
        ///<summary>
        ///Additional information about the special
        ///</summary>
        [JsonProperty("additionalInfo", NullValueHandling = NullValueHandling.Ignore)]
        public string AdditionalInfo { get; set; }
        
        /// <summary>
        /// Uses 2550 where Name and Description use 255; like the other validators here that end in
        /// false, it is not part of Validate.
        /// </summary>
        public static ValidatorString AdditionalInfo_Validator = new ValidatorString(
	                                                                                2550,
	                                                                                1,
	                                                                                null,
	                                                                                false
	                                                                                );
        ///<summary>
        ///Select&lt;br/&gt;- ACTIVE&lt;br/&gt;- INACTIVE
        ///</summary>
        [JsonProperty("status")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public ESpecialUserStatusType Status { get; set; }
        
        /// <summary>
        /// Status is a non-nullable enum, so a body with no status key leaves it at the enum's
        /// default value rather than null when it reaches this validator.
        /// </summary>
        public static ValidatorBase Status_Validator = new ValidatorBase(true);
        ///<summary>
        ///Style theme to initiate the special in the Melvimex Packte productfamily
        ///</summary>
        [JsonProperty("theme", NullValueHandling = NullValueHandling.Ignore)]
        public string Theme { get; set; }
        
        /// <summary>
        /// Null for all three leading arguments and false last; Validate does not consult it.
        /// </summary>
        public static ValidatorString Theme_Validator = new ValidatorString(
	                                                                                null,
	                                                                                null,
	                                                                                null,
	                                                                                false
	                                                                                );
        
        public bool Validate()
        {
            // Short-circuit order is Id, then Name, then Status: if Id_Validator rejects the Id,
            // Name and Status are never evaluated.
            return Id_Validator.Validate(Id) && Name_Validator.Validate(Name) && Status_Validator.Validate(Status);
        }
    }
}
