/*
 * Declares a public class with only a parameterless constructor that does nothing, so an instance
 * holds no state.
 */
using System.Data.Odbc;
using System.Windows;


namespace Rules
{
    public class CreateETL
    {
        public CreateETL()
        {

        }
    }
}
