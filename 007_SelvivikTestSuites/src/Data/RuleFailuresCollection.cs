using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.TestSuites.Data
{
    /// <summary>
    /// Observable list of rule failures; the sequence constructor copies the items in order.
    /// </summary>
    public class RuleFailuresCollection : ObservableCollection<RuleFailures>
    {
        public RuleFailuresCollection()
        { }

        public RuleFailuresCollection(IEnumerable<RuleFailures> list) : base(list)
        { }
    }
}
