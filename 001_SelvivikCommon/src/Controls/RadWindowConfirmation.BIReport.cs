using System.Windows;

namespace Selvivik.Common.Controls
{
    public partial class RadWindowConfirmation
    {
        /// <summary>
        /// Shows a notice with an OK button only.
        /// </summary>
        public static MessageBoxResult Show(string message)
        {
            return Show(message, MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
