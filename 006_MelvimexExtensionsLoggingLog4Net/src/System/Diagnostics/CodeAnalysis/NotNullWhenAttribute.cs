namespace System.Diagnostics.CodeAnalysis;

/// <summary>
/// Nullable-analysis attribute missing from .NET Framework 4.8: the out parameter is not null when the method
/// returns <see cref="ReturnValue"/>.
/// </summary>
[AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
internal sealed class NotNullWhenAttribute : Attribute
{
    public NotNullWhenAttribute(bool returnValue) => ReturnValue = returnValue;

    public bool ReturnValue { get; }
}
