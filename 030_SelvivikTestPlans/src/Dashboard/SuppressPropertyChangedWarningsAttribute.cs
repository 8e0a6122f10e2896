using System;

namespace Selvivik.CommonControls.Dashboard
{
    /// <summary>
    /// Marks a member whose property-change notifications need no checking.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class SuppressPropertyChangedWarningsAttribute : Attribute
    {
    }
}
