/*
 * An observable list of BI software kinds, filled from a sequence when built or later through
 * AddRange, which raises one add event per item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.Entities
{
    public class BISoftwareTypeCollection : ObservableCollection<BISoftwareType>
    {
        public BISoftwareTypeCollection()
        {
        }

        public BISoftwareTypeCollection(IEnumerable<BISoftwareType> types) : base(types)
        {
        }

        public void AddRange(IEnumerable<BISoftwareType> types)
        {
            foreach (BISoftwareType type in types)
                Add(type);
        }
    }
}
