/*
 * Observable list of run-history records that can be filled from any sequence or replaced
 * wholesale from another list of the same type.
 */
using System.Collections.Generic; 
using System.Collections.ObjectModel;


namespace Selvivik.CommonControls.Model.Functional
{
    public class FunctionalHistoryModelCollection : ObservableCollection<FunctionalHistoryModel>
    {

        #region Constructor

        public FunctionalHistoryModelCollection()
        { }

        /// <summary>
        /// Items are added in enumeration order; a null argument throws at the foreach.
        /// </summary>
        public FunctionalHistoryModelCollection(IEnumerable<FunctionalHistoryModel> collection)
        {
            this.Clear();
            foreach (var si in collection)
            {
                this.Add(si);
            }
        }
        /// <summary>
        /// Replaces rather than appends: Clear empties the list before the items are copied in.
        /// </summary>
        public void Add(FunctionalHistoryModelCollection collection)
        {
            this.Clear();
            foreach (var si in collection)
            {
                this.Add(si);
            }
        }

        #endregion Constructor

    }
}
