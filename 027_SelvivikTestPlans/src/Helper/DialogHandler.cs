using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    /// <summary>
    /// Confirmation dialogs of the stress plan.
    /// </summary>
    public static class DialogHandler
    {
        /// <summary>
        /// Asks the user to confirm; the callback gets true when the user accepts.
        /// </summary>
        public static void ShowDeleteConfirmation(Window owner, string header, string message, Action<bool> onClosed)
        {
            RadWindow.Confirm(new DialogParameters
            {
                Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = message },
                Header = header,
                Owner = owner,
                Closed = (s, e) => onClosed(e.DialogResult == true)
            });
        }
    }
}
