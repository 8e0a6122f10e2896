namespace Selvivik.TestPlans.Utils
{
    public static class Util
    {
        /// <summary>
        /// Reads a run time kept as text; text that is empty or not a number counts as 0.
        /// </summary>
        public static double ParseDouble(string value)
        {
            double result;
            return double.TryParse(value, out result) ? result : 0;
        }
    }
}
