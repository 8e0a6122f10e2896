/*
 * An observable list of MappingColumn items that can be filled from a single item, from any
 * sequence or from another collection, and compared position by position with another collection.
 * Every copy goes through Add one item at a time, so observers get one change notification per
 * item, in source order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Selvivik.CommonControls.Model
{
    public class MappingColumnCollection : ObservableCollection<MappingColumn>
    {
        /// <summary>
        /// Returns false when the counts differ, and otherwise pairs items by index and stops at
        /// the first pair whose MappingColumn.CompareTo fails. Order matters, and two empty
        /// collections match because the loop never runs.
        /// </summary>
        public bool CompareTo(MappingColumnCollection other)
        {
            if (this.Count != other.Count)
                return false;
            int i = 0;
            bool found;
            var match = true;
            foreach (MappingColumn c in this)
            {
                found = c.CompareTo(other.ElementAt(i));
                if (!found)
                {
                    match = found;
                    break;
                }
                i++;
            }

            return match;
        }
        public MappingColumnCollection()
        {

        }
        public MappingColumnCollection(MappingColumn model)
            : base()
        {
            this.Add(model);
        }

        public MappingColumnCollection(IEnumerable<MappingColumn> collection)
            : base()
        {
            foreach (var model in collection)
            {
                this.Add(model);
            }
        }
        public MappingColumnCollection(MappingColumnCollection collection)
            : base()
        {
            foreach (var model in collection)
            {
                this.Add(model);
            }
        }

        /// <summary>
        /// Appends the given items after the existing ones, in their order.
        /// </summary>
        public void Add(MappingColumnCollection collection)
        {
            foreach (var model in collection)
            {
                this.Add(model);
            }
        }
    }
}
