namespace Selvivik.Entities
{
    /// <summary>Where closing a BI connection's cached sessions stands.</summary>
    public enum PartialConnectionStateEnum
    {
        NONE,
        CLEARED,
        CLEARFAILED
    }
}
