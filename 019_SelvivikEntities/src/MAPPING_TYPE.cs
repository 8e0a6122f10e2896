/*
 * Holds one data-type mapping row for binding: an Id, the DATATYPE name, the MAPPED_TYPE and
 * DM_TYPE strings, and separate mapped type names for Oracle, SQL Server, Firebird and PostgreSQL.
 * Every property is a plain stored value whose setter raises a change notification through the
 * base class. None of the properties validate or convert what is assigned.
 */
using Selvivik.Common;
using System.Linq.Expressions;

namespace Selvivik.Entities
{
    public class MAPPING_TYPE : SelvivikViewModelBase
    {
        private int _Id;
        /// <summary>
        /// These string fields start as string.Empty, so readers get empty text rather than null
        /// until a value is assigned.
        /// </summary>
        private string _DATATYPE = string.Empty;
        private string _MAPPED_TYPE = string.Empty;
        private string _DM_TYPE = string.Empty;
        private string _ORACLE_MAPP_TYPE = string.Empty;
        private string _SQLSERVER_MAPP_TYPE = string.Empty;
        private string _FIREBIRD_MAPP_TYPE = string.Empty;
        /// <summary>
        /// Unlike the other string fields, this one has no initializer, so PostgreSql_Mapped_Type
        /// reads as null until set.
        /// </summary>
        private string _PostgreSql_Mapped_Type;


        public int Id
        {
            get
            {
                return _Id;
            }
            // Each setter stores the value and notifies on every assignment; there is no equality
            // check or null guard here.
            set
            {
                _Id = value;
                OnPropertyChanged(() => Id);
            }
        }

        public string DATATYPE
        {
            get
            {
                return _DATATYPE;
            }
            set
            {
                _DATATYPE = value;
                OnPropertyChanged(() => DATATYPE);
            }
        }

        public string MAPPED_TYPE
        {
            get
            {
                return _MAPPED_TYPE;
            }
            set
            {
                _MAPPED_TYPE = value;
                OnPropertyChanged(() => MAPPED_TYPE);
            }
        }

        public string DM_TYPE
        {
            get
            {
                return _DM_TYPE;
            }
            set
            {
                _DM_TYPE = value;
                OnPropertyChanged(() => DM_TYPE);
            }
        }

        public string ORACLE_MAPP_TYPE
        {
            get
            {
                return _ORACLE_MAPP_TYPE;
            }
            set
            {
                _ORACLE_MAPP_TYPE = value;
                OnPropertyChanged(() => ORACLE_MAPP_TYPE);
            }
        }
        public string SQLSERVER_MAPP_TYPE
        {
            get
            {
                return _SQLSERVER_MAPP_TYPE;
            }
            set
            {
                _SQLSERVER_MAPP_TYPE = value;
                OnPropertyChanged(() => SQLSERVER_MAPP_TYPE);
            }
        }

        public string FIREBIRD_MAPP_TYPE
        {
            get
            {
                return _FIREBIRD_MAPP_TYPE;
            }
            set
            {
                _FIREBIRD_MAPP_TYPE = value;
                OnPropertyChanged(() => FIREBIRD_MAPP_TYPE);
            }
        }

        public string PostgreSql_Mapped_Type
        {
            get { return _PostgreSql_Mapped_Type; }
            set
            {
                _PostgreSql_Mapped_Type = value;
                OnPropertyChanged(() => PostgreSql_Mapped_Type);
            }
        }

    }
}
