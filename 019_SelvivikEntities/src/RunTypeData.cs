/*
 * Pairs a run type id with its name and groups run types in an observable collection; Id is left
 * out of JSON.
 */
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace Selvivik.Entities
{
    public class RunTypeData
    {

        [JsonIgnore]
        public int Id { get; set; }
        public string Name { get; set; }
    }
    public class RunTypeCollection : ObservableCollection<RunTypeData>
    {
        public RunTypeCollection()
        { }
    }
}
