namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Indicates that the compiler can emit a null value for a given type,
    /// even if the type is marked as non-nullable.
    /// This class should not be used by developers in source code.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class
                    | AttributeTargets.Property
                    | AttributeTargets.Field
                    | AttributeTargets.Event
                    | AttributeTargets.Parameter
                    | AttributeTargets.ReturnValue
                    | AttributeTargets.GenericParameter,
        AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        /// <summary>
        /// A single byte applies one nullability flag to the whole type; the array form holds one
        /// flag per nested type position.
        /// </summary>
        public NullableAttribute(byte b) => NullableFlags = new[] { b };
        public NullableAttribute(byte[] b) => NullableFlags = b;
    }

    /// <summary>
    /// Indicates the default nullability for members of a type or method.
    /// This class should not be used by developers in source code.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class
                    | AttributeTargets.Struct
                    | AttributeTargets.Method
                    | AttributeTargets.Interface
                    | AttributeTargets.Delegate,
        AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// The flag sets the default nullability for members that carry no NullableAttribute of
        /// their own.
        /// </summary>
        public NullableContextAttribute(byte b) => Flag = b;
    }

    /// <summary>
    /// Reserved to be used by the compiler for tracking metadata.
    /// This class should not be used by developers in source code.
    /// </summary>
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed partial class RefSafetyRulesAttribute : Attribute
    {
        /// <summary>
        /// The version records which ref safety rules the module was compiled under.
        /// </summary>
        public RefSafetyRulesAttribute(int version) => Version = version;

    }
}
