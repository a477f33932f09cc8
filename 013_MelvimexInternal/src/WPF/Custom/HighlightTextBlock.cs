using System.Windows.Controls;

namespace Melvimex.Internal.WPF.Custom;

/// <summary>
/// A text block that RecipientControl's mouse handlers turn into a link (hand cursor) while the
/// contact details can be opened.
/// </summary>
public class HighlightTextBlock : TextBlock
{
}
