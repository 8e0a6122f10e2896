/*
 * Holds BIP_PromptModel items in a change-notifying collection, created empty or seeded with one
 * item, and able to append another collection's items.
 */
using System.Collections.ObjectModel;

namespace Selvivik.Data
{
    public class BIP_PromptModelCollection : ObservableCollection<BIP_PromptModel>
    {
        public BIP_PromptModelCollection()
            : base()
        {

        }

        public BIP_PromptModelCollection(BIP_PromptModel model)
            : base()
        {
            this.Add(model);
        }

        public void Add(BIP_PromptModelCollection collection)
        {
            foreach (var item in collection)
            {
                // Adding items one at a time raises a separate Add notification for each appended
                // item.
                base.Add(item);
            }
        }
    }
}
