/*
 * Entry point for the message definitions branch. It holds the shared ApiClient and builds the
 * per-identifier child resource, but sends no requests itself.
 */
namespace Melvimex.Communication.Api.Resources.Specials.MessageDefinitions
{
    /// <summary>
    /// Type of MessageDefinitions Resource
    /// </summary>
    public class MessageDefinitionsResourceType
    {
        #region Private Members

        private readonly ApiClient proxy;

        #endregion // Private Members

        #region Properties

        #region Resources

        /// <summary>
        /// MessageDefUuid Resource
        /// </summary>
        public Melvimex.Communication.Api.Resources.Specials.MessageDefinitions.MessageDefUuid.MessageDefUuidResourceType MessageDefUuid { get; private set; }

        #endregion // Resources

        #endregion // Properties

        #region Construction/destruction/initialization

        /// <summary>
        /// Constructor
        /// </summary>
        internal MessageDefinitionsResourceType(ApiClient proxy)
        {
            this.proxy = proxy;

            // Built once here with the same ApiClient. The setter is private, so callers reach
            // this one child instance.
            this.MessageDefUuid = new Melvimex.Communication.Api.Resources.Specials.MessageDefinitions.MessageDefUuid.MessageDefUuidResourceType(proxy);
        }

        #endregion // Construction/destruction/initialization

        #region Resource functions

        /// <summary>
        /// Get-url for the MessageDefinitions Resource
        /// </summary>
        public string Url
        {
            get
            {
                // Template only; child resources use their own full path literals, so this value
                // does not feed their requests.
                return "specials/message_definitions";
            }
        }

        #endregion // Resource functions
    }
}
