namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Specify the version of ref safety rule used when compiling a
    /// given assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        /// <summary>
        /// Gets the ref safety rules version used when compiling
        /// given assembly.
        /// </summary>
        public int Version { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RefSafetyRulesAttribute"/> class.
        /// </summary>
        /// <param name="version">The ref safety rules version used when compiling
        /// the specified assembly.</param>
        public RefSafetyRulesAttribute(int version)
        {
            // The value is stored as given, with no range check. This type only carries the number
            // for whoever reads the attribute and has no effect of its own.
            Version = version;
        }
    }
}
