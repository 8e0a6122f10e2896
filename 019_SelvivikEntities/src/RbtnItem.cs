/*
 * Label, int value and selection state for one option; IsSelected holds text rather than a bool.
 */
using Selvivik.Common;

namespace Selvivik.Entities
{
    public class RbtnItem
    {
        public string text { get; set; }
        public int value { get; set; }
        public string IsSelected { get; set; }
    }
}
