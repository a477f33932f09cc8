/*
 * Pairs a display label with a RecipientType, so a list can show text and return the chosen type.
 */
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Presentation.Component
{
    public class RecipientTypeOption
    {
        public string Label { get; set; }
        public RecipientType Type { get; set; }
    }
}
