/*
 * Defines a named item whose Id is left out of JSON serialization, plus an observable collection
 * that holds such items.
 */
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model.Stress
{
    public class PurgeModel
    {

        [JsonIgnore]
        public int Id { get; set; }

        public string Name { get; set; }

        public PurgeModel()
        {
        }
    }

    public class PurgeCollection : ObservableCollection<PurgeModel>
    {
        public PurgeCollection()
            : base()
        { }
    }
}
