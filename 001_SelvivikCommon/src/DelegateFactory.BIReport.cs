namespace Selvivik.Common
{
    public static partial class DelegateFactory
    {
        /// <summary>The callback a view hands its view model to redraw a control.</summary>
        public delegate void RefreshUiControl();
    }
}
