/*
 * Builds a ButtonClicked event, or returns null when the button id is null, empty or whitespace.
 * The name is optional and passed through as given.
 */
#region

using Melvimex.Analytics.Models.Com.Melvimex.Client;

#endregion

namespace Melvimex.Core.Analytics.Creator;

public static class EventCreator
{
    public static ButtonClicked CreateButtonClickedEvent(string buttonId, string buttonName = null)
    {
        if (!string.IsNullOrWhiteSpace(buttonId))
        {
            return new ButtonClicked
            {
                ButtonId = buttonId, ButtonName = buttonName,
            };
        }

        return null;
    }
}
