using Telerik.Windows.Documents.Fixed.UI.Layers;
using System;

namespace Selvivik.CommonControls.Model.CommonModel
{
    // This class is used to draw the shapes when we have the pdf preview.
    public class CustomUILayersBuilderR : UILayersBuilder
    {
        public DrawUILayer u_layer;
        public bool isNew;
        public CustomUILayersBuilderR()
        {
            u_layer = new DrawUILayer();
            isNew = true;
        }

        // This function is called when the new layer created to annotate the shapes
        protected override void BuildUILayersOverride(IUILayerContainer uiLayerContainer)
        {
            try
            {
                // Every container gets the standard layers. The draw layer is inserted only on the
                // first build; later rebuilds skip it so it is not added twice.
                base.BuildUILayersOverride(uiLayerContainer);
                if (this.isNew)
                {
                    u_layer = new DrawUILayer();
                    // Placed after the content elements layer so the drawn shapes sit above the
                    // page content.
                    uiLayerContainer.UILayers.AddAfter("ContentElementsUILayer", (IUILayer)this.u_layer);
                    this.isNew = false;
                }
            }
            catch (Exception exception)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(exception);
            }
        }
    }
}
