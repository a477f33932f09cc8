/*
 * Holds a user control's id and name together with the id and name of the screen it sits on, for
 * tracking. The constructor sets all four values without checking any of them.
 */
namespace Melvimex.Core.Analytics.Tracking.Model
{
    public class UserControlTrackingData
    {
        public string ControlId { get; set; }

        public string ControlName { get; set; }

        public string ScreenId { get; set; }

        public string ScreenName { get; set; }

        public UserControlTrackingData(string controlId, string controlName, string screenId, string screenName)
        {
            ControlId = controlId;
            ControlName = controlName;
            ScreenId = screenId;
            ScreenName = screenName;
        }
    }
}
