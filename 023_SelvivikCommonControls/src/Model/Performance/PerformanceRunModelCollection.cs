/*
 * Keeps an observable list of PerformanceRunModel items. It can be built from a sequence of runs,
 * from a sequence of run collections flattened in order, or from another collection. Add with
 * another collection clears the list before copying, so it replaces rather than appends. Clone
 * round-trips the list through XmlHelper's XML serialization to produce a separate collection.
 */
using Selvivik.Common.Helper;
using Selvivik.Entities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Selvivik.CommonControls.Model.Performance
{
    public class PerformanceRunModelCollection : ObservableCollection<PerformanceRunModel>
    {
        public PerformanceRunModelCollection()
            : base()
        {
        }

        public PerformanceRunModelCollection(IEnumerable<PerformanceRunModel> iEnumerable): base()
        {
            this.Clear();
            foreach (PerformanceRunModel model in iEnumerable)
            {
                this.Add(model);
            }
        }

        /// <summary>
        /// The result is a flattened list. Two collections holding two and three runs yield five
        /// runs: the first collection's runs come first, each group in its own order.
        /// </summary>
        public PerformanceRunModelCollection(IEnumerable<PerformanceRunModelCollection> iEnumerable) : base()
        {
            this.Clear();
            foreach (PerformanceRunModelCollection collection in iEnumerable)
            {
                foreach (PerformanceRunModel model in collection.AsEnumerable())
                {
                    this.Add(model);
                }
            }
        }

       

        public PerformanceRunModelCollection(PerformanceRunModelCollection collection) :base()
        {
            this.Clear();
            foreach (PerformanceRunModel model in collection)
            {
                this.Add(model);
            }
        }

        /// <summary>
        /// This replaces the contents. A list of four runs given a collection of two ends with just
        /// those two, and observers see a Reset followed by two adds.
        /// </summary>
        public void Add(PerformanceRunModelCollection collection)
        {
            this.Clear();
            foreach (PerformanceRunModel model in collection)
            {
                this.Add(model);
            }
        }

        /// <summary>
        /// Only what XmlHelper writes and reads back survives into the copy.
        /// </summary>
        public PerformanceRunModelCollection Clone()
        {
            string str = XmlHelper.Serialize(this);
            PerformanceRunModelCollection collection = XmlHelper.Deserialize<PerformanceRunModelCollection>(str);
            return collection;

        }
    }
}
