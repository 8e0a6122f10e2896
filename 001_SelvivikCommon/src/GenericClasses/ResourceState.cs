namespace Selvivik.Common.GenericClasses
{
    /// <summary>State of a pooled object: handed out, or reset and fit to be handed out again.</summary>
    public enum ResourceState
    {
        InUse,
        VALID
    }
}
