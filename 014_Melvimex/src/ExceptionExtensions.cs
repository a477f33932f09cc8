/*
 * Overwrites an exception's recorded stack trace string with the caller's current stack by using
 * reflection on private Exception and StackTrace members. The lookups are resolved once into
 * static fields, and the same exception is returned so it can be thrown directly.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace Melvimex
{
    public static class ExceptionExtensions
    {
        private static readonly FieldInfo STACK_TRACE_STRING_FI = typeof(Exception).GetField("_stackTraceString", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly Type TRACE_FORMAT_TI = Type.GetType("System.Diagnostics.StackTrace").GetNestedType("TraceFormat", BindingFlags.NonPublic);
        private static readonly MethodInfo TRACE_TO_STRING_MI = typeof(StackTrace).GetMethod("ToString", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { TRACE_FORMAT_TI }, null);
        public static Exception SetStackTrace(this Exception exception)
        {
            // Skipping one frame leaves SetStackTrace itself out of the trace. The true argument
            // captures file and line information where symbols exist.
            var stackTrace = new StackTrace(1, true);
            // Enum.GetValues returns values sorted by value, so this passes the lowest-valued
            // TraceFormat member.
            object stackTraceString = TRACE_TO_STRING_MI.Invoke(stackTrace, new object[] { Enum.GetValues(TRACE_FORMAT_TI).GetValue(0) });
            STACK_TRACE_STRING_FI.SetValue(exception, stackTraceString);
            return exception;
        }
    }
}
