/*
 * Lets callers write command.SetParameter(name, value) or command.GetParameterValue(name); all
 * behaviour, including for unknown names, is that of DB.
 */
using System.Data.Common;

namespace Selvivik.Common.Data
{
    public static class DbCommandExtensions
    {
        public static void SetParameter(this DbCommand command, string parameterName, object value)
        {
            DB.SetParameter(command, parameterName, value);
        }

        public static object GetParameterValue(this DbCommand command, string parameterName)
        {
            return DB.GetParameterValue(command, parameterName);
        }
    }
}
