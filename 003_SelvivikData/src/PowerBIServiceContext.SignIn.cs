using System.ComponentModel;

namespace Selvivik.Data
{
    public partial class PowerBIServiceContext
    {
        /// <summary>
        /// The sign-in page stays in its own control: a page asking for a new window is refused.
        /// </summary>
        private void _wpfControl_NewWindow(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
        }
    }
}
