using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Selvivik.Data
{
    public partial class TableauServiceContext
    {
        /// <summary>
        /// The items at path (names joined by "/" or "|", from the connection's top level down)
        /// whose model type or Type is named objectType (any type when objectType is empty).
        /// Each level of the path is read from the server; an empty list means it was not found.
        /// </summary>
        public List<BIModel> FindItem(BIModel model, string path, string objectType)
        {
            string[] names = (path ?? string.Empty).Split(new[] { '/', '|' }, StringSplitOptions.RemoveEmptyEntries);
            // A test case's copy of its item (the connection given the item's path and type) is the item.
            if (names.Length > 0 && string.Equals(model.Paths, path, StringComparison.OrdinalIgnoreCase))
                return new List<BIModel> { model };
            List<BIModel> level = GetBIModelChildren(model);
            // A path taken in the connection tree starts at the user's Shared Folder, which stands
            // for the site whose projects the top level lists.
            if (names.Length > 1 && !level.Any(m => string.Equals(m.Name, names[0], StringComparison.OrdinalIgnoreCase)))
                names = names.Skip(1).ToArray();
            for (int i = 0; i < names.Length && level.Count > 0; i++)
            {
                List<BIModel> matches = level.Where(m => string.Equals(m.Name, names[i], StringComparison.OrdinalIgnoreCase)).ToList();
                if (i == names.Length - 1)
                {
                    return matches.Where(m => string.IsNullOrEmpty(objectType) || string.Equals(m.ModelType.ToString(), objectType, StringComparison.OrdinalIgnoreCase) || string.Equals(m.Type, objectType, StringComparison.OrdinalIgnoreCase)).ToList();
                }
                level = matches.SelectMany(m => GetBIModelChildren(m)).ToList();
            }
            return new List<BIModel>();
        }

        /// <summary>
        /// Signs in to the report's site with the given connection (a copy: its session is
        /// replaced) and, when that works, stores the time the sign-in took in the report's
        /// tableauDurationToExclude, so the report's benchmark leaves the sign-in of its export out.
        /// </summary>
        public Task GetSessionDurationForSpecificReportAsync(BIModel model, dynamic report)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            model.SessionId = CreateSessionIdwithSite(model);
            stopwatch.Stop();
            if (!string.IsNullOrEmpty(model.SessionId))
            {
                report.tableauDurationToExclude = stopwatch.Elapsed;
            }
            return Task.CompletedTask;
        }
    }
}
