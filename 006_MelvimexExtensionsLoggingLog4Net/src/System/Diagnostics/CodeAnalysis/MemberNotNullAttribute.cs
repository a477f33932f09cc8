namespace System.Diagnostics.CodeAnalysis;

/// <summary>
/// Nullable-analysis attribute missing from .NET Framework 4.8: the listed members are not null after the
/// method returns.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
internal sealed class MemberNotNullAttribute : Attribute
{
    public MemberNotNullAttribute(string member) => Members = new[] { member };

    public MemberNotNullAttribute(params string[] members) => Members = members;

    public string[] Members { get; }
}
