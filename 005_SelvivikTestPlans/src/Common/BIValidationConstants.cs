namespace Selvivik.Common.BIValidation.API.Model
{
    public static class BIValidationConstants
    {
        /// <summary>
        /// Code of the message shown while the test cases are still loading.
        /// </summary>
        public const string MESSAGE_LOADING_INPROGRESS = "0xBIV430";
    }
}
