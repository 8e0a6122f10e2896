/*
 * Holds one dynamically typed key and value pair, printed as "Key: a - Value: 1".
 */
namespace Selvivik.Common.Helper
{
    public class KeyVal
    {
        public dynamic Key { get; set; }

        public dynamic Value { get; set; }

        public override string ToString()
        {
            return "Key: " + Key + " - Value: " + Value;
        }
    }
}
