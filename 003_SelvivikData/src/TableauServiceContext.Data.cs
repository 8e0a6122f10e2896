namespace Selvivik.Data
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Xml;
    using Newtonsoft.Json;
    using Selvivik.Common;
    using Selvivik.Common.Logging;
    using Selvivik.Entities;

    public partial class TableauServiceContext
    {
        private static readonly string[] TableauListElements = { "sites", "users", "groups", "projects", "workbooks", "views", "datasources" };

        /// <summary>
        /// The sites, users, groups, projects, workbooks, views and data sources a REST answer
        /// lists, one model each: Name, the id as sap_item_CUID, the element name as Tag (the
        /// BiLookup signature), content URL, owner, project (a project's parent project as
        /// Parent_Id), workbook, view count and dates where the element gives them. With a
        /// workbookId (a workbook's own listing names no workbook on its items), items of another
        /// workbook are left out.
        /// </summary>
        public List<BIModel> ParseTableauObjectsSites(string xml, string workbookId = "")
        {
            List<BIModel> list = new List<BIModel>();
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            foreach (XmlElement container in document.DocumentElement.ChildNodes.OfType<XmlElement>().Where(e => TableauListElements.Contains(e.LocalName)))
            {
                foreach (XmlElement item in container.ChildNodes.OfType<XmlElement>())
                {
                    BIModel model = TableauItemToModel(item);
                    if (!string.IsNullOrEmpty(workbookId) && string.IsNullOrEmpty(model.Workbook_id))
                        model.Workbook_id = workbookId;
                    if (string.IsNullOrEmpty(workbookId) || model.Workbook_id == workbookId)
                        list.Add(model);
                }
            }
            return list;
        }

        /// <summary>
        /// True when every model's session works; a model without a session, or whose session the
        /// server no longer accepts, signs in (CreateSessionIdwithSite) and counts as working when
        /// that gives a session, as the other tools' checks make theirs. A null or empty list is true.
        /// </summary>
        public async Task<bool> CheckBISession(List<BIModel> biModels, bool isstressrun = false)
        {
            if (biModels == null || biModels.Count == 0)
                return true;
            return await Task.Run(() =>
            {
                foreach (BIModel biModel in biModels)
                {
                    if (!IsSessionAlive(biModel))
                    {
                        biModel.SessionId = CreateSessionIdwithSite(biModel, isstressrun);
                        if (string.IsNullOrEmpty(biModel.SessionId))
                        {
                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV365").ToString());
                            return false;
                        }
                    }
                }
                return true;
            });
        }

        /// <summary>
        /// Runs a command line (tabcmd through cmd) in workingDirectory without a window; with
        /// waitForExit the call returns when the command has ended.
        /// </summary>
        public void ExecuteCommand(string fileName, string arguments, string workingDirectory, bool waitForExit)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(fileName, arguments) { WorkingDirectory = workingDirectory };
            if (waitForExit)
            {
                RunCommands.GetCommandOutputSimple(startInfo, false);
            }
            else
            {
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                Process.Start(startInfo);
            }
        }

        /// <summary>
        /// The site's users, groups, projects, data sources or workbooks (all pages), those named
        /// searchstring only when it is given and not "*". Other account types give an empty list.
        /// </summary>
        public OBIEEAccountsCollection LoadAccountsData(BIModel model, int timeout, OBIEEAccountType acc_search_type, string searchstring = "")
        {
            OBIEEAccountsCollection collection = new OBIEEAccountsCollection();
            string list;
            switch (acc_search_type)
            {
                case OBIEEAccountType.Users: list = "users"; break;
                case OBIEEAccountType.CatalogGroups: list = "groups"; break;
                case OBIEEAccountType.Projects: list = "projects"; break;
                case OBIEEAccountType.DataSources: list = "datasources"; break;
                case OBIEEAccountType.Workbook: list = "workbooks"; break;
                default: return collection;
            }
            string filter = string.IsNullOrEmpty(searchstring) || searchstring == "*" ? string.Empty : "&filter=name:eq:" + Uri.EscapeDataString(searchstring);
            const int pageSize = 1000;
            for (int page = 1; ; page++)
            {
                string xml = TableauRestCall(model, "sites/" + model.SiteId + "/" + list + "?pageSize=" + pageSize + "&pageNumber=" + page + filter, "GET", timeout);
                List<OBIEEAccounts> accounts = ParseTableauUserOrGroup(model, timeout, xml, acc_search_type);
                foreach (OBIEEAccounts account in accounts)
                    collection.Add(account);
                if (accounts.Count == 0 || page * pageSize >= ParseTableauPagination(xml))
                    break;
            }
            return collection;
        }

        /// <summary>
        /// Every view of the model's site (all pages) with its view count.
        /// </summary>
        public List<BIModel> ExtractAllViews(BIModel model, int timeout)
        {
            return TableauListAll(model, "sites/" + model.SiteId + "/views?includeUsageStatistics=true", timeout);
        }

        /// <summary>
        /// The site's workbook with this id, in the model's site namespace; null when the server
        /// lists none.
        /// </summary>
        public BIModel GetWorkbook(BIModel model, string siteId, string workbookId)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(TableauRestCall(model, "sites/" + siteId + "/workbooks/" + workbookId, "GET"));
            XmlElement element = ChildElement(document.DocumentElement, "workbook");
            if (element == null)
                return null;
            BIModel workbook = TableauItemToModel(element);
            workbook.Bi_namespace = model.Bi_namespace;
            return workbook;
        }

        /// <summary>
        /// The worksheets of a view or dashboard, as the visualization lists them when it is loaded
        /// in the browser (TableauDataService.GetSheetsFromViz); each takes the view's connection
        /// settings. Empty when the visualization gives no list.
        /// </summary>
        public List<BIModel> RetrieveWorkSheets(BIModel model)
        {
            List<BIModel> worksheets = new List<BIModel>();
            int timeout = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeout);
            Dictionary<string, object> result;
            using (TableauDataService dataService = new TableauDataService())
                result = dataService.GetSheetsFromViz(model, timeout, true) as Dictionary<string, object>;
            if (result == null || !result.ContainsKey("WorkSheetsList") || result["WorkSheetsList"] == null)
                return worksheets;
            List<VizObject> sheets = JsonConvert.DeserializeObject<List<VizObject>>(result["WorkSheetsList"].ToString()) ?? new List<VizObject>();
            foreach (VizObject sheet in sheets)
            {
                BIModel worksheet = new BIModel();
                worksheet.Inherit(model);
                worksheet.Name = sheet.Name;
                worksheet.Type = sheet.Type;
                worksheet.ModelType = BIModelType.WorkSheet;
                worksheets.Add(worksheet);
            }
            return worksheets;
        }

        private static BIModel TableauItemToModel(XmlElement item)
        {
            BIModel model = new BIModel
            {
                Name = item.GetAttribute("name"),
                sap_item_CUID = item.GetAttribute("id"),
                Tag = item.LocalName,
                tableau_content_url = item.GetAttribute("contentUrl"),
                Parent_Id = item.GetAttribute("parentProjectId"),
            };
            XmlElement owner = ChildElement(item, "owner");
            if (owner != null)
                model.Owner = owner.HasAttribute("name") ? owner.GetAttribute("name") : owner.GetAttribute("id");
            XmlElement project = ChildElement(item, "project");
            if (project != null)
                model.Project_Id = project.GetAttribute("id");
            XmlElement workbook = ChildElement(item, "workbook");
            if (workbook != null)
                model.Workbook_id = workbook.GetAttribute("id");
            XmlElement usage = ChildElement(item, "usage");
            int views;
            if (usage != null && int.TryParse(usage.GetAttribute("totalViewCount"), out views))
                model.Views_count = views;
            DateTime date;
            if (DateTime.TryParse(item.GetAttribute("createdAt"), out date))
                model.CreatedDate = date;
            if (DateTime.TryParse(item.GetAttribute("updatedAt"), out date))
                model.ModifiedDate = date;
            return model;
        }

        private static XmlElement ChildElement(XmlElement parent, string name)
        {
            return parent.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == name);
        }
    }
}
