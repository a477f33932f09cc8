using System;

namespace Melvimex.Messages
{
    /// <summary>
    /// Contains a pattern for pausing/resuming an event emitter. The event emitter
    /// emits events whenever a property has changed its value.
    /// </summary>
    public interface IPropertyUpdates
    {
        /// <summary>
        /// Stops the property changed emitting.
        /// </summary>
        [Obsolete("DO NOT USE! Only here for legacy reasons.")]
        DisposableAction<bool> StopPropertyUpdating();
    }
}
