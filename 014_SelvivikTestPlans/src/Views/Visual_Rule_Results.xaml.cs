/*
 * Code-behind for the visual rule results control that only loads its XAML layout and adds no
 * handlers or state.
 */
using Selvivik.Entities.Interfaces;
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for Visual_Rule_Results.xaml
    /// </summary>
    public partial class Visual_Rule_Results : UserControl
    {
        public Visual_Rule_Results()
        {
            InitializeComponent();
        }       
    }
}
