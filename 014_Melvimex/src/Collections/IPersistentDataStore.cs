using Melvimex.Messages;

namespace Melvimex.Collections
{
    /// <summary>
    /// Interface for persisting a property value of a given message
    /// </summary>
    public interface IPersistentDataStore
    {
        /// <summary>
        /// Retrieves the property value for a given message
        /// </summary>
        /// <param name="melvimexMessageId"></param>
        /// <param name="propertyName"></param>
        string GetPropertyValue(MelvimexMessageId melvimexMessageId, string propertyName);

        /// <summary>
        /// Sets the property value for a given message. Does not save the property value for a given message if the message ID is empty, 
        /// there is no property value and simply returns silently.
        /// </summary>
        /// <param name="melvimexMessageId"></param>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        void SetPropertyValue(MelvimexMessageId melvimexMessageId, string propertyName, string propertyValue);

        /// <summary>
        /// Removes a property from a given message. Does not remove the property for a given message if the message ID is empty
        /// and simply returns silently.
        /// </summary>
        /// <param name="melvimexMessageId"></param>
        /// <param name="propertyName"></param>
        void RemoveProperty(MelvimexMessageId melvimexMessageId, string propertyName);
    }
}
