using System.Collections.Generic;

namespace Selvivik.Entities
{
    public partial class BIModel
    {
        /// <summary>How the Power BI access token is taken.</summary>
        public Selvivik.Data.AuthType Auth_Type { get; set; }

        /// <summary>The resource the Power BI access token is asked for.</summary>
        public string ResourceUrl { get; set; }

        /// <summary>The application (client) id the Power BI access token is asked with.</summary>
        public string ClientId { get; set; }

        /// <summary>The authority (sign-in address of the tenant) an authorization code is asked from.</summary>
        public string Authority { get; set; }

        /// <summary>The application key of a service principal sign-in.</summary>
        public string AppKey { get; set; }

        /// <summary>The client secret of a service principal sign-in.</summary>
        public string ClientSecret { get; set; }

        /// <summary>The refresh token that came with the last authorization code.</summary>
        public string RefreshToken { get; set; }

        /// <summary>The access token last recorded; a token that differs from it is taken again.</summary>
        public string PreviousAccessToken { get; set; }

        /// <summary>Why the last sign-in could not run.</summary>
        public string ErrorMessage { get; set; }

        /// <summary>The address of the query service the connection's filters are read through.</summary>
        public string IPAddress { get; set; }

        /// <summary>The key the query service takes with a request.</summary>
        public string APIKey { get; set; }

        /// <summary>The id the query service knows the connection by.</summary>
        public string ConnectionId { get; set; }

        /// <summary>The BI tool versions of the connection, the newest last.</summary>
        public List<string> BIToolVersionList { get; set; }

        /// <summary>The password that goes with ActualUserName.</summary>
        public string ActualPassword
        {
            get { return Password; }
        }

        /// <summary>
        /// Detaches a catalog node from the tag it was shown with, before it is tagged again.
        /// </summary>
        public void SetbimodeltagNull()
        {
            Tag = null;
        }

        /// <summary>The catalog items a 10g query service lists under Folder, as tree nodes.</summary>
        public List<BIModel> CreateUsingItems(Selvivik.Data.Service_10G.ItemVec items)
        {
            List<BIModel> list = new List<BIModel>();
            foreach (Selvivik.Data.Service_10G.ItemInfo it in items.item)
                list.Add(CreateUsingItem(it.caption, it.path, it.type == Selvivik.Data.Service_10G.ItemInfoType.Folder, it.owner == null ? null : it.owner.name, it.created, it.lastModified, it.accessed));
            return list;
        }

        /// <summary>The catalog items an 11g query service lists under Folder, as tree nodes.</summary>
        public List<BIModel> CreateUsingItemsInfo(Selvivik.Data.Service_11G.ItemInfoVec items)
        {
            List<BIModel> list = new List<BIModel>();
            foreach (Selvivik.Data.Service_11G.ItemInfo it in items.itemInfo)
                list.Add(CreateUsingItem(it.caption, it.path, it.type == Selvivik.Data.Service_11G.ItemInfoType.Folder, it.owner == null ? null : it.owner.name, it.created, it.lastModified, it.accessed));
            return list;
        }

        /// <summary>The catalog items a 12c query service lists under Folder, as tree nodes.</summary>
        public List<BIModel> CreateUsingItemsInfo(Selvivik.Data.Service_12C.ItemInfoVec items)
        {
            List<BIModel> list = new List<BIModel>();
            foreach (Selvivik.Data.Service_12C.ItemInfo it in items.itemInfo)
                list.Add(CreateUsingItem(it.caption, it.path, it.type == Selvivik.Data.Service_12C.ItemInfoType.Folder, it.owner == null ? null : it.owner.name, it.created, it.lastModified, it.accessed));
            return list;
        }

        private BIModel CreateUsingItem(string caption, string path, bool isFolder, string owner, System.DateTime? created, System.DateTime? modified, System.DateTime? accessed)
        {
            BIModel bi = new BIModel
            {
                Name = caption,
                Paths = path,
                HasChildren = isFolder,
                Owner = owner,
                CreatedDate = created,
                ModifiedDate = modified,
                AccessedDate = accessed,
            };
            if (isFolder)
                bi.ModelType = BIModelType.Folder;
            bi.ToolTip = "Owner: " + bi.Owner + "\r\nCreated Date: " + bi.CreatedDate.ToString() + "\r\nModified Date: " + bi.ModifiedDate.ToString() + "\r\nLast Accessed Date: " + bi.AccessedDate.ToString();
            return bi;
        }
    }
}
