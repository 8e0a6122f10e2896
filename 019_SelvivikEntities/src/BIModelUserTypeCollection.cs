using System;
using System.Collections.ObjectModel;

namespace Selvivik.Entities
{
    /// <summary>
    /// The user kinds a BI connection can run as (none, impersonated, acting as), in the enum's order.
    /// </summary>
    public class BIModelUserTypeCollection : ObservableCollection<BIUserType>
    {
        public BIModelUserTypeCollection()
        {
            foreach (BIUserType type in Enum.GetValues(typeof(BIUserType)))
                Add(type);
        }
    }
}
