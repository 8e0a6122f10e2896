using System.Collections.Generic;

namespace Selvivik.CommonControls.Model.DataCompare
{
    /// <summary>
    /// The resource filters a data-compare test case sends with its source pages: a workspace
    /// filter, or one filter per page.
    /// </summary>
    public static class CottonRestClient
    {
        public class Collection<T> : List<T>
        {
        }

        public class ResourceCollection : Collection<ResourceSetting>
        {
        }

        public class ResourceSetting
        {
            public string __type { get; set; }
            public string filterExpression { get; set; }
            public string pageName { get; set; }
        }
    }
}
