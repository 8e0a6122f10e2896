/*
 * Keeps one lazily created shared context for Tableau access. It holds the user name and id, a
 * parallel catalog count that can fall back to configuration, and a lookup table that maps Tableau
 * item kinds to tree node types and icons. The private constructor fills that table once, so every
 * caller of Instance sees the same five entries unless BiLookup is replaced.
 * Supported_Api_Versions reads version pairs from an XML file next to the executable. If reading
 * fails, it builds a built-in list and tries to save it to that file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Xml;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.Entities;
using Newtonsoft.Json;
using System.Net.WebSockets;
using System.Net.Security;
using CrystalDecisions.Enterprise;
using System.Net.NetworkInformation;

namespace Selvivik.Data
{
    [Serializable]
    public partial class TableauServiceContext
    {
        /// <summary>
        /// Set on the first read of Instance and kept for the rest of the process.
        /// </summary>
        private static TableauServiceContext instance;

        public List<BILookup> BiLookup
        {
            get { return _biLookup; }
            set { _biLookup = value; }
        }
        /// <summary>
        /// The first get builds the context, which also fills the lookup table. Every later get
        /// returns that same object.
        /// </summary>
        public static TableauServiceContext Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TableauServiceContext();
                }
                return instance;
            }
        }

        private string _ActualUserName;
        private string _user_cuid;

        /// <summary>
        /// The getter reads configuration only when the stored value is below 1. If the setting
        /// text is not a number, TryParse leaves 0, so 0 is returned and the next get reads
        /// configuration again. If the lookup or ToString throws, the value becomes 5.
        /// </summary>
        public int ParallelCatalogCount
        {
            get
            {
                if (_ParallelCatalogCount < 1)
                {
                    try
                    {
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["ParallelCatalogCount"].ToString(),
                             out _ParallelCatalogCount);
                    }
                    catch
                    {
                        _ParallelCatalogCount = 5;
                    }
                }
                return _ParallelCatalogCount;
            }
            set
            {
                _ParallelCatalogCount = value;
            }
        }

        /// <summary>
        /// Because this starts at 5, configuration is read only after a caller assigns 0 or less;
        /// for example, setting 0 with "8" configured makes the next get return 8.
        /// </summary>
        private int _ParallelCatalogCount = 5;

        public string ActualUserName
        {
            get
            {
                // A stored null is turned into an empty string, so callers never get null back.
                if (string.IsNullOrEmpty(_ActualUserName))
                {
                    _ActualUserName = string.Empty;
                }
                return _ActualUserName;
            }
            set
            {
                _ActualUserName = value;
            }
        }
        public string user_cuid
        {
            get
            {
                // Same rule as ActualUserName: null becomes empty on the next read.
                if (string.IsNullOrEmpty(_user_cuid))
                {
                    _user_cuid = string.Empty;
                }
                return _user_cuid;
            }
            set
            {
                _user_cuid = value;
            }
        }

        private List<BILookup> _biLookup = new List<BILookup>();
        List<OBIEEAccounts> _siteUsersCollection = null;
        List<OBIEEAccounts> _siteGroupsCollection = null;
        private TableauServiceContext()
        {

            // The entry with an empty Signature is the root folder. Site and project entries are
            // folders that have children. A view is a leaf report. A workbook is a dashboard page
            // that has children.
            _biLookup.Add(new BILookup()
            {
                Signature = string.Empty,
                Type = "Folder",
                HasChild = true,
                Image = "/Selvivik.Controls;component/Resources/Icons/Folder.png",
                ModelType = BIModelType.BIInstanceAccess,
            });
            _biLookup.Add(new BILookup()
            {
                Signature = "site",
                Type = "Folder",
                HasChild = true,
                Image = "/Selvivik.Controls;component/Resources/Icons/Folder.png",
                ModelType = BIModelType.BIInstanceAccess,
            });
            _biLookup.Add(new BILookup()
            {
                Signature = "project",
                Type = "Folder",
                HasChild = true,
                Image = "/Selvivik.Controls;component/Resources/Icons/Folder.png",
                ModelType = BIModelType.BIInstanceAccess,
            });
            _biLookup.Add(new BILookup()
            {
                Signature = "view",
                Type = "Report",
                HasChild = false,
                Image = "/Selvivik.Controls;component/Resources/Icons/Report.gif",
                ModelType = BIModelType.BIReport,
            });
            _biLookup.Add(new BILookup()
            {
                Signature = "workbook",
                Type = "Dashboard Page",
                HasChild = true,
                Image = "/Selvivik.Controls;component/Resources/Icons/DashboardPage.gif",
                ModelType = BIModelType.WidgetPage,
            });
        }

        public List<TableauVersionInfo> Supported_Api_Versions()
        {
            List<TableauVersionInfo> versions = new List<TableauVersionInfo>();
            // The file is looked up in the executing directory, so each install keeps its own
            // list.
            string versionFile = Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.ExecutingDirectory, "TableauVersion.xml");
            try
            {
                string serializedXMLString = System.IO.File.ReadAllText(versionFile);
                versions = XmlHelper.Deserialize<List<TableauVersionInfo>>(serializedXMLString);
            }
            catch (Exception)
            {
                // Each entry is two parts joined by ':'. For "2.8:10.5", the split gives
                // ["2.8","10.5"], and the constructor is called as ("10.5","2.8"), so the
                // right-hand part is passed first. Entries run newest first, and "2.0" pairs with
                // several right-hand values.
                string[] versionStrings = new string[] { "2.8:10.5", "2.7:10.4", "2.6:10.3", "2.5:10.2", "2.4:10.1", "2.3:10.0", "2.2:9.3", "2.1:9.2", "2.0:9.1", "2.0:9.0.1", "2.0:9.0", "2.0:8.3" };
                foreach (string version in versionStrings)
                {
                    var stringParts = version.Split(':');
                    versions.Add(new TableauVersionInfo(stringParts[1], stringParts[0]));
                }
                // This runs only when the version file is missing or unreadable. Writing the
                // defaults back means later calls read the file instead of rebuilding the list. If
                // the save throws, the defaults are still returned.
                try
                {
                    // The serialized text is parsed into an XmlDocument only so it can be saved to
                    // the file path.
                    string xmlContent = XmlHelper.Serialize(versions);
                    var xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(xmlContent);
                    xmlDoc.Save(versionFile);
                }
                catch (Exception)
                {
                }
            }
            // Returns either the file's contents or the built-in defaults; a failed save does not
            // change the result.
            return versions;
        }
    }
}
