/*
 * Code-behind that only loads this control's XAML layout through InitializeComponent and adds no
 * behaviour of its own.
 */
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System.Windows;
using System.Windows.Controls;


namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for PerformanceRunHistoryControl.xaml
    /// </summary>
    public partial class PerformanceRunHistoryControl : UserControl
    {
        public PerformanceRunHistoryControl()
        {
            InitializeComponent();

        }
    }
}
