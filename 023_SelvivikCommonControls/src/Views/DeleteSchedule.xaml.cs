/*
 * Confirm-delete content for a scheduler dialog. When it loads with a ConfirmDialogViewModel, it
 * swaps its DataContext for a SchedulerViewModelBase built from the first appointment. The confirm
 * button then casts back to that view model and asks it to delete the job. Both buttons close the
 * hosting SchedulerWindow, which is found as the parent of the enclosing SchedulerDialog.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Data;
using Selvivik.Lib;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for DeleteSchedule.xaml
    /// </summary>
    public partial class DeleteSchedule : UserControl
    {
        public DeleteSchedule()
        {
            InitializeComponent();
            this.Loaded += DeleteSchedule_Loaded;
        }

        void DeleteSchedule_Loaded(object sender, RoutedEventArgs e)
        {
            // The type is matched by its simple name, and any other DataContext is kept as is.
            // FirstOrDefault with the "as" cast gives null when there are no appointments or the
            // first is not a CustomAppointment, and that null is passed to the view model.
            if (DataContext.GetType().Name == "ConfirmDialogViewModel")
            {
                ConfirmDialogViewModel ap = DataContext as ConfirmDialogViewModel;
                CustomAppointment apt = ap.Appointments.FirstOrDefault() as CustomAppointment;
                DataContext = new SchedulerViewModelBase(apt);
            }
        }

        private void Delete_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel deletes nothing; it walks up from Parent to the SchedulerDialog and closes
            // the window that directly contains it.
            SchedulerDialog dialog = this.Parent.ParentOfType<SchedulerDialog>();
            e.Handled = true;
            SchedulerWindow win = (SchedulerWindow)dialog.Parent;
            win.Close();
        }

        private void Delete_Confirm_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Relies on the Loaded swap having run. If the cast, the deletion or the window
                // lookup throws, the window stays open, and the error is logged and shown as an
                // alert.
                SchedulerViewModelBase viewmodel = (SchedulerViewModelBase)DataContext;
                viewmodel.DeleteJob();
                SchedulerDialog dialog = this.Parent.ParentOfType<SchedulerDialog>();
                e.Handled = true;
                SchedulerWindow win = (SchedulerWindow)dialog.Parent;
                win.Close();

            }
            catch (Exception ex)
            {
                Common.Logging.Logger4Net.WriteException(ex);
                RadWindow.Alert(new DialogParameters
                {
                    Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV309").ToString() },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
            }
        }
    }
}
