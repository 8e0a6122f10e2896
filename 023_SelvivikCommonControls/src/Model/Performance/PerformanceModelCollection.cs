/*
 * Keeps an observable list of PerformanceModel items. Its constructors copy from a sequence, a
 * single item or another collection. The Add overload appends every item of another collection
 * without clearing. Clone produces a separate collection by writing this one to XML with XmlHelper
 * and reading it back.
 */
using Selvivik.Common.Helper;
using Selvivik.Entities;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model.Performance
{
    public class PerformanceModelCollection : ObservableCollection<PerformanceModel>
    {
        public PerformanceModelCollection()
            : base()
        {
        }

        public PerformanceModelCollection(IEnumerable<PerformanceModel> iEnumerable)
        {
            foreach (PerformanceModel model in iEnumerable)
            {
                this.Add(model);
            }
        }

        public PerformanceModelCollection(PerformanceModel model)
        {
            this.Add(model);
        }

        public PerformanceModelCollection(PerformanceModelCollection collection)
        {
            foreach (PerformanceModel model in collection)
            {
                this.Add(model);
            }
        }

        /// <summary>
        /// This appends, unlike PerformanceRunModelCollection.Add, which clears first. Three items
        /// plus a collection of two gives five.
        /// </summary>
        public void Add(PerformanceModelCollection collection)
        {
            foreach (PerformanceModel model in collection)
            {
                this.Add(model);
            }
        }

        /// <summary>
        /// The copy holds only what XmlHelper serializes and deserializes, so any property left out
        /// of that XML comes back with its default value.
        /// </summary>
        public PerformanceModelCollection Clone()
        {
             string str = XmlHelper.Serialize(this);
            PerformanceModelCollection collection = XmlHelper.Deserialize<PerformanceModelCollection>(str);
            return collection;
        }
    }
}
