/*
 * An observable list of WebResponseModel items, so a bound grid updates as items are added, with
 * helpers that flatten other collections into it. The constructors and the Add and AddRange
 * overloads all append one item at a time through the base Add, and each append raises its own
 * change notification. The constructor that takes a sequence of collections skips a null argument.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model.Stress
{
    public class WebResponseModelCollection : ObservableCollection<WebResponseModel>
    {
        public WebResponseModelCollection(IEnumerable<WebResponseModelCollection> iEnumerable)
        {
            if (iEnumerable != null)
            {
                AddRange(iEnumerable);
            }
        }
        public WebResponseModelCollection(WebResponseModelCollection iEnumerable)
        {
            foreach (WebResponseModel item in iEnumerable)
            {
                Add(item);
            }
        }

        public WebResponseModelCollection()
        {
            
        }

        public void Add(WebResponseModelCollection iEnumerable)
        {
            foreach (WebResponseModel item in iEnumerable)
            {
                Add(item);
            }
        }

        public void Add(IEnumerable<WebResponseModel> iEnumerableList)
        {
            foreach (var item in iEnumerableList)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Returns a fixed label instead of listing the items; WPF shows this text if the
        /// collection is placed directly as content.
        /// </summary>
        public override string ToString()
        {
            return "View";
        }
        /// <summary>
        /// Flattens the collections in order and keeps duplicates, so the same item reference can
        /// appear more than once.
        /// </summary>
        public void AddRange(IEnumerable<WebResponseModelCollection> iEnumerable)
        {
            foreach(var webResponseModelCollection in iEnumerable)
            {
                foreach (var webResponseModel in webResponseModelCollection)
                {
                    Add(webResponseModel);
                } 
            }
        }

        public void AddRange(IEnumerable<WebResponseModel> iEnumerable)
        {
            foreach (var webResponseModel in iEnumerable)
            {
                Add(webResponseModel);
            }
        }
    }


}
