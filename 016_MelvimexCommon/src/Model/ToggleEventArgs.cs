namespace Melvimex.Common.Model
{
    #region References
    using System;
    #endregion

    /// <summary>
    /// Asks to show (true), hide (false) or flip (null) a pane.
    /// </summary>
    public class ToggleEventArgs : EventArgs
    {
        public bool? Enable { get; set; }
    }
}
