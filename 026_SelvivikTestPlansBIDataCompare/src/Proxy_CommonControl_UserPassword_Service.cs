using System.Linq;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.TestPlans.BIDataCompare
{
    /// <summary>Looks up the BI connections of the connection tree.</summary>
    public class Proxy_CommonControl_UserPassword_Service
    {
        /// <summary>The tree's BI connection of that name, or null.</summary>
        public BIModel GetBIModel_By_ConnectionName(string name)
        {
            var root = TreeModelData.Instance.Collection.FirstOrDefault();
            return root == null ? null : root.Children.OfType<BIModel>().FirstOrDefault(m => m.Name == name);
        }
    }
}
