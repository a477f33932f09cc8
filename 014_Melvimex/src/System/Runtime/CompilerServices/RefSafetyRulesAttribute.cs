#if !NET9_0_OR_GREATER
namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Captures the version of C# ref safety rules when compiling the labeled assembly,
    /// and thus the semantics of ref variables in the labeled assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("PolySharp", "1.14.1.0")]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        /// <summary>
        /// Initializes an instance of the <see cref="RefSafetyRulesAttribute" /> class.
        /// </summary>
        /// <param name="version">The version of C# ref safety rules when compiling the labeled assembly.</param>
        public RefSafetyRulesAttribute(int version)
        {
            Version = version;
        }

        /// <summary>
        /// Gets the version of C# ref safety rules when compiling the labeled assembly.
        /// </summary>
        public int Version { get; }
    }
}
#endif
