using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Selvivik.Entities
{
    /// <summary>
    /// Observable list of BI models: a connection's tree level, a favourites list or a selection.
    /// </summary>
    public class BIModelCollection : ObservableCollection<BIModel>
    {
        public BIModelCollection()
        {
        }

        public BIModelCollection(IEnumerable<BIModel> models)
        {
            foreach (BIModel model in models)
                Add(model);
        }

        public BIModelCollection(BIModel model)
        {
            Add(model);
        }

        /// <summary>
        /// The first model marked selected, or null.
        /// </summary>
        public BIModel SelectedModel
        {
            get { return this.FirstOrDefault(p => p.IsSelected); }
        }

        public void AddItem(BIModel model)
        {
            Add(model);
        }

        public void AddRange(IEnumerable<BIModel> models)
        {
            foreach (BIModel model in models.ToList())
                Add(model);
        }

        public void AddCollection(List<BIModel> models)
        {
            AddRange(models);
        }

        /// <summary>
        /// Every model of the tree under this list, depth first: each model, then the models the
        /// selector gives for it, and so on down.
        /// </summary>
        public IEnumerable<BIModel> FindItem(Func<BIModel, IEnumerable<BIModel>> children)
        {
            return Flatten(this, children);
        }

        private static IEnumerable<BIModel> Flatten(IEnumerable<BIModel> models, Func<BIModel, IEnumerable<BIModel>> children)
        {
            foreach (BIModel model in models.ToList())
            {
                yield return model;
                IEnumerable<BIModel> below = children(model);
                if (below != null)
                    foreach (BIModel child in Flatten(below, children))
                        yield return child;
            }
        }
    }
}
