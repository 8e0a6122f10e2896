/*
 * Code-behind for a control that shows run dashboards for a stress-testing view model. The
 * constructor subscribes to the view model class's static OnDataChange event. On Loaded the
 * control reads its DataContext and asks the view model to load the run dashboards. It also builds
 * a button template for "View" links and filters the fields a data form generates so only three
 * stay visible, with readable labels.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Selvivik.CommonControls.Model.Stress;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.Charting;
using Selvivik.TestPlans.ViewModel;
using Selvivik.Common.Events;
using Selvivik.CommonControls;
using Telerik.Windows.Controls.Data.DataForm;
using Selvivik.TestPlans.Views;

namespace Selvivik.TestPlans.Views
{
    public partial class RunView : UserControl
    {
        private BIStressTestingViewModel _viewModel;
        public RunView()
        {
            InitializeComponent();
            // OnDataChange is static, so this handler hears raises from any view model instance,
            // not just the bound one.
            BIStressTestingViewModel.OnDataChange += new EventHandler<CommonEventArgs>(BIStressTestingViewModel_OnDataChange);
            this.Loaded += RunView_Loaded;
        }

        private void RunView_Loaded(object sender, RoutedEventArgs e)
        {
            // A direct cast throws if the DataContext is another type, while a null DataContext
            // passes through and the ?. call skips loading.
            _viewModel = (BIStressTestingViewModel)this.DataContext;
            _viewModel?.LoadRunDashboards();
            
        }
        private void BIStressTestingViewModel_OnDataChange(object sender, CommonEventArgs e)
        {

        }

       
        /// <summary>
        /// Each use of the template creates a Button showing "View" whose click goes to
        /// OnLinkClick.
        /// </summary>
        private DataTemplate GetDataTemplate(int count)
        {
            DataTemplate template = new DataTemplate();

            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(Button));

            factory.SetValue(ContentProperty, "View");

            factory.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnLinkClick));
            template.VisualTree = factory;
            // Sealing makes the template immutable before it is handed out.
            template.Seal();
            return template;
        }

        private void OnLinkClick(object sender, RoutedEventArgs e)
        {
            Object obj = sender;
        }

        private void radToggleButton_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void myRadDataForm_AutoGeneratingField(object sender, AutoGeneratingFieldEventArgs e)
        {
            // Fields are matched on their generated label text, so a label not listed here falls
            // to the default branch.
            switch (e.DataField.Label.ToString())
            {
                case "Name":
                    e.DataField.Label = ((string)e.DataField.Label).Replace("Name", "Name");
                    break;
                case "EmailAddress":
                    // For example, "EmailAddress" is shown as "Email Address".
                    e.DataField.Label = ((string)e.DataField.Label).Replace("EmailAddress", "Email Address");
                    break;
                case "Notification_Type":
                    e.DataField.Label = ((string)e.DataField.Label).Replace("Notification_Type", "Notification Type");
                    break;
                default:
                    // Every other generated field is hidden rather than removed, so it keeps its
                    // binding but takes no space.
                    e.DataField.Visibility = System.Windows.Visibility.Collapsed;
                    break;
            }
        }
    }
}
