namespace Selvivik.Entities
{
    /// <summary>
    /// RefreshModelLoaded can run many times on one instance, so it must tolerate repeat calls.
    /// </summary>
    public interface IViewModel
    {
        /// <summary>
        /// This method is called when the view (All the bindings) are done loading.
        /// </summary>
        void OnViewModelLoaded();


        /// <summary>
        /// This method is called whenever a tab is reloaded again.
        /// </summary>
        void RefreshModelLoaded();

        /// <summary>
        /// This method is called when the view is closed
        /// For all resource cleanup which needs to be done
        /// </summary>
        void DisposeViewModel();
    }
}
