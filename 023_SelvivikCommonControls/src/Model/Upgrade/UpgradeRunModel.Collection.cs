/*
 * Keeps observable lists of upgrade run models, plus a menu node type that nests further nodes.
 * Items enter the collection one at a time through the base Add, whether it is seeded from one
 * model or a sequence or appended from another collection.
 */
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public partial class UpgradeRunModel : SelvivikViewModelBase, IDisposable
    {
    }

    public class UpgradeRunModelCollection : ObservableCollection<UpgradeRunModel>
    {
        public UpgradeRunModelCollection()
        { }

        /// <summary>
        /// Appends in the other collection's order; passing this same collection throws, since it
        /// changes while being enumerated.
        /// </summary>
        public void Add(UpgradeRunModelCollection collection)
        {
            foreach (var eachitem in collection)
            {
                base.Add(eachitem);
            }
        }

        public UpgradeRunModelCollection(UpgradeRunModel model)
        {
            base.Add(model);
        }

        public UpgradeRunModelCollection(IEnumerable<UpgradeRunModel> collection)
        {
            foreach (var eachitem in collection)
            {
                base.Add(eachitem);
            }
        }
    }

    public class UPGMenuItem
    {
        public string Header { get; set; }
        public string PreviewHeader { get; set; }
        public ObservableCollection<UPGMenuItem> Children { get; set; }
        public UPGMenuItem()
        {
            // Starts empty, so a new node has an empty child list rather than null.
            Children = new ObservableCollection<UPGMenuItem>();
        }
    }
}
