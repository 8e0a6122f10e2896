/*
 * Code-behind that only loads the control's XAML layout and sets no DataContext.
 */
using Selvivik.CommonControls.Model.Upgrade;

using System.Windows;
using System.Windows.Controls;
using Selvivik.Common.Logging;

namespace Selvivik.CommonControls.Views
{
    public partial class WebResponseDetailsView : UserControl
    {
        public WebResponseDetailsView()
        {
            InitializeComponent();
        }
    }
}
