/*
 * An observable list of groups whose text form names only the selected ones.
 */
using System.Linq;
using System.Collections.ObjectModel;


namespace Selvivik.CommonControls.Model.PowerBI
{
    public class GroupCollection : ObservableCollection<Group>
    {
        /// <summary>
        /// With A selected, B unselected and C selected, the result is "A,C"; with none selected it
        /// is an empty string.
        /// </summary>
        public override string ToString()
        {
            return (string.Join(",", Items
                .Where(i => i.IsSelected)
                .Select(s => s.Name).ToArray()));
        }
    }
}
