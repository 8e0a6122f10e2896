
/*
 * A filter value holding a string value and a selected flag; unlike the other filter values, its
 * setters raise no change notifications.
 */
namespace Selvivik.Entities
{
    public class HierarchicalFilterValue : IFilterValue
    {
        private bool _selected;

        public bool Selected
        {
            get { return _selected; }
            set { _selected = value; }
        }

        private string _value;

        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
