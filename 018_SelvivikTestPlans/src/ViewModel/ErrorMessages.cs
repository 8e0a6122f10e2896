namespace Selvivik.TestPlans.ViewModel
{
    /// <summary>
    /// Error codes of the subject-area run; a run item's failure category holds one of these
    /// names, and the name is the text shown with the error.
    /// </summary>
    public enum ErrorMessages
    {
        /// <summary>A non-EUC run was started without a cloud token.</summary>
        MSSE01,
        /// <summary>No logical query could be built for the subject area.</summary>
        MSSE02
    }
}
