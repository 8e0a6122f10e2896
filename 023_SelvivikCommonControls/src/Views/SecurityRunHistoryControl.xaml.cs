/*
 * Hosts the security run history view; its code only loads the layout defined in XAML.
 */
#region Using Directives

using System.Windows.Controls;

#endregion

namespace Selvivik.CommonControls.Views
{
  /// <summary>
  /// Interaction logic for SecurityRunHistoryControl.xaml
  /// </summary>
  public partial class SecurityRunHistoryControl : UserControl
  {
    public SecurityRunHistoryControl()
    {
      InitializeComponent();
    }    
  }
}
