using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model.PowerBI
{
    /// <summary>
    /// Users for one run, bound to views.
    /// </summary>
    public class UserCollection : ObservableCollection<User>
    {

    }
}
