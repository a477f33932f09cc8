// Stand-in for the DateTimeExtensions library (no registry serves it here): the add-in's SendDialog imports the
// DateTimeExtensions.TimeOfDay namespace but uses nothing from it; this empty type only makes it exist.
namespace DateTimeExtensions.TimeOfDay
{
    internal static class TimeOfDayNamespace
    {
    }
}
