/*
 * Lists the ODBC drivers and data sources kept in the Windows registry as ODBCDriver and ODBCDSN
 * objects. The public methods only choose a hive and a registry view and pass them to three
 * private readers. Each reader opens the base key, then a list key, then one subkey per entry, and
 * disposes every key it opens. Absent keys give empty arrays, null drivers or empty DSN fields
 * rather than exceptions.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace ODBCMngr
{
    /// <summary>
    /// Reads the ODBC drivers and data source names (DSNs) registered on this machine, as the ODBC
    /// administrator keeps them in the registry: system DSNs under the local machine, user DSNs under
    /// the current user. The plain methods read the 32-bit registry view, the _64 ones the 64-bit
    /// view. A machine without ODBC keys gives empty lists; a driver that is not registered gives null.
    /// </summary>
    public static class ODBCManager
    {
        /// <summary>
        /// Holds the DSN list key and one subkey per DSN, named after it.
        /// </summary>
        private const string DataSourcesKey = @"SOFTWARE\ODBC\ODBC.INI";
        /// <summary>
        /// Holds the driver list key and one subkey per driver.
        /// </summary>
        private const string DriversKey = @"SOFTWARE\ODBC\ODBCINST.INI";

        public static ODBCDriver[] GetODBCDrivers() => GetDrivers(RegistryView.Registry32);

        public static ODBCDriver[] GetODBCDrivers_64() => GetDrivers(RegistryView.Registry64);

        public static ODBCDriver GetODBCDriver(string driverName) => GetDriver(RegistryView.Registry32, driverName);

        public static ODBCDriver GetODBCDriver_64(string driverName) => GetDriver(RegistryView.Registry64, driverName);

        public static ODBCDSN[] GetSystemDSNList() => GetDSNs(RegistryHive.LocalMachine, RegistryView.Registry32);

        public static ODBCDSN[] GetSystemDSNList_64() => GetDSNs(RegistryHive.LocalMachine, RegistryView.Registry64);

        public static ODBCDSN[] GetUserDSNList() => GetDSNs(RegistryHive.CurrentUser, RegistryView.Registry32);

        public static ODBCDSN[] GetUserDSNList_64() => GetDSNs(RegistryHive.CurrentUser, RegistryView.Registry64);

        private static ODBCDriver[] GetDrivers(RegistryView view)
        {
            var drivers = new List<ODBCDriver>();
            using (RegistryKey root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
            using (RegistryKey list = root.OpenSubKey(DriversKey + @"\ODBC Drivers"))
            {
                if (list != null)
                {
                    // Each value name under the list is a driver name. A name whose own subkey is
                    // missing is skipped, so the array can be shorter than the list.
                    foreach (string name in list.GetValueNames())
                    {
                        ODBCDriver driver = ReadDriver(root, name);
                        if (driver != null)
                            drivers.Add(driver);
                    }
                }
            }
            return drivers.ToArray();
        }

        private static ODBCDriver GetDriver(RegistryView view, string driverName)
        {
            using (RegistryKey root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
            {
                return ReadDriver(root, driverName);
            }
        }

        private static ODBCDriver ReadDriver(RegistryKey root, string driverName)
        {
            // Null or empty names return null without touching the registry.
            if (string.IsNullOrEmpty(driverName))
                return null;
            using (RegistryKey key = root.OpenSubKey(DriversKey + @"\" + driverName))
            {
                if (key == null)
                    return null;
                return new ODBCDriver(driverName);
            }
        }

        private static ODBCDSN[] GetDSNs(RegistryHive hive, RegistryView view)
        {
            var dsns = new List<ODBCDSN>();
            using (RegistryKey root = RegistryKey.OpenBaseKey(hive, view))
            using (RegistryKey list = root.OpenSubKey(DataSourcesKey + @"\ODBC Data Sources"))
            {
                if (list != null)
                {
                    foreach (string name in list.GetValueNames())
                    {
                        // Each value name is a DSN name and its data is the driver name. The DSN's
                        // own subkey supplies the driver library path, the server and the last
                        // user. When that subkey is missing, key is null and the ?. reads give
                        // null, which ODBCDSN turns into empty strings, as it does for values that
                        // are not strings.
                        using (RegistryKey key = root.OpenSubKey(DataSourcesKey + @"\" + name))
                        {
                            dsns.Add(new ODBCDSN(name, list.GetValue(name) as string,
                                key?.GetValue("Driver") as string, key?.GetValue("Server") as string, key?.GetValue("LastUser") as string));
                        }
                    }
                }
            }
            return dsns.ToArray();
        }
    }
}
