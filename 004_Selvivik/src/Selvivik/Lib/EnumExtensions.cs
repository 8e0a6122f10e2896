using System;

namespace Selvivik.Common.Helper
{
    /// <summary>
    /// EnumHelper.GetEnumDescription called on the value itself: the member's Description, else its name.
    /// </summary>
    public static class EnumExtensions
    {
        public static string GetEnumDescription(this Enum value)
        {
            return EnumHelper.GetEnumDescription(value);
        }
    }
}
