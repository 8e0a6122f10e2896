namespace Selvivik.Common
{
    public static class ApplicationConstants
    {
        /// <summary>
        /// Codes of the messages in GlobalSharedData.ErrorMessageCodeCollection.
        /// </summary>
        public static class ErrorMessageCodes
        {
            /// <summary>
            /// Another action is still in progress.
            /// </summary>
            public const string WARNING_VIEWMODEL_ACTIVITY_IN_PROGRESS = "0xBIV039";
        }
    }
}
