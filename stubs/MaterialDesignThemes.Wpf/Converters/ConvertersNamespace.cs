// Stand-in for MaterialDesignThemes.Wpf (no registry serves it here): the add-in's TextBlockHelper imports the
// MaterialDesignThemes.Wpf.Converters namespace but uses nothing from it; this empty type only makes it exist.
namespace MaterialDesignThemes.Wpf.Converters
{
    internal static class ConvertersNamespace
    {
    }
}
