using System.Collections.Generic;
using Selvivik.Entities;

namespace Selvivik.Common.Data
{
    public static class CommonUtils
    {
        /// <summary>The connection's settings by name, as a page-data reader takes them.</summary>
        public static Dictionary<string, string> GetConnectionKwargs(DBModel model)
        {
            return new Dictionary<string, string>
            {
                { "host", model.Host },
                { "database", model.Database },
                { "user", model.UserName }
            };
        }
    }
}
