namespace Selvivik.Data
{
    using System.Linq;
    using Selvivik.Entities;

    public partial class TableauServiceContext
    {
        /// <summary>
        /// A tree node for a listed project, workbook or view: type, image, children and model type
        /// come from the BiLookup entry whose Signature matches the item's Tag (lowercased,
        /// trimmed), or the entry with an empty Signature. Null when no entry gives a type.
        /// </summary>
        private BIModel ConvertItemInfoToBIModel(string path, BIModel item)
        {
            BIModel biModel = null;
            string signature = item.Tag == null ? string.Empty : item.Tag.ToString().ToLower().Trim();
            BILookup biLookup = BiLookup.Where(l => l.Signature.Equals(signature)).FirstOrDefault();
            if (biLookup == null) { biLookup = BiLookup.Where(l => l.Signature.Equals(string.Empty)).FirstOrDefault(); }
            if (biLookup != null && !string.IsNullOrEmpty(biLookup.Type))
            {
                biModel = new BIModel
                {
                    Id = item.Id,
                    Name = item.Name,
                    Image = biLookup.Image,
                    Type = biLookup.Type,
                    HasChildren = biLookup.HasChild,
                    Paths = item.Id.ToString(),
                    sap_item_CUID = item.sap_item_CUID,
                    ModelType = biLookup.ModelType,
                    Parent_Paths = path + "/" + item.Name,
                };
                if (item.Owner != null)
                {
                    biModel.Owner = item.Owner;
                }
                biModel.CreatedDate = item.CreatedDate;
                biModel.ToolTip = "Owner: " + biModel.Owner + "\r\n" + "Created Date: " + biModel.CreatedDate.ToString();
            }
            return biModel;
        }
    }
}
