/*
 * Observable list of LoginUserModel items, adding nothing to ObservableCollection.
 */
using System.Collections.ObjectModel;

namespace Selvivik.Entities
{
    public class LoginUsersModelCollection : ObservableCollection<LoginUserModel>
    {
        public LoginUsersModelCollection() : base() { }
    }
}
