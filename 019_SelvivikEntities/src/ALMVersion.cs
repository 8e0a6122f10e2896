/*
 * Lists two versions by position: ALM_12_2 is 0 and the default, ALM_12_5 is 1.
 */
namespace Selvivik.Entities
{
    public enum ALMVersion
    {
        ALM_12_2,
        ALM_12_5
    }
}
