using Newtonsoft.Json;

namespace Selvivik.TestPlans.ViewModel
{
    /// <summary>
    /// Copies of the stress plan's models, made by writing a model out and reading it back.
    /// </summary>
    public static class ModelSerializer
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Error = (sender, args) => args.ErrorContext.Handled = true
        };

        /// <summary>
        /// A new instance with the public values of item; values that cannot be written or read
        /// back are left at their defaults.
        /// </summary>
        public static T Clone<T>(T item)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(item, settings), settings);
        }
    }
}
