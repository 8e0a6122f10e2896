/*
 * Observable list of emailTemp that copies items in with Add, keeping the source order. A null
 * list throws when enumerated, and null entries inside a list are added as they are. Only the
 * single-item constructor skips a null item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.Entities
{
     public class emailTempCollection : ObservableCollection<emailTemp>
     {
        public emailTempCollection()
        {
        }

        public emailTempCollection(List<emailTemp> list)
        {
            foreach (var item in list)
            {
                this.Add(item);
            }
        }

        public emailTempCollection(IEnumerable<emailTemp> list)
        {
            foreach (var item in list)
            {
                this.Add(item);
            }
        }

        public emailTempCollection(emailTemp item)
        {
            if (item != null)
            {
                this.Add(item);
            }
        }
    }
}
