// Stand-in for Prism 4's regions (Microsoft.Practices.Prism.Regions), which no registry serves:
// named regions that hold views and show the active one in their host control; navigating to a
// view's full type name activates that view, creating it the first time (through the factory the
// region was given, such as the composition container that exports the views).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Controls;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }
    }

    public interface IRegionCollection
    {
        IRegion this[string regionName] { get; }
        bool ContainsRegionWithName(string regionName);
        void Add(IRegion region);
    }

    public interface IRegion
    {
        string Name { get; }
        void RequestNavigate(string source);
    }

    public class RegionManager : IRegionManager
    {
        public IRegionCollection Regions { get; } = new RegionCollection();

        private sealed class RegionCollection : IRegionCollection
        {
            private readonly Dictionary<string, IRegion> regions = new Dictionary<string, IRegion>();

            public IRegion this[string regionName]
            {
                get
                {
                    if (!regions.TryGetValue(regionName, out IRegion region))
                        throw new KeyNotFoundException($"The region manager does not contain the {regionName} region.");
                    return region;
                }
            }

            public bool ContainsRegionWithName(string regionName) => regions.ContainsKey(regionName);

            public void Add(IRegion region) => regions.Add(region.Name, region);
        }
    }

    public class Region : IRegion
    {
        private readonly List<object> views = new List<object>();
        private readonly ContentControl host;
        private readonly Func<string, object> createView;

        /// <param name="host">The control that shows the active view; may be null.</param>
        /// <param name="createView">Makes the view that a navigation names (a composition container
        /// that exports views under their type names); when null, the named type is created with
        /// its parameterless constructor.</param>
        public Region(string name, ContentControl host, Func<string, object> createView = null)
        {
            Name = name;
            this.host = host;
            this.createView = createView;
        }

        public string Name { get; }

        /// <summary>
        /// Activates the view whose type has the full name <paramref name="source"/>, made the first
        /// time; a name that no view answers leaves the region as it was.
        /// </summary>
        public void RequestNavigate(string source)
        {
            object view = views.FirstOrDefault(v => v.GetType().FullName == source);
            if (view == null)
                view = createView != null ? createView(source) : CreateByTypeName(source);
            if (view == null)
            {
                Trace.TraceWarning($"Navigation in region {Name} failed: no view {source}.");
                return;
            }
            if (!views.Contains(view))
                views.Add(view);
            if (host != null)
                host.Content = view;
        }

        private static object CreateByTypeName(string typeName)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(typeName, false))
                .FirstOrDefault(t => t != null);
            return type == null ? null : Activator.CreateInstance(type);
        }
    }
}
