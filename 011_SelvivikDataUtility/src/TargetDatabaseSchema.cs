using Selvivik.Common.Data;

namespace Selvivik.Data.Utility
{
    // target represents the new database schema that has to be upgraded
    public class TargetDatabaseSchema : DatabaseSchemaBase
    {
    }
}
