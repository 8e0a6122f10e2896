/*
 * Declares an empty internal class with no members.
 */
namespace Selvivik.Common.Helper
{
    class ExtensionMethods
    {
    }
}
