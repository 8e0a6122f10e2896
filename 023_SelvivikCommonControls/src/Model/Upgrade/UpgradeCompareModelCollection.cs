/*
 * An observable list of comparison models that can be built from one model or from a sequence, and
 * that can take another collection appended. Items go in one at a time through the base Add, so
 * their order is kept and each addition raises its own change notification.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public class UpgradeCompareModelCollection: ObservableCollection<UpgradeCompareModel>
    {

        public UpgradeCompareModelCollection()
        {

        }

        public UpgradeCompareModelCollection(UpgradeCompareModel model)
            : base()
        {
            base.Add(model);
        }

        public void Add(UpgradeCompareModelCollection collection)
        {
            foreach (UpgradeCompareModel one in collection)
            {
                base.Add(one);
            }
        }
        

        public UpgradeCompareModelCollection(IEnumerable<UpgradeCompareModel> collection)
            : base()
        {
            foreach (UpgradeCompareModel one in collection)
            {
                base.Add(one);
            }
        }

    }
}
