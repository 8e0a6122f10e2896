using System.Windows;
using Telerik.Windows.Controls;
using Selvivik.Lib;
using Selvivik.Entities;
using System.Windows.Controls;
using Microsoft.Expression.Interactivity.Core;
using System.Windows.Media.Animation;
using Selvivik.TestPlans.ViewModel;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for RunHistoryView.xaml
    /// </summary>
    public partial class RunHistoryView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RunHistoryView"/> class.
        /// </summary>
        public RunHistoryView()
        {
            // The view has no logic of its own; its content comes entirely from the XAML.
            this.InitializeComponent();
        }

        

    }
}
