/*
 * Part of the EnvRunModel view model that turns catalog objects from BI services into XML strings.
 * CatalogPermissions and CatalogAuditData read a catalog object of either the Service_10G or the
 * Service_12C shape, picking the branch from bIModel.Obiee_webservice_version; the caller must
 * pass an object of the matching type or the cast throws. Each of them fills a DataTable and
 * serializes it with DataSet.WriteXml into a StringWriter. The Tableau getters first copy the view
 * model's ModelType onto the passed model, then call TableauServiceContext with the target
 * connection's session and site. The audit and permission getters flatten the raw service XML by
 * joining the tables that DataSet.ReadXml infers from nested elements.
 */
using System;

using System.Data;
using System.Linq;
using System.Xml;
using Selvivik.Common;
using Selvivik.Data;
using Selvivik.Entities;
using System.IO;
using System.Windows;
using System.Runtime.CompilerServices;

namespace Selvivik.CommonControls.Model.Catalog
{
    public partial class EnvRunModel : SelvivikViewModelBase
    {
        private BIModel _bIModel = new BIModel();
        private string _parameters = string.Empty;
        /// <summary>
        /// Starts as selected.
        /// </summary>
        private bool _isSelected = true;
        private string _pageName = string.Empty;
        /// <summary>
        /// The pre-run and post-run models start as empty instances rather than null.
        /// </summary>
        private Catalog_RunModel _preRunModel = new Catalog_RunModel();
        private Catalog_RunModel _postRunModel = new Catalog_RunModel();
        /// <summary>
        /// Default time-out value of 180; the unit is not set in this file.
        /// </summary>
        private int _reportTimeOut = 180;

        /// <summary>
        /// Builds one AccountName/AccountType/PermissionMask row per access-control token of the
        /// catalog item's ACL and returns the set as XML. The 10G and 12C branches differ only in
        /// the catalog type they cast to and in how the account name is chosen.
        /// </summary>
        public string CatalogPermissions(object catalog)
        {
            StringWriter accessControlTokensXMl = null;
            // WriteXml takes the DataSet name as the root element and the table name as the
            // element for each row.
            DataSet dsAccessControlTokens = new DataSet("AccessControlTokens");
            DataTable dtAccessControlTokens = new DataTable("AccessControlToken");
            dtAccessControlTokens.Columns.Add(new DataColumn("AccountName"));
            dtAccessControlTokens.Columns.Add(new DataColumn("AccountType"));
            dtAccessControlTokens.Columns.Add(new DataColumn("PermissionMask"));
            DataRow accessControlToken = null;

            if (bIModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
            {
                var catalog10 = (Data.Service_10G.CatalogObject)catalog;
                // itemInfo.acl and its token list must be non-null here. An empty token list
                // yields XML with no row elements.
                foreach (var eachEntry in catalog10.itemInfo.acl.accessControlTokens)
                {
                    accessControlToken = dtAccessControlTokens.NewRow();
                    accessControlToken["AccountName"] = eachEntry.account.name;
                    var acc = eachEntry.account.accountType;
                    // Maps the numeric account type to a friendly name through TreeModelData's
                    // account list. For example, if an entry has Account_id "1", the row gets that
                    // entry's Account_Name; otherwise the raw type value is stored.
                    var account = TreeModelData.Instance.OBIEE_ACCOUNTS.Where(r => r.Account_id == acc.ToString()).FirstOrDefault();
                    if (account != null)
                    {
                        accessControlToken["AccountType"] = account.Account_Name;
                    }
                    else
                    {
                        accessControlToken["AccountType"] = acc;
                    }

                    // The column receives eachEntry.permissionMask whether or not an account with
                    // that id is found.
                    var acc_p = eachEntry.permissionMask;
                    var account_p = TreeModelData.Instance.OBIEE_ACCOUNTS.Where(r => r.Account_id == acc_p.ToString()).FirstOrDefault();

                    if (account_p != null)
                    {
                        accessControlToken["PermissionMask"] = eachEntry.permissionMask;
                    }
                    else
                    {
                        accessControlToken["PermissionMask"] = acc_p;
                    }

                    dtAccessControlTokens.Rows.Add(accessControlToken);
                }

            }
            else
            {
                var catalog12 = (Data.Service_12C.CatalogObject)catalog;
                foreach (var eachEntry in catalog12.itemInfo.acl.accessControlTokens)
                {
                    accessControlToken = dtAccessControlTokens.NewRow();
                    // Prefers the account's displayName and falls back to its name when the
                    // display name is null or empty.
                    var displayname = eachEntry.account.displayName;
                    if (string.IsNullOrEmpty(displayname))
                    {
                        displayname = eachEntry.account.name;
                    }
                    accessControlToken["AccountName"] = displayname;
                    var acc = eachEntry.account.accountType;
                    var account = TreeModelData.Instance.OBIEE_ACCOUNTS.Where(r => r.Account_id == acc.ToString()).FirstOrDefault();
                    if (account != null)
                    {
                        accessControlToken["AccountType"] = account.Account_Name;
                    }
                    else
                    {
                        accessControlToken["AccountType"] = acc;
                    }

                    var acc_p = eachEntry.permissionMask;
                    var account_p = TreeModelData.Instance.OBIEE_ACCOUNTS.Where(r => r.Account_id == acc_p.ToString()).FirstOrDefault();

                    if (account_p != null)
                    {
                        accessControlToken["PermissionMask"] = eachEntry.permissionMask;
                    }
                    else
                    {
                        accessControlToken["PermissionMask"] = acc_p;
                    }

                    dtAccessControlTokens.Rows.Add(accessControlToken);

                }

            }


            accessControlTokensXMl = new StringWriter();
            // The table is attached only after all rows are added, and the set is serialized in a
            // single WriteXml call.
            dsAccessControlTokens.Tables.Add(dtAccessControlTokens);
            dsAccessControlTokens.WriteXml(accessControlTokensXMl);
            return accessControlTokensXMl.ToString();
        }

        /// <summary>
        /// Produces a single-row Audit table holding the owner and the created, modified and
        /// accessed dates of the catalog item, serialized as XML. Names containing spaces, such as
        /// "Audit Data" and "Created Date", are written in XML-encoded form, with each space
        /// becoming _x0020_.
        /// </summary>
        public string CatalogAuditData(object catalog)
        {

            StringWriter auditDataXMl = null;
            DataSet dsAuditData = new DataSet("Audit Data");
            DataTable dtAuditData = new DataTable("Audit");
            dtAuditData.Columns.Add(new DataColumn("Owner"));
            dtAuditData.Columns.Add(new DataColumn("Created Date"));
            dtAuditData.Columns.Add(new DataColumn("Updated Date"));
            dtAuditData.Columns.Add(new DataColumn("Last Accessed Date"));
            DataRow auditData = dtAuditData.NewRow();
            if (bIModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
            {
                var catalog10 = (Data.Service_10G.CatalogObject)catalog;
                // In the 10G shape the owner lives on the ACL. When the ACL or its owner is null,
                // Owner stays DBNull and WriteXml omits that element.
                if (catalog10.itemInfo.acl != null && catalog10.itemInfo.acl.owner != null)
                {
                    auditData["Owner"] = catalog10.itemInfo.acl.owner.name.ToString();
                }
                auditData["Created Date"] = catalog10.itemInfo.created;
                auditData["Updated Date"] = catalog10.itemInfo.lastModified;
                auditData["Last Accessed Date"] = catalog10.itemInfo.accessed;
                dtAuditData.Rows.Add(auditData);
            }
            else
            {
                var catalog12 = (Data.Service_12C.CatalogObject)catalog;
                // In the 12C shape the owner is read from itemInfo directly, with no null check,
                // so itemInfo.owner must be present.
                var displayname = catalog12.itemInfo.owner.displayName;
                if (string.IsNullOrEmpty(displayname))
                {
                    displayname = catalog12.itemInfo.owner.name;
                }
                auditData["Owner"] = displayname.ToString();
                auditData["Created Date"] = catalog12.itemInfo.created;
                auditData["Updated Date"] = catalog12.itemInfo.lastModified;
                auditData["Last Accessed Date"] = catalog12.itemInfo.accessed;
                dtAuditData.Rows.Add(auditData);
            }


            auditDataXMl = new StringWriter();
            dsAuditData.Tables.Add(dtAuditData);
            dsAuditData.WriteXml(auditDataXMl);
            return auditDataXMl.ToString();
        }

        /// <summary>
        /// Returns display XML for a Tableau catalog node: a placeholder element for projects, the
        /// workbook XML fetched from the service for workbooks, and an empty string for any other
        /// model type.
        /// </summary>
        private string GetTableauCatalogXml(BIModel model, BIModel targetConnection)
        {
            string xml = string.Empty;
            model.ModelType = ModelType;
            switch (model.ModelType)
            {
                case BIModelType.TableauProject:
                    // A project has no content to show, so the result is a single <project
                    // id="..."> element holding fixed text.
                    XmlDocument catalogProject = new XmlDocument(); XmlElement element = catalogProject.CreateElement("project");
                    element.SetAttribute("id", model.Project_Id);
                    element.InnerXml = "No Data available to view";
                    catalogProject.AppendChild(element);
                    // Because the writer targets a StringWriter, the XML declaration that
                    // XmlWriter emits names utf-16.
                    using (System.IO.StringWriter projectWriter = new System.IO.StringWriter())
                    using (var xmlProjectWriter = System.Xml.XmlWriter.Create(projectWriter))
                    {
                        catalogProject.WriteTo(xmlProjectWriter);
                        // Flush pushes buffered output into the StringWriter before its builder is
                        // read.
                        xmlProjectWriter.Flush();
                        xml = projectWriter.GetStringBuilder().ToString();
                    }
                    break;
                case BIModelType.TableauWorkbook:
                    // The workbook request authenticates with the target connection's session, so
                    // that session is copied onto the model first.
                    model.SessionId = targetConnection.SessionId;
                    xml = TableauServiceContext.Instance.GetWorkBookXml(model, targetConnection.SiteId, model.Workbook_id);
                    if (!string.IsNullOrEmpty(xml))
                    {
                        xml = Common.Helper.XmlHelper.ReAlignxml(xml);
                    }
                    // Only an exact single-quoted declaration is rewritten: '<?xml version='1.0'
                    // encoding='utf-8'?>' becomes the double-quoted form, and the result is also
                    // trimmed. Any other prefix is returned unchanged.
                    if (xml.Trim().StartsWith("<?xml version='1.0' encoding='utf-8'?>"))
                    {
                        xml = xml.Trim().Replace("<?xml version='1.0' encoding='utf-8'?>", "<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                    }
                    break;

                default:
                    break;
            }
            return xml;
        }

        /// <summary>
        /// Downloads report content through PowerBIServiceContext with the model's own site and
        /// workbook ids.
        /// </summary>
        private string GetPowerbiCatalogXmlNormal(BIModel model, BIModel targetConnection, Microsoft.PowerBI.Api.PowerBIClient pbiClient)
        {
            string reportXml = string.Empty;


            reportXml = Selvivik.Data.PowerBIServiceContext.Instance.DownloadPBIXNormal(model, model.SiteId, model.Workbook_id, pbiClient);

            // ReAlignxml runs only on a non-empty result that does not start with "ERROR:" and
            // only when the model's software type is not POWER_BI. Otherwise the download text is
            // returned as is, including any error text.
            if (!reportXml.StartsWith("ERROR:") && !string.IsNullOrEmpty(reportXml)
                                                      && model.BI_Type.softwareType != BISoftware.POWER_BI)
            {
                reportXml = Common.Helper.XmlHelper.ReAlignxml(reportXml);
            }

            return reportXml;
        }


        /// <summary>
        /// Returns audit XML for a Tableau node: an empty DummyAudit table for projects, and
        /// flattened revision rows for workbooks.
        /// </summary>
        private string GetTableauAuditsXml(BIModel model, BIModel targetConnection)
        {
            string fileXml = string.Empty;
            model.ModelType = ModelType;
            switch (model.ModelType)
            {
                case BIModelType.TableauProject:
                    DataTable catalogProject = new DataTable(); catalogProject.TableName = "DummyAudit";
                    System.IO.StringWriter projectWriter = new System.IO.StringWriter();
                    catalogProject.WriteXml(projectWriter);
                    fileXml = projectWriter.ToString();
                    projectWriter.Flush();
                    projectWriter.Close();
                    projectWriter.Dispose();


                    break;
                case BIModelType.TableauWorkbook:
                    model.SessionId = targetConnection.SessionId;
                    // The revision list is fetched with the arguments 1000 and 1 as given, then
                    // reduced to one row per revision and publisher pair.
                    fileXml = TableauServiceContext.Instance.GetWorkBookRevisions(model, targetConnection.SiteId, model.Workbook_id, 1000, 1);
                    if (!string.IsNullOrEmpty(fileXml))
                    {
                        fileXml = ParseTableauAuditTables(fileXml);
                    }
                    break;

                default:
                    break;
            }
            // ReAlignxml is applied to every outcome, including the empty string returned for
            // unhandled model types.
            fileXml = Common.Helper.XmlHelper.ReAlignxml(fileXml);
            return fileXml;
        }

        /// <summary>
        /// Returns permission XML for a Tableau project or workbook, flattened into
        /// PermissionDetails rows. The session is set before the switch because both cases call the
        /// service.
        /// </summary>
        private string GetTableauPermissionsXml(BIModel model, BIModel targetConnection)
        {
            string fileXml = string.Empty;
            model.ModelType = ModelType;
            model.SessionId = targetConnection.SessionId;
            switch (model.ModelType)
            {
                case BIModelType.TableauProject:
                    fileXml = TableauServiceContext.Instance.GetProjectPermissions(model, targetConnection.SiteId, model.Project_Id);
                    if (!string.IsNullOrEmpty(fileXml))
                    {
                        fileXml = ParseTableauPermissionTables(fileXml);
                    }
                    break;
                case BIModelType.TableauWorkbook:

                    fileXml = TableauServiceContext.Instance.GetWorkBookPermissions(model, targetConnection.SiteId, model.Workbook_id, 1000, 1);
                    if (!string.IsNullOrEmpty(fileXml))
                    {
                        fileXml = ParseTableauPermissionTables(fileXml);
                    }
                    break;

                default:
                    break;
            }
            fileXml = Common.Helper.XmlHelper.ReAlignxml(fileXml);
            return fileXml;
        }

        /// <summary>
        /// Turns the revisions XML into an AuditDetails table with the revision number, publish
        /// date and publisher name and id.
        /// </summary>
        private string ParseTableauAuditTables(string auditXml)
        {
            XmlReaderSettings rs = new XmlReaderSettings();
            // With no resolver, no external DTDs or entities are fetched. Inline DTDs are still
            // parsed, and entity expansion is capped at 1024 characters.
            rs.XmlResolver = null;
            rs.DtdProcessing = DtdProcessing.Parse;
            rs.ProhibitDtd = false;
            rs.MaxCharactersFromEntities = 1024;
            DataSet docSet = new DataSet();
            using (XmlReader reader = XmlReader.Create(new StringReader(auditXml), rs))
            {
                // ReadXml infers one table per nested element and links each child row to its
                // parent through a generated integer <parent>_Id column. That is how publisher
                // rows carry revision_Id.
                docSet.ReadXml(reader);
            }
            DataTable dtRevisions = docSet.Tables["revision"];
            DataTable dtPublisher = docSet.Tables["publisher"];
            DataTable dtFinal = new DataTable();
            dtFinal.Columns.Add("Revision Number", typeof(string));
            dtFinal.Columns.Add("Publish Date", typeof(string));
            dtFinal.Columns.Add("Publisher", typeof(string));
            dtFinal.Columns.Add("Publisher Id", typeof(string));
            // The query is lazy: LoadDataRow adds rows to dtFinal only when the query is
            // enumerated. With no primary key on dtFinal, every call adds a new row. For example,
            // a revision with revision_Id 0 and a publisher with revision_Id 0 give one row.
            var temp = from revision in dtRevisions.AsEnumerable()
                       join publisher in dtPublisher.AsEnumerable() on revision.Field<int>("revision_Id") equals publisher.Field<int>("revision_Id")
                       select dtFinal.LoadDataRow(new object[] {revision.Field<string>("revisionNumber"),
                                                                                revision.Field<string>("publishedAt"),
                                                                                publisher.Field<string>("name"),
                                                                                publisher.Field<string>("id")}
                                                , false);

            // Enumerating here fills the rows and copies them into a new table. CopyToDataTable
            // throws when the join produces no rows, so at least one revision must have a
            // publisher.
            dtFinal = temp.CopyToDataTable();
            // The table name becomes the element name of each row in the output.
            dtFinal.TableName = "AuditDetails";
            dtFinal.AcceptChanges();
            var version = string.Empty;
            System.IO.StringWriter revisionWriter = new System.IO.StringWriter();
            dtFinal.WriteXml(revisionWriter);
            version = revisionWriter.ToString();
            revisionWriter.Flush();
            revisionWriter.Close();
            revisionWriter.Dispose();
            return version;
        }

        /// <summary>
        /// Joins grantee, capability-set and capability tables so that each group or user grantee
        /// gets one row per capability. The output columns are filled in order with the grantee
        /// name, grantee id, capability name and capability mode.
        /// </summary>
        private string ParseTableauPermissionTables(string permissionsXml)
        {
            XmlReaderSettings rs = new XmlReaderSettings();
            rs.XmlResolver = null;
            rs.DtdProcessing = DtdProcessing.Parse;
            rs.ProhibitDtd = false;
            rs.MaxCharactersFromEntities = 1024;
            DataSet docSet = new DataSet();
            using (XmlReader reader = XmlReader.Create(new StringReader(permissionsXml), rs))
            {
                docSet.ReadXml(reader);
            }
            // A lookup returns null when the XML has no such element, which is why groups and
            // users are each processed only if their table exists.
            DataTable dtGroups = docSet.Tables["granteeCapabilities"];
            DataTable dtUsers = docSet.Tables["user"];
            DataTable dtAdGroups = docSet.Tables["group"];
            DataTable dtGroupCapabilities = docSet.Tables["Capabilities"];
            DataTable dtCapabilities = docSet.Tables["capability"];
            DataTable dtFinal = new DataTable();
            dtFinal.Columns.Add("Type", typeof(string));
            dtFinal.Columns.Add("id", typeof(string));
            dtFinal.Columns.Add("name", typeof(string));
            dtFinal.Columns.Add("mode", typeof(string));
            if (dtAdGroups != null)
            {
                // The site's group list is loaded first so that group ids can be matched to names.
                TableauServiceContext.Instance.LoadGroupsForSite(bIModel, bIModel.SiteId);
                // The inferred group table has no name column of its own, so one is added here;
                // adding it when one already exists would throw.
                dtAdGroups.Columns.Add("name", typeof(string));
                foreach (DataRow row in dtAdGroups.Rows)
                {
                    // Groups without a match keep a DBNull name, which Field<string> reads as
                    // null.
                    var account = TableauServiceContext.Instance.SiteGroupsCollection.Where(g => g.Account_id.Equals(row["id"].ToString())).FirstOrDefault();
                    if (account != null)
                    {
                        row["name"] = account.Account_Name;
                    }
                }

                dtAdGroups.AcceptChanges();
                // Each grantee links its capability set and group through granteeCapabilities_Id,
                // and each capability links to its set through capabilities_Id.
                var tempGroup = from grantee in dtGroups.AsEnumerable()
                                 join capabilities in dtGroupCapabilities.AsEnumerable() on grantee.Field<int>("granteeCapabilities_Id") equals capabilities.Field<int>("granteeCapabilities_Id")
                                 join groups in dtAdGroups.AsEnumerable() on capabilities.Field<int>("granteeCapabilities_Id") equals groups.Field<int>("granteeCapabilities_Id")
                                 join capability in dtCapabilities.AsEnumerable() on capabilities.Field<int>("capabilities_Id") equals capability.Field<int>("capabilities_Id")
                                 select dtFinal.LoadDataRow(new object[] {groups.Field<string>("name"),
                                                                                groups.Field<string>("id"),
                                                                                capability.Field<string>("name"),
                                                                                capability.Field<string>("mode")}
                                                 , false);
                // The copy is not kept; enumerating it is what loads the group rows into dtFinal.
                // It throws if no group row joins.
                tempGroup.CopyToDataTable();
            }
            if (dtUsers != null)
            {
                // Users are looked up on the first child model's site, so bIModel.Children must
                // have at least one element.
                TableauServiceContext.Instance.LoadUsersForSite(this.bIModel.Children[0], this.bIModel.Children[0].SiteId);
                dtUsers.Columns.Add("name", typeof(string));
                foreach (DataRow row in dtUsers.Rows)
                {
                    var account = TableauServiceContext.Instance.SiteUsersCollection.Where(g => g.Account_id.Equals(row["id"].ToString())).FirstOrDefault();
                    // Users with no match get an empty name instead of DBNull.
                    row["name"] = account != null ? account.Account_Name : string.Empty;
                }
                var tempUsers = from grantee in dtGroups.AsEnumerable()
                                    join capabilities in dtGroupCapabilities.AsEnumerable() on grantee.Field<int>("granteeCapabilities_Id") equals capabilities.Field<int>("granteeCapabilities_Id")
                                    join users in dtUsers.AsEnumerable() on capabilities.Field<int>("granteeCapabilities_Id") equals users.Field<int>("granteeCapabilities_Id")
                                    join capability in dtCapabilities.AsEnumerable() on capabilities.Field<int>("capabilities_Id") equals capability.Field<int>("capabilities_Id")
                                    select dtFinal.LoadDataRow(new object[] {users.Field<string>("name"),
                                                                                users.Field<string>("id"),
                                                                                capability.Field<string>("name"),
                                                                                capability.Field<string>("mode")}
                                                     , false);
                // As with groups, enumeration appends the user rows to dtFinal after the group
                // rows.
                tempUsers.CopyToDataTable();
            }
            // Each row is written as a PermissionDetails element. If neither a group table nor a
            // user table exists, the output holds no rows.
            dtFinal.TableName = "PermissionDetails";
            dtFinal.AcceptChanges();
            permissionsXml = string.Empty;
            System.IO.StringWriter permissionWriter = new System.IO.StringWriter();
            dtFinal.WriteXml(permissionWriter);
            permissionsXml = permissionWriter.ToString();
            permissionWriter.Flush();
            permissionWriter.Close();
            permissionWriter.Dispose();
            return permissionsXml;
        }

        /// <summary>
        /// Name of the user the run is performed as, bound through change notification.
        /// </summary>
        public string RunUser
        {
            get
            {
                // The getter replaces null with an empty string, so it never returns null.
                if (string.IsNullOrEmpty(_runUser))
                {
                    _runUser = string.Empty;
                }
                return _runUser;
            }
            set
            {
                _runUser = value;
                OnPropertyChanged(() => RunUser);
            }
        }
    }
}
