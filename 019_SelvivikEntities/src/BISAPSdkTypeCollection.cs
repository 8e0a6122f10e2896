using System;
using System.Collections.ObjectModel;

namespace Selvivik.Entities
{
    /// <summary>
    /// Every SDK kind, in the enum's order, each with its position as Id.
    /// </summary>
    public class BISAPSdkTypeCollection : ObservableCollection<BISAPSdkType>
    {
        public BISAPSdkTypeCollection()
        {
            int id = 0;
            foreach (SAPSdkType type in Enum.GetValues(typeof(SAPSdkType)))
                Add(new BISAPSdkType(id++, type));
        }
    }
}
