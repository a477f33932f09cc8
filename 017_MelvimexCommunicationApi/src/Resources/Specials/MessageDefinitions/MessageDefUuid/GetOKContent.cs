/*
 * Carries the 200 OK body of a message definition lookup. The JSON fields formDefinition, id and
 * name map onto properties, and Validate passes each one through its own static validator.
 */
namespace Melvimex.Communication.Api.Resources.Specials.MessageDefinitions.MessageDefUuid
{
    /// <summary>
    /// OK
    /// </summary>
    public class GetOKContent: Melvimex.Communication.Api.Base.ResponseContent
    {
        #region Properties

        [Newtonsoft.Json.JsonPropertyAttribute("formDefinition")]
        public Melvimex.Communication.Api.Models.EntityFormDefinition FormDefinition { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("id")]
        public string Id { get; set; }
        
        /// <summary>
        /// The name of the message definition.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("name")]
        public string Name { get; set; }

        #endregion // Properties

        #region Supporting functions

        /// <summary>
        /// Validate Content
        /// </summary>
        public bool Validate()
        {
            // && short-circuits, so checks run in the order FormDefinition, Id, Name and stop at
            // the first failure. For example, a failing Id means Name is never checked.
            return FormDefinition_Validator.Validate(FormDefinition) 
                && Id_Validator.Validate(Id) 
                && Name_Validator.Validate(Name);
        }

        #endregion // Supporting functions

        /// <summary>
        /// The validators are static and reassignable, so each one is shared by every instance, and
        /// replacing one changes validation for all of them.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorBase FormDefinition_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
        public static Melvimex.Communication.Api.Base.ValidatorString Id_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, true);
        public static Melvimex.Communication.Api.Base.ValidatorString Name_Validator = new Melvimex.Communication.Api.Base.ValidatorString(255, 1, null, true);
    }
}
