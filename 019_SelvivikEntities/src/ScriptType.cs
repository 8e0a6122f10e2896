/*
 * Integer codes 0 to 2 classify a script as statement, block or multiple statements.
 */
namespace Selvivik.Entities
{
    public static class ScriptType
    {
        public const int Statement = 0;
        public const int Block = 1;
        public const int MultipleStatement = 2;
    }
}
