using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Selvivik.CommonControls.Model.Functional
{
    /// <summary>
    /// Observable collection of test cases, with constructors and an Add overload for filling it
    /// from other sequences.
    /// </summary>
    public class FunctionalTestCaseModelCollection : ObservableCollection<FunctionalTestCaseModel>
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionalTestCaseModelCollection"/> class.
        /// </summary>
        public FunctionalTestCaseModelCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionalTestCaseModelCollection"/> class.
        /// </summary>
        /// <param name="orderedEnumerable">
        /// The ordered enumerable.
        /// </param>
        public FunctionalTestCaseModelCollection(IOrderedEnumerable<FunctionalTestCaseModel> orderedEnumerable)
        {
            // Items are added in the sequence's order, and each Add raises its own
            // collection-changed notification.
            foreach (FunctionalTestCaseModel item in orderedEnumerable)
            {
                this.Add(item);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionalTestCaseModelCollection"/> class.
        /// </summary>
        /// <param name="collection">
        /// The collection.
        /// </param>
        public FunctionalTestCaseModelCollection(IEnumerable<FunctionalTestCaseModel> collection)
        {
            foreach (FunctionalTestCaseModel item in collection)
            {
                this.Add(item);
            }
        }

        /// <summary>
        /// An overload of Add that appends every case from another collection, keeping its order.
        /// Passing this same collection would change it while it is being enumerated.
        /// </summary>
        public void Add(FunctionalTestCaseModelCollection collection)
        {
            foreach (FunctionalTestCaseModel item in collection)
            {
                this.Add(item);
            }
        }

        #endregion Constructor

        /// <summary>
        /// Set by the screens whose check boxes tick the test cases that a run or a save takes.
        /// </summary>
        public bool PreserveCheckedItemsEnabled { get; set; }
    }
}
