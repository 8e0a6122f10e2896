namespace Selvivik.ArchitectedInterfaces
{
    /// <summary>
    /// The mode a design screen is opened in: designing, editing, viewing, validating or running.
    /// </summary>
    public enum DesignViewMode
    {
        Design,
        Create,
        Edit,
        EditView,
        EditPreview,
        EditValidateView,
        View,
        VIEW = View,
        ViewData,
        ReadOnly,
        Selection,
        Validate,
        ValidateView,
        ViewModelling,
        ViewModellingWithRun,
        Run,
        RunTime
    }
}
