/*
 * Database connection panel whose code-behind only loads its XAML. All of its behaviour comes from
 * markup and whatever DataContext it receives.
 */
using System.Windows;
using System.Windows.Controls;
using Selvivik.Controls.ViewModel;
using Selvivik.Entities;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for DBConnectionControl.xaml
    /// </summary>
    public partial class DBConnectionControl : UserControl
    {
        public DBConnectionControl()
        {
            this.InitializeComponent();
        }
    }
}
