/*
 * Pairs a Selected flag with a replaceable observable list of string values.
 */
using System.Collections.ObjectModel;

namespace Selvivik.Entities
{
    public interface IPBIFilterValue
    {
        bool Selected { get; set; }

        ObservableCollection<string> values { get; set; }
    }
}
