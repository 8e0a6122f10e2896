namespace Selvivik.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Selvivik.Common;
    using Selvivik.Common.Behaviors;
    using Selvivik.Entities;

    public partial class TableauServiceContext
    {
        /// <summary>
        /// The sites the signed-in user reaches, as site nodes under the user's node (SiteId and
        /// site namespace from each site).
        /// </summary>
        public List<BIModel> LoadTableauSites_MyFolders(BIModel model, int timeout)
        {
            List<BIModel> list = new List<BIModel>();
            foreach (BIModel item in TableauListAll(model, "sites", timeout))
            {
                BIModel biModel = TableauChildNode(model, model.Tab_UserId, item, BIModelType.TableauSite);
                if (biModel == null)
                    continue;
                biModel.SiteId = item.sap_item_CUID;
                biModel.Bi_namespace = item.tableau_content_url;
                list.Add(biModel);
            }
            return list.OrderBy(r => r.Name).ToList();
        }

        /// <summary>
        /// The site's projects (filterexpression, when given, as the REST filter) as folder nodes:
        /// all of them in allProjects, the top-level ones, with the "Most Viewed" folder, returned.
        /// </summary>
        public List<BIModel> LoadTableauUser_AllProjects(BIModel model, string filterexpression, int timeout, string userId, ref List<BIModel> allProjects)
        {
            List<BIModel> list = new List<BIModel>();
            if (allProjects == null)
                allProjects = new List<BIModel>();
            string filter = string.IsNullOrEmpty(filterexpression) ? string.Empty : "?filter=" + filterexpression;
            foreach (BIModel item in TableauListAll(model, "sites/" + model.SiteId + "/projects" + filter, timeout))
            {
                BIModel biModel = TableauChildNode(model, userId, item, BIModelType.Tableau_Folder);
                if (biModel == null)
                    continue;
                biModel.Project_Id = item.sap_item_CUID;
                biModel.Parent_Id = item.Parent_Id;
                allProjects.Add(biModel);
                if (string.IsNullOrEmpty(item.Parent_Id))
                    list.Add(biModel);
            }
            list = list.OrderBy(r => r.Name).ToList();

            BIModel mostViewed = new BIModel();
            mostViewed.Inherit(model);
            mostViewed.Name = "Most Viewed";
            mostViewed.Tag = "project";
            mostViewed.HasChildren = true;
            mostViewed.Tab_UserId = userId;
            mostViewed.SiteId = model.SiteId;
            mostViewed.Paths = model.Paths + "/" + mostViewed.Name;
            mostViewed.ModelType = BIModelType.Tableau_Folder;
            ApplicationDispatcher.Instance.Dispatch(() => mostViewed.Parent = model);
            list.Insert(0, mostViewed);
            return list;
        }

        /// <summary>
        /// The site's most viewed views (MostViewedCount of them, the most viewed first) as view
        /// nodes.
        /// </summary>
        public List<BIModel> LoadTableauMostViewed_Items(BIModel model, int timeout, string userId)
        {
            int mostViewed = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MostViewedCount"].ToString(), out mostViewed);
            List<BIModel> list = new List<BIModel>();
            foreach (BIModel item in ExtractAllViews(model, timeout).OrderByDescending(r => r.Views_count).Take(mostViewed))
            {
                BIModel biModel = TableauChildNode(model, userId, item, BIModelType.TableauView);
                if (biModel == null)
                    continue;
                biModel.View_id = item.sap_item_CUID;
                biModel.Workbook_id = item.Workbook_id;
                biModel.Project_Id = item.Project_Id;
                biModel.Views_count = item.Views_count;
                list.Add(biModel);
            }
            return list;
        }

        /// <summary>
        /// The workbooks of the project node (filterexpression, when given, as the REST filter) as
        /// workbook nodes, returned and added to workbooks. views is not read.
        /// </summary>
        public List<BIModel> LoadTableau_AllWorkbooks(BIModel model, string filterexpression, int timeout, string userId, List<BIModel> views, ref List<BIModel> workbooks)
        {
            List<BIModel> list = new List<BIModel>();
            if (workbooks == null)
                workbooks = new List<BIModel>();
            string filter = string.IsNullOrEmpty(filterexpression) ? string.Empty : "?filter=" + filterexpression;
            foreach (BIModel item in TableauListAll(model, "sites/" + model.SiteId + "/workbooks" + filter, timeout).Where(r => r.Project_Id == model.Project_Id))
            {
                BIModel biModel = TableauChildNode(model, userId, item, BIModelType.TableauWorkbook);
                if (biModel == null)
                    continue;
                biModel.Workbook_id = item.sap_item_CUID;
                biModel.Project_Id = model.Project_Id;
                workbooks.Add(biModel);
                list.Add(biModel);
            }
            return list.OrderBy(r => r.Name).ToList();
        }

        /// <summary>
        /// Makes parent the child's parent unless parent already holds an item with the child's id;
        /// true when the child is to be attached.
        /// </summary>
        public bool AdjustParentChildRelations(BIModel parent, BIModel child)
        {
            if (parent.Additional_Children != null && parent.Additional_Children.Any(r => r != child && !string.IsNullOrEmpty(r.sap_item_CUID) && r.sap_item_CUID == child.sap_item_CUID))
                return false;
            child.Parent = parent;
            return true;
        }

        /// <summary>
        /// A catalog workbook's context menus (built on the UI thread), as its project's workbooks
        /// get theirs.
        /// </summary>
        private void ProcessParallelTasksForEachWorkBook(BIModel workbook)
        {
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                workbook.ContextMenuCollection = workbook.GetMenuItems(workbook, false);
                workbook.ContextMenuCollection_Group = workbook.GetMenuItemsGroup(workbook, false);
            });
        }

        /// <summary>
        /// A listed item as a child node of model: typed by its BiLookup entry, then given the
        /// connection settings of model, the user and site, its path and content URL below model's,
        /// and the node type.
        /// </summary>
        private BIModel TableauChildNode(BIModel model, string userId, BIModel item, BIModelType type)
        {
            BIModel biModel = ConvertItemInfoToBIModel(model.Paths, item);
            if (biModel == null)
                return null;
            biModel.Inherit(model);
            ApplicationDispatcher.Instance.Dispatch(() => biModel.Parent = model);
            biModel.Tab_UserId = userId;
            biModel.SiteId = model.SiteId;
            biModel.Paths = model.Paths + "/" + biModel.Name;
            biModel.tableau_content_url = model.tableau_content_url + "/" + item.tableau_content_url;
            biModel.ModelType = type;
            return biModel;
        }

        /// <summary>
        /// Every item a REST listing gives, page by page (1000 a page).
        /// </summary>
        private List<BIModel> TableauListAll(BIModel model, string relativeUrl, int timeout)
        {
            List<BIModel> items = new List<BIModel>();
            const int pageSize = 1000;
            string separator = relativeUrl.Contains("?") ? "&" : "?";
            for (int page = 1; ; page++)
            {
                string xml = TableauRestCall(model, relativeUrl + separator + "pageSize=" + pageSize + "&pageNumber=" + page, "GET", timeout);
                List<BIModel> pageItems = ParseTableauObjectsSites(xml);
                items.AddRange(pageItems);
                if (pageItems.Count == 0 || page * pageSize >= ParseTableauPagination(xml))
                    break;
            }
            return items;
        }
    }
}
