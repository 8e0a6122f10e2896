/*
 * Wraps one string in a settable Text property.
 */
namespace Selvivik.Entities
{
    public class StringWrapper
    {
        public string Text { get; set; }
    }
}
