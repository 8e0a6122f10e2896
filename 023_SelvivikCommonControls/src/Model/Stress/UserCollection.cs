/*
 * Holds User objects in an observable list, so adds and removes raise change notifications for any
 * bound view.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Selvivik.CommonControls;
using Selvivik.Common.Helper;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;

namespace Selvivik.CommonControls.Model.Stress
{
    public class UserCollection : ObservableCollection<User>
    {
        public UserCollection()
            : base()
        { }
    }
}
