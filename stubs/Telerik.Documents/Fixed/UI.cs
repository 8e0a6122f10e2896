// Stand-in for Telerik Document Processing (fixed document viewer UI): viewer modes and the UI layers
// that the PDF viewer puts over each page. Only the members the program uses.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Telerik.Windows.Documents.Fixed.Model;

namespace Telerik.Windows.Documents.Fixed.UI
{
    public enum FixedDocumentViewerMode { Pan, TextSelection }

    public interface IFixedDocumentPresenter
    {
        Control Owner { get; }
    }
}

namespace Telerik.Windows.Documents.Fixed.UI.Layers
{
    using Telerik.Windows.Documents.Fixed.UI;

    public interface IUILayer
    {
        string Name { get; }
        Canvas UIElement { get; }
        void Initialize(UILayerInitializeContext context);
        void Update(UILayerUpdateContext context);
        void Clear();
    }

    public class UILayerInitializeContext
    {
        public UILayerInitializeContext(RadFixedPage page, IFixedDocumentPresenter presenter) { Page = page; Presenter = presenter; }
        public RadFixedPage Page { get; }
        public IFixedDocumentPresenter Presenter { get; }
    }

    public class UILayerUpdateContext
    {
        public UILayerUpdateContext(RadFixedPage page) { Page = page; }
        public RadFixedPage Page { get; }
    }

    /// <summary>The layers of one page, bottom first; the viewer's own page content is "ContentElementsUILayer".</summary>
    public class UILayerStack
    {
        internal readonly List<IUILayer> Layers = new List<IUILayer>();
        internal readonly List<string> Names = new List<string> { "ContentElementsUILayer" };

        public void AddAfter(string layerName, IUILayer layer)
        {
            int at = Names.IndexOf(layerName);
            Names.Insert(at < 0 ? Names.Count : at + 1, layer.Name);
            Layers.Insert(Math.Min(Layers.Count, Math.Max(0, at)), layer);
        }
    }

    public interface IUILayerContainer
    {
        UILayerStack UILayers { get; }
    }

    /// <summary>Builds the layers of each page; a derived builder adds its own.</summary>
    public class UILayersBuilder
    {
        internal void Build(IUILayerContainer container) => BuildUILayersOverride(container);

        protected virtual void BuildUILayersOverride(IUILayerContainer uiLayerContainer) { }
    }
}

namespace Telerik.Windows.Documents.Fixed.UI.Extensibility
{
    using Telerik.Windows.Documents.Fixed.UI.Layers;

    public static class ExtensibilityManager
    {
        internal static UILayersBuilder LayersBuilder { get; private set; }

        public static void RegisterLayersBuilder(UILayersBuilder builder) { LayersBuilder = builder; }
    }
}
