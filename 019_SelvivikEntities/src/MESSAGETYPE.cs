/*
 * Message severities numbered 0 to 3; INFO is 0 and the default.
 */
namespace Selvivik.Entities
{
    public enum MESSAGETYPE
    {
        INFO,
        WARNING,
        ERROR,
        SUCCESS
    }
}
