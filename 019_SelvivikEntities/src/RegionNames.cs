/*
 * Exposes two region-name strings as mutable public static fields.
 */
namespace Selvivik.Entities
{
    public class RegionNames
    {
        public static string FilterRegion = "FilterRegion";
        public static string TabControlRegion = "TabControlRegion";
    }
}
