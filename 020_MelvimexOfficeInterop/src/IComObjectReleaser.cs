namespace Melvimex.Office.Interop
{
    /// <summary>
    /// Releases COM objects without ever throwing.
    /// </summary>
    public interface IComObjectReleaser
    {
        /// <summary>
        /// Releases the given COM object; true only when the release ran.
        /// </summary>
        bool TryRelease(object comObject);
    }
}
