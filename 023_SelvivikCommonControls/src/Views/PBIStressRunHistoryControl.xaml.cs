/*
 * Only loads its XAML layout in the constructor and adds no behavior of its own.
 */
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;


namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for PBIStressRunHistoryControl.xaml
    /// </summary>
    public partial class PBIStressRunHistoryControl : UserControl
    {
        public PBIStressRunHistoryControl()
        {
            InitializeComponent();
        }



    }
}
