/*
 * An observable list of Power BI bookmarks. It can start empty, with one bookmark, or with the
 * items of a sequence, and it can take in another collection's items one at a time, so each
 * addition raises its own change notice.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model.PowerBI
{
    /// <summary>
    /// Collection of Bookmark_Powerbi type.
    /// </summary>
    public class PBIBookmarkCollection : ObservableCollection<Bookmark_Powerbi>
    {
        public PBIBookmarkCollection()
            : base()
        {
        }

        public PBIBookmarkCollection(Bookmark_Powerbi model)
            : base()
        {
            Add(model);
        }
        public void Add(PBIBookmarkCollection collection)
        {
            foreach (Bookmark_Powerbi item in collection)
            {
                Add(item);
            }
        }
        public PBIBookmarkCollection(IEnumerable<Bookmark_Powerbi> collection)
        {
            foreach (Bookmark_Powerbi item in collection)
            {
                Add(item);
            }
        }
    }
}
