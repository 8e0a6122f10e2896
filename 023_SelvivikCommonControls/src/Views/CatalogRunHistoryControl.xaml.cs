/*
 * Run-history view for catalog items with two hyperlink handlers. One shows an alert telling the
 * user to open the test plan to view full details. The other reads the EnvRunModel from the
 * clicked hyperlink's CommandParameter, decodes the pre-run and post-run catalog bytes as text,
 * and reindents each as JSON. It then shows both side by side in a modal diff window.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Selvivik.Common.Behaviors;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Common.Logging;
using Telerik.Windows.Controls;
using DiffPlex.Wpf.Controls;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for CatalogRunHistoryControl.xaml
    /// </summary>
    public partial class CatalogRunHistoryControl : UserControl
    {
        public CatalogRunHistoryControl()
        {
            InitializeComponent();
        }

       private void Open_Click_Action_RH(object sender, RoutedEventArgs e)
        {
            try
            {
                // The alert is built and shown inside a call passed to
                // ApplicationDispatcher.Instance.Dispatch. Any exception thrown by that call is
                // swallowed.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    TextBlock message = new TextBlock();
                    message.Text = "Open test plan to view full details";
                    message.MaxWidth = 350;
                    message.TextWrapping = System.Windows.TextWrapping.Wrap;

                    // The main window is the owner, so the alert is tied to it.
                    var dialogParameters = new DialogParameters
                    {
                        Content = message,
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    };

                    RadWindow.Alert(dialogParameters);
                    
                });
            }
            catch (Exception)
            {
                
            }

        }

        private void Open_Click_Action_Json(object sender, RoutedEventArgs e)
        {
            try
            {              
                // The sender must be a Hyperlink whose CommandParameter is an EnvRunModel.
                // Otherwise the cast throws, the exception is logged, and no window appears.
                var envModel = (EnvRunModel)((sender as Hyperlink).CommandParameter);
                RadWindow win = new RadWindow();
                DiffViewer tb = new DiffViewer();
                StringBuilder sb = new StringBuilder();
                StringWriter textWriter = new StringWriter(sb);
                // The bytes are decoded with Encoding.Default, so they are read in the platform's
                // default encoding before JSON indentation.
                var jsonPre = JsonFormatting.Ident(Encoding.Default.GetString(envModel.PreRunModel.CatalogXML_data));
                var jsonPost = JsonFormatting.Ident(Encoding.Default.GetString(envModel.PostRunModel.CatalogXML_data));                                               

                // Pre-run text is the old side and post-run text is the new side, so the diff
                // shows what the run changed.
                tb.OldText = jsonPre;
                tb.NewText = jsonPost;
                tb.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f3f3f4"));

                win.Content = tb;
                win.Height = 520;
                win.Width = 650;
                win.ResizeMode = ResizeMode.CanResizeWithGrip;               
                win.Header = "Json Differences";
                win.Owner = Application.Current.MainWindow;
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // ShowDialog blocks this handler until the diff window is closed.
                win.ShowDialog();
            }
            catch(Exception Ex)
            {
                Logger4Net.WriteException(Ex);                
            }             
        }                            
    }
}
