namespace Selvivik.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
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
                    if (!string.IsNullOrEmpty(workbookId) && string.IsNullOrEmpty(model.Workbook_id))
                        model.Workbook_id = workbookId;
                    if (string.IsNullOrEmpty(workbookId) || model.Workbook_id == workbookId)
                        list.Add(model);
                }
            }
            return list;
        }

        private static XmlElement ChildElement(XmlElement parent, string name)
        {
            return parent.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == name);
        }
    }
}
