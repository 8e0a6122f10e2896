/*
 * Holds the settings for an ETL database connection on top of DBModel: client credentials, a
 * server WSDL, a container id and a JDBC URL. The JdbcUrl setter trims the URL it is given and,
 * for PostgreSql, appends query parameters to it. When the getter finds no stored URL,
 * GenerateJdbcUrl builds one from the inherited Host, Port, SID, service name, SSL mode and Oracle
 * driver type. Validate adds client credential checks to the base validation, while
 * ValidateETLCredentials runs those checks alone; both leave their messages in ErrorMessage. Clone
 * copies the model through an XML round trip.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Selvivik.Common.Helper;


namespace Selvivik.Entities
{
    public class ETLDBModel : DBModel
    {
        #region private members
        /// <summary>
        /// Backing field that is overwritten on every read of DBTypeConnectionsList; it stays null
        /// until that getter has run once.
        /// </summary>
        private Array _dBTypeConnectionsList;
        private int _clientUserId;
        private string _clientUser;
        private string _clientPassword;
        private string _serverWsdl;
        private int _containerId;
        private string _jdbcUrl;
        #endregion private members

        #region DbModel props
        /// <summary>
        /// Neither XML nor JSON serialization includes this property, so it is never persisted.
        /// Each call builds a new two-entry array holding Oracle and PostgreSql and caches it in
        /// _dBTypeConnectionsList.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public override Array DBTypeConnectionsList
        {
            get
            {
                // disable SAP HANA for workschema and event log database connection
                Enum[] dbTypeConnectionList = new Enum[] {
                    SupportedDBType_Connection.Oracle,
                    SupportedDBType_Connection.PostgreSql
                };
                _dBTypeConnectionsList = dbTypeConnectionList;
                return _dBTypeConnectionsList;
            }
        }
        #endregion DbModel props

        #region ETLDBModel props
        /// <summary>
        /// Unlike ClientUser and ClientPassword, this setter raises no change notification, so a
        /// bound view does not refresh when only this value changes.
        /// </summary>
        public int ClientUserId
        {
            get
            {
                return _clientUserId;
            }
            set
            {
                _clientUserId = value;
            }
        }

        public string ClientUser
        {
            get
            {
                return _clientUser;
            }
            set
            {
                _clientUser = value;
                OnPropertyChanged(() => ClientUser);
            }
        }

        public string ClientPassword
        {
            get
            {
                return _clientPassword;
            }
            set
            {
                _clientPassword = value;
                OnPropertyChanged(() => ClientPassword);
            }
        }

        public string ServerWsdl
        {
            get
            {
                return _serverWsdl;
            }
            set
            {
                _serverWsdl = value;
                OnPropertyChanged(() => ServerWsdl);
            }
        }

        /// <summary>
        /// Stored without a change notification, like ClientUserId.
        /// </summary>
        public int ContainerId
        {
            get
            {
                return _containerId;
            }
            set
            {
                _containerId = value;
            }
        }

        /// <summary>
        /// Format strings filled by GenerateJdbcUrl. The PostgreSql one takes host, port and
        /// database (SID) in that order. The Oracle ones take the host with its @ or @// prefix,
        /// then the port joined to the SID or service path.
        /// </summary>
        string PostgresDbJdbcUrl = "jdbc:postgresql://{0}:{1}/{2}";
        string oracleDriectJdbcUrl = "jdbc:oracle:thin:{0}:{1}"; //Ex - jdbc:oracle:thin:<Host>:<Port>
        string oracleOCIJdbcUrl = "jdbc:oracle:oci:{0}:{1}"; //Ex - jdbc:oracle:oci:<Host>:<Port>
        string oracleAutonomousJdbcUrl = "jdbc:oracle:thin:@dbname_medium?TNS_ADMIN=/users/test/wallet_dbname/"; //Ex - @dbname_medium?TNS_ADMIN=/users/test/wallet_dbname/
        /// <summary>
        /// When no URL is stored (null or empty), the getter calls GenerateJdbcUrl and returns its
        /// result. A stored URL is returned as is, so later changes to Host, Port or SID do not
        /// show here until JdbcUrl is set to null.
        /// </summary>
        public string JdbcUrl
        {
            get
            {
                if (string.IsNullOrEmpty(_jdbcUrl))
                {
                    GenerateJdbcUrl();
                }
                return _jdbcUrl;
            }
            set
            {
                // Surrounding whitespace is trimmed. Null is kept as null, which makes the next
                // read regenerate the URL.
                if (value != null)
                {
                    _jdbcUrl = value.Trim();
                }
                else
                {
                    _jdbcUrl = value;
                }

                if (DBType_Connection.Equals(SupportedDBType_Connection.PostgreSql))
                {
                    // The case-insensitive Contains check keeps the parameter from being appended
                    // twice when the URL is set again. The separator is ? when the URL has no
                    // query yet and & otherwise.
                    if (_jdbcUrl != null && !(_jdbcUrl.ToUpper().Contains("OPENSOURCESUBPROTOCOLOVERRIDE")))
                    {
                        if (!_jdbcUrl.Contains("?"))
                        {
                            _jdbcUrl = _jdbcUrl + "?OpenSourceSubProtocolOverride=true";
                        }
                        else
                        {
                            _jdbcUrl = _jdbcUrl + "&OpenSourceSubProtocolOverride=true";
                        }
                    }

                    // Transaction committing errors on DataValidation and Init-Load for Timescale DB running on non-default ports
                    // Fix: add prepareThreshold=0 parameter to the connection URL for Timescale DB running on non-default ports
                    if (Port == 6070 || Port == 6075)
                    {
                        // The lower-cased check keeps a second prepareThreshold=0 off the URL on
                        // repeated sets. Example at port 6070:
                        // "...sales?OpenSourceSubProtocolOverride=true" already contains ?, so
                        // "&prepareThreshold=0" is added.
                        if (_jdbcUrl != null && !_jdbcUrl.ToLower().Contains("preparethreshold=0"))
                        {
                            if (_jdbcUrl != null && _jdbcUrl.Contains("?"))
                            {
                                _jdbcUrl += "&prepareThreshold=0";
                            }
                            else
                            {
                                _jdbcUrl += "?prepareThreshold=0";
                            }
                        }
                    }
                }
                // Raised only after all parameters are appended, so listeners read the completed
                // URL.
                OnPropertyChanged(() => JdbcUrl);
            }
        }

        /// <summary>
        /// Writes _jdbcUrl directly, so unlike the setter it adds no OpenSourceSubProtocolOverride
        /// or prepareThreshold parameter and raises no change notification. The JdbcUrl getter
        /// calls it whenever no URL is stored, and it can also be called directly to rebuild the
        /// URL from the current settings. Database types other than PostgreSql and Oracle leave
        /// _jdbcUrl unchanged.
        /// </summary>
        public void GenerateJdbcUrl()
        {
            if (DBType_Connection == SupportedDBType_Connection.PostgreSql)
            {
                if (SSLMode == DBSSLMode.Require)
                {
                    // SSL & Kerberos Support for PostgreSql
                    _jdbcUrl = string.Format(PostgresDbJdbcUrl, Host, Port, SID);
                    //To enable ssl in SDM - ssl=true with server certificate verification
                    _jdbcUrl += "?ssl=true&sslmode=verify-full";
                }
                else
                {
                    _jdbcUrl = string.Format(PostgresDbJdbcUrl, Host, Port, SID);
                }
            }
            else if (DBType_Connection == SupportedDBType_Connection.Oracle)
            {
                // The service-name form prefixes the host with @// and puts the service after a
                // slash; the SID form uses @ and a colon. Example with the Direct driver, Host db1
                // and Port 1521: service orcl gives jdbc:oracle:thin:@//db1:1521/orcl, and SID
                // orcl gives jdbc:oracle:thin:@db1:1521:orcl.
                string oraclePath = string.Empty;
                string primarySeperator = string.Empty;
                if (Service_IsSelected)
                {
                    // Connect using TNS/ Network Service Name
                    oraclePath = "/" + Service_Name;
                    primarySeperator = "@//";
                }
                else
                {
                    oraclePath = ":" + SID;
                    primarySeperator = "@";
                }

                // Only the Direct and Oracle_Call_Interface driver types produce a URL; any other
                // driver type leaves _jdbcUrl as it was.
                if (this.OracleDriverType == OracleDriverType.Direct)
                {
                    _jdbcUrl = string.Format(oracleDriectJdbcUrl, primarySeperator + Host, Port + oraclePath);
                }
                else if (this.OracleDriverType == OracleDriverType.Oracle_Call_Interface)
                {
                    // Use OCI URL Format
                    _jdbcUrl = string.Format(oracleOCIJdbcUrl, primarySeperator + Host, Port + oraclePath);
                }

            }
        }
        #endregion ETLDBModel props


        #region ETLDBModel functions

        /// <summary>
        /// Starts from the base result and its ErrorMessage. For an ETL model it then adds a line
        /// for each missing client user name or password and sets the result to false, and
        /// ErrorMessage is replaced by the combined text. Because the base message goes through
        /// AppendLine, the text begins with a line break when the base left ErrorMessage empty.
        /// </summary>
        public override bool Validate()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            bool valid = base.Validate();
            sb.AppendLine(ErrorMessage);

            if (IsETLModel)
            {
                var etlModel = this as ETLDBModel;
                if (etlModel != null)
                {
                    // verify ETL client Login Credentials
                    if (string.IsNullOrEmpty(etlModel.ClientUser))
                    {
                        sb.AppendLine("Verify ETL Client User Name.");
                        valid = false;
                    }
                    if (string.IsNullOrEmpty(etlModel.ClientPassword))
                    {
                        sb.AppendLine("Verify ETL Client Password.");
                        valid = false;
                    }

                }
            }

            ErrorMessage = sb.ToString();
            return valid;
        }

        /// <summary>
        /// Checks only the client credentials. It starts from true, does not run the base
        /// validation, and overwrites ErrorMessage, which ends up empty when both values are
        /// present or when IsETLModel is false.
        /// </summary>
        public bool ValidateETLCredentials()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            bool valid = true;

            if (IsETLModel)
            {
                var etlModel = this as ETLDBModel;
                if (etlModel != null)
                {
                    // verify ETL client Login Credentials
                    if (string.IsNullOrEmpty(etlModel.ClientUser))
                    {
                        sb.AppendLine("Verify ETL Client User Name.");
                        valid = false;
                    }
                    if (string.IsNullOrEmpty(etlModel.ClientPassword))
                    {
                        sb.AppendLine("Verify ETL Client Password.");
                        valid = false;
                    }
                }
            }

            ErrorMessage = sb.ToString();
            return valid;
        }

        /// <summary>
        /// Builds the copy by serializing this model with XmlHelper and reading it back as a new
        /// ETLDBModel, so the copy carries only what that round trip keeps. The copy's Children are
        /// emptied, and when a Parent exists, the copy's Parent is set to the result of
        /// Parent.Clone().
        /// </summary>
        public ETLDBModel Clone()
        {
            var xml = XmlHelper.Serialize(this);
            var clone = XmlHelper.Deserialize<ETLDBModel>(xml);
            clone.Children.Clear();
            if (this.Parent != null)
            {
                clone.Parent = this.Parent.Clone();
            }
            return clone;
        }
        #endregion  ETLDBModel functions
    }
}
