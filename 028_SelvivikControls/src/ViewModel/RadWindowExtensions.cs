/*
 * Lets a view model close a RadWindow through a bound nullable bool: the attached DialogResult
 * property's change callback copies the new value into the window's own DialogResult and closes
 * the window once it is true or false.
 */
using Telerik.Windows.Controls;
using System.Windows;

namespace Selvivik.Controls.ViewModel
{
    public static class RadWindowExtensions
    {
        /// <summary>
        /// Does nothing for a null window, including a target that is not a RadWindow; a null value
        /// is stored but leaves the window open.
        /// </summary>
        public static void SetDialogResult(RadWindow radWindow, bool? value)
        {
            if (radWindow != null)
            {
                radWindow.SetValue(RadWindow.DialogResultProperty, value);
                if (value != null)
                {
                    radWindow.Close();
                }
            }
        }

        public static bool? GetDialogResult(RadWindow radWindow)
        {
            if (radWindow != null)
            {
                // Reads the attached bindable value, not RadWindow.DialogResultProperty.
                return radWindow.GetValue(BindableDialogResultProperty) as bool?;
            }

            return null;
        }

        public static readonly DependencyProperty BindableDialogResultProperty =
            DependencyProperty.RegisterAttached("DialogResult", typeof(bool?), typeof(RadWindowExtensions), new PropertyMetadata(BindableDialogResultPropertyChanged));

        private static void BindableDialogResultPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SetDialogResult(d as RadWindow, e.NewValue as bool?);
        }
    }
}
