using System;

namespace Melvimex.Core.Account.Model.Contracts
{
    /// <summary>
    ///     Provides basic dialog closing functionality.
    /// </summary>
    public interface IDialog
    {
        /// <summary>
        ///     Gets or sets whether the dialog is dismissed.
        /// </summary>
        Boolean? DialogResult { get; set; }

        /// <summary>
        ///     Closes the dialog.
        /// </summary>
        void Close();
    }
}
