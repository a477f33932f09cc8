namespace Melvimex.Office.Interop
{
    /// <summary>
    /// Base contract kept so callers holding an untyped object still compile; the marker steers
    /// them to the typed overloads instead.
    /// </summary>
    public interface IGenericComObjectReleaser
    {
        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">COM object to release.</param>
        [System.Obsolete("Use TryRelease(T obj) instead.")]
        void TryReleaseObject(object obj);
    }
}
