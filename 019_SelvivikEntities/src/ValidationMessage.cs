/*
 * Pairs a validity flag, false by default, with a message that starts null.
 */
namespace Selvivik.Entities
{
    public  class ValidationMessage
    {
        public bool IsValid { get; set; }
        public string Message { get; set; }
    }
}
