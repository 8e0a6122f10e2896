using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.Entities
{
    /// <summary>
    /// Has no change notification, so bound views do not see edits to Is_selected or the name.
    /// </summary>
    public class TableauSite
    {
        #region Constructor

        public TableauSite()
        {
        }
        /// <summary>
        /// Builds a site from its id, name and initial selection state.
        /// </summary>
        public TableauSite(string id, string name, bool isselected)
        {
            SiteId = id;
            SiteName = name;
            Is_selected = isselected;
        }

        #endregion
        
        #region SiteName
        private string _sitename;
        public string SiteName
        {
            get { return _sitename; }
            set { _sitename = value; }
        }
        #endregion

        #region SiteId
        private string _siteid;
        public string SiteId
        {
            get { return _siteid; }
            set { _siteid = value; }
        }
        #endregion

        #region Is_selected
        private bool _is_selected;
        public bool Is_selected
        {
            get { return _is_selected; }
            set { _is_selected = value; }
        }
        #endregion
    }

    /// <summary>
    /// list of tableau sites.
    /// </summary>
    public class TableauSiteCollection : ObservableCollection<TableauSite>
    {
        #region Class constructor

        public TableauSiteCollection()
        {
        }

        /// <summary>
        /// Constructs a collection of sites
        /// </summary>
        /// <param name="list">List of sites</param>
        public TableauSiteCollection(List<TableauSite> list)
        {
            foreach (TableauSite mw in list)
            {
                base.Add(mw);
            }
        }

        /// <summary>
        /// Constructs a collection of sites
        /// </summary>
        /// <param name="list">List of sites</param>
        public TableauSiteCollection(IEnumerable<TableauSite> list)
        {
            foreach (TableauSite mw in list)
            {
                base.Add(mw);
            }
        }

        /// <summary>
        /// Contructs collection of sites, given one site to stuff it with.
        /// </summary>
        /// <param name="item"></param>
        public TableauSiteCollection(TableauSite item)
        {
            // A null item gives an empty collection instead of holding a null entry.
            if (item != null)
            {
                base.Add(item);
            }
        }
        #endregion

        #region Public members

        #region Add Range to collection

        /// <summary>
        /// Adds a collection of site to this instance of the collection.
        /// </summary>
        /// <param name="nodes">The nodes to add.</param>
        public void Add(IEnumerable<TableauSite> nodes)
        {
            foreach (TableauSite site in nodes)
            {
                base.Add(site);
            }
        }
        #endregion

        #endregion

    }
}
