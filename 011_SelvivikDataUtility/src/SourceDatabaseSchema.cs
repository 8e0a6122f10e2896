/*
 * Concrete schema for the database whose table structure is applied to the target; all loading
 * logic is inherited from DatabaseSchemaBase.
 */
using Selvivik.Common.Data;

namespace Selvivik.Data.Utility
{
    public class SourceDatabaseSchema : DatabaseSchemaBase
    {
    }
}
