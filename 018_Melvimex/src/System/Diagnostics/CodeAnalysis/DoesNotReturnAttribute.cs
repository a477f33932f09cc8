namespace System.Diagnostics.CodeAnalysis
{
    /// Applied to a method that will never return under any circumstance.
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    [ExcludeFromCodeCoverage]
    [DebuggerNonUserCode]
    internal sealed class DoesNotReturnAttribute : Attribute
    {
    }
}
