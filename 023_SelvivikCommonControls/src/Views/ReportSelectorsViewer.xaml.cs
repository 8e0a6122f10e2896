/*
 * Hosts report selectors in a user control. Its OK button closes the enclosing RadWindow, if there
 * is one, after pointing the window's owner back at the application's main window.
 */
#region Using Directives

using System.Windows.Controls;

using Telerik.Windows.Controls;
#endregion

namespace Selvivik.CommonControls.Views
{
  /// <summary>
  /// Interaction logic for ReportSelectorsViewer.xaml
  /// </summary>
  public partial class ReportSelectorsViewer : UserControl
  {
    public ReportSelectorsViewer()
    {
      InitializeComponent();
    }
    private void Close()
    {
      RadWindow win = this.ParentOfType<RadWindow>();
      if ( win != null )
      {
        win.Owner = System.Windows.Application.Current.MainWindow;
        win.Close();
      }       
    }
    private void btnOk_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      // When the control is not inside a RadWindow, ParentOfType finds nothing and the click does
      // nothing.
      RadWindow win = this.ParentOfType<RadWindow>();      
      if ( win != null )
      {
        win.Owner = System.Windows.Application.Current.MainWindow;
        win.Close();
      }       
    }
  }
}
