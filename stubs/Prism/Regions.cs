// Stand-in for Prism 4's regions (Microsoft.Practices.Prism.Regions), which no registry serves:
// named regions that hold views and show the active one in their host control; navigating to a
// view's full type name activates that view, creating it the first time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Controls;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }
    }

    public interface IRegionCollection : IEnumerable<IRegion>
    {
        IRegion this[string regionName] { get; }
        bool ContainsRegionWithName(string regionName);
        void Add(IRegion region);
    }

    public interface IRegion
    {
        string Name { get; }
        IEnumerable<object> Views { get; }
        object ActiveView { get; }
        void Add(object view);
        void Activate(object view);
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

            public IEnumerator<IRegion> GetEnumerator() => regions.Values.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }

    public class Region : IRegion
    {
        private readonly ObservableCollection<object> views = new ObservableCollection<object>();
        private readonly ContentControl host;

        /// <param name="host">The control that shows the active view; may be null.</param>
        public Region(string name, ContentControl host)
        {
            Name = name;
            this.host = host;
        }

        public string Name { get; }

        public IEnumerable<object> Views => views;

        public object ActiveView { get; private set; }

        public void Add(object view)
        {
            if (!views.Contains(view))
                views.Add(view);
        }

        public void Activate(object view)
        {
            Add(view);
            ActiveView = view;
            if (host != null)
                host.Content = view;
        }

        /// <summary>
        /// Activates the view whose type has the full name <paramref name="source"/>; a name that
        /// no loaded type has leaves the region as it was.
        /// </summary>
        public void RequestNavigate(string source)
        {
            object view = views.FirstOrDefault(v => v.GetType().FullName == source);
            if (view == null)
            {
                Type type = AppDomain.CurrentDomain.GetAssemblies()
                    .Select(a => a.GetType(source, false))
                    .FirstOrDefault(t => t != null);
                if (type == null)
                {
                    Trace.TraceWarning($"Navigation in region {Name} failed: no view {source}.");
                    return;
                }
                view = Activator.CreateInstance(type);
            }
            Activate(view);
        }
    }
}
