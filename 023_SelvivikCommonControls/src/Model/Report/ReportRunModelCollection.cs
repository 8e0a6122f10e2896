/*
 * Observable list of report run models with bulk-append overloads; each item is appended through
 * the single-item Add, so bound views get one change notification per item rather than one for the
 * whole batch.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model.Report
{
    public class ReportRunModelCollection : ObservableCollection<ReportRunModel>
    {
        public ReportRunModelCollection() : base()
        { }
        public void Add(ReportRunModelCollection collection)
        {
            foreach (var summary in collection)
            {
                Add(summary);
            }
        }
        public void Add(IEnumerable<ReportRunModel> collection)
        {
            foreach (var summary in collection)
            {
                Add(summary);
            }
        }
        public ReportRunModelCollection(IEnumerable<ReportRunModel> collection) : base(collection)
        { }
    }
}
