/*
 * A user control that shows and edits the labels of a TestPlan through a LabelingViewModel. The
 * constructor loads the labels and attaches an optional validation callback. The hyperlinks show
 * or hide the new-label entry area and its Cancel link. OK, the Return key and the delete buttons
 * pass the text to the view model's add and delete methods.
 */
using Selvivik.CommonControls.ViewModel;
using Selvivik.Entities;
using Selvivik.Common.Logging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for LabelView.xaml
    /// </summary>
    public partial class LabelView : UserControl, IDisposable
    {
        public LabelingViewModel viewmodel;

        /// <summary>
        /// Wraps a zero pointer with ownership set to true, and is released in Dispose.
        /// </summary>
        private SafeHandle handle = new SafeFileHandle(IntPtr.Zero, true);

        /// <summary>
        /// Labels are loaded and the validation delegate is attached before the view model becomes
        /// the DataContext. ValidationDelegate may be null, which is its default.
        /// </summary>
        public LabelView(TestPlan tp_id, Func<bool> ValidationDelegate = null)
        {
            InitializeComponent();

            this.viewmodel = new LabelingViewModel(tp_id);
            this.viewmodel.LoadLabels();
            this.viewmodel.ValidateInputs = ValidationDelegate;
            this.DataContext = this.viewmodel;
            // Hidden, unlike Collapsed, keeps the link's layout space, so showing the link later
            // does not shift the surrounding controls.
            CancelLink.Visibility = Visibility.Hidden;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            this.viewmodel.NewLabelVisibility = Visibility.Visible;
            this.viewmodel.Earsetext = "";
            CancelLink.Visibility = Visibility.Visible;
        }

        private void HyperlinkCancel_Click(object sender, RoutedEventArgs e)
        {
            this.viewmodel.NewLabelVisibility = Visibility.Collapsed;
            this.viewmodel.Earsetext = "";
            CancelLink.Visibility = Visibility.Hidden;
        }

        private void HyperlinkOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A non-empty entry is added and the text cleared while the entry area stays open.
                // An empty entry just closes the area.
                if (!(string.IsNullOrEmpty(this.viewmodel.Earsetext)))
                {
                    CancelLink.Visibility = Visibility.Hidden;
                    this.viewmodel.AddLabelClick(this.viewmodel.Earsetext);
                    this.viewmodel.Earsetext = "";
                }
                else
                {
                    this.viewmodel.NewLabelVisibility = Visibility.Collapsed;
                }

            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the click never raises an error to the
                // user.
                Logger4Net.WriteException(ex);
            }
        }

        private void TextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                // The sender is cast to FilterComboBox, and its editable text is read directly
                // instead of the bound Earsetext. Keys other than Return are ignored.
                Selvivik.CommonControls.Model.FilterComboBox status = (Selvivik.CommonControls.Model.FilterComboBox)sender;

                if (!(string.IsNullOrEmpty(status.EditableTextBox.Text)))
                {
                    CancelLink.Visibility = Visibility.Hidden;
                    this.viewmodel.AddLabelClick(status.EditableTextBox.Text);
                    this.viewmodel.Earsetext = "";
                }
                else
                {
                    this.viewmodel.NewLabelVisibility = Visibility.Collapsed;
                }
            }
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            Button send = (Button)sender;
            // The button's CommandParameter text names the label to delete. An empty parameter
            // does nothing.
            if (!(string.IsNullOrEmpty(send.CommandParameter.ToString())))
            {
                this.viewmodel.DeleteLabelClick(send.CommandParameter.ToString());
            }
        }

        public void Dispose()
        {
            // Forces a full collection, suppresses finalization of this control, then disposes the
            // handle.
            GC.Collect();
            GC.SuppressFinalize(this);
            handle.Dispose();
        }
    }
}
