/*
 * Two explicit codes: Sample is 0 and the default, Result is 1.
 */
using Selvivik.Common.Data;

namespace Selvivik.Entities
{
    public enum MetadataObjectType
    {
        Sample = 0,
        Result = 1,
    }
}
