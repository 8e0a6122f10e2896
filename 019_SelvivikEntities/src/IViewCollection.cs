/*
 * A string-keyed dictionary of IView whose helpers tolerate absent keys: GetView yields null and
 * RemoveView does nothing instead of throwing.
 */
using System.Collections.Generic;

namespace Selvivik.Entities
{
    public class IViewCollection : Dictionary<string, IView>
    {
        /// <summary>
        /// A null key still throws from ContainsKey.
        /// </summary>
        public IView GetView(string key)
        {
            IView ret = null;
            if (this.ContainsKey(key))
            {
                ret = this[key];
            }
            return ret;
        }

        public void RemoveView(string key)
        {
            if (this.ContainsKey(key))
            {
                this.Remove(key);
            }
        }
    }
}
