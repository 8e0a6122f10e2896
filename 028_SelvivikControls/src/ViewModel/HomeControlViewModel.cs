using System.ComponentModel.Composition;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.Controls.ViewModel
{
    /// <summary>
    /// The home page: the program's test tools, each a card that navigates to its screen.
    /// </summary>
    [Export(typeof(HomeControlViewModel))]
    public class HomeControlViewModel : SelvivikViewModelBase
    {
        public TestPlan_Collection ToolDescriptioncollection
        {
            get { return TestPlansData.Instance.ToolDescriptioncollection; }
        }
    }
}
