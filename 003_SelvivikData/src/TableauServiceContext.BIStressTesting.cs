using System.Collections.Generic;
using Selvivik.Entities;

namespace Selvivik.Data
{
    public partial class TableauServiceContext
    {
        /// <summary>
        /// Loads a node's children (a workbook's views, a project's workbooks) from the server into
        /// model.Children, the way the other BI service contexts do; HasChildren tells whether any
        /// were found.
        /// </summary>
        public void GetChildren(BIModel model)
        {
            List<BIModel> children = GetBIModelChildren(model);
            if (model.Children == null)
            {
                model.Children = new BIModelCollection();
            }
            children.ForEach(f => model.Children.Add(f));
            model.HasChildren = model.Children.Count > 0;
        }
    }
}
