/*
 * Gives each supported database or source kind an int code and, for most, a string name, as
 * compile-time constants in a static class that cannot be instantiated.
 */
using System;

namespace Selvivik.Entities
{
    public static class DataBaseType
    {
        #region -- Standard Database Types --
        /// <summary>
        /// As const values these are copied into each calling assembly at compile time, so a
        /// changed number reaches callers only after they are rebuilt.
        /// </summary>
        public const int DB2 = 1;
        public const string DB2_Type = "DB2";
        public const int MySql = 2;
        public const string MySql_Type = "MySql";
        public const int Netezza = 3;
        public const string Netezza_Type = "Netezza";
        public const int Oracle = 4;
        public const string Oracle_Type = "Oracle";
        public const int SQLServer = 5;
        public const string SQLServer_Type = "Sql Server";
        public const int Sybase = 6;
        public const string Sybase_Type = "Sybase";
        public const int Teradata = 7;
        public const string Teradata_Type = "Teradata";
        public const int Postgresql = 12;
        public const string Postgresql_Type = "Postgresql";
        /// <summary>
        /// XML has a code but no matching string constant.
        /// </summary>
        public const int XML = 16;
        #endregion

        #region -- Hadoop Hive2 Database Type --
        /// <summary>
        /// The int and string constants here and below often differ only in case, as Hive2_Hadoop
        /// and Hive2_HADOOP do, and C# treats them as separate names.
        /// </summary>
        public const int Hive2_Hadoop = 13;
        public const string Hive2_HADOOP = "Hive2_HADOOP";
        #endregion

        #region -- Vertica DataBase Type --
        public const int Vertica = 20;
        public const string VERTICA = "VERTICA";
        #endregion

        #region -- New Additions - Version 4.5 --

        public const int Sftp = 21;
        public const string SFTP = "SFTP";

        #endregion

        public const int Greenplum = 23;
        public const string GREENPLUM = "GREENPLUM";

        public const int Salesforce = 24;
        public const string SALESFORCE = "SALESFORCE";

        /// <summary>
        /// Codes don't follow declaration order: Cassandra is 26 and the next, ApacheDrill, is 25,
        /// whose string is "DRILL" rather than its name.
        /// </summary>
        public const int Cassandra = 26;
        public const string CASSANDRA = "CASSANDRA";

        public const int ApacheDrill = 25;
        public const string APACHEDRILL = "DRILL";

        public const int DB2i = 27;
        public const string DB2I = "DB2I";

        public const int DB2z = 28;
        public const string DB2Z = "DB2Z";

        public const int Redshift = 31;
        public const string REDSHIFT = "REDSHIFT";

        #region -- Nov 2022

        public const int firebird = 32;
        public const string firebird_Type = "firebird";

        #endregion

    }
}
