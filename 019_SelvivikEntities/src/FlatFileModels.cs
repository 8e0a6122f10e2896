/*
 * Declares an internal class with no members.
 */
namespace Selvivik.Entities;

class FlatFileModels
{
}
