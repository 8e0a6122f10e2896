/*
 * An observable collection of LabelModel, which can be seeded from a list, any sequence or one
 * item, with items added in source order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.Entities
{
    public class LabelModelCollection : ObservableCollection<LabelModel>
    {
        public LabelModelCollection()
            : base()
        {
        }
        public LabelModelCollection(List<LabelModel> list)
            : base()
        {           
            foreach (var item in list)
            {
                this.Add(item);
            }
        }
        public LabelModelCollection(IEnumerable<LabelModel> list)
            : base()
        {
            foreach (var item in list)
            {
                this.Add(item);
            }
        }
        public LabelModelCollection(LabelModel item)
        {
            // A null item leaves the collection empty, while the list constructors add any null
            // entries just as they find them.
            if (item != null)
            {
                this.Add(item);
            }
        }
    }
}
