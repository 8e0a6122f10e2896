/*
 * Checks a user name and password against an LDAP directory using connection settings held in an
 * LdapConnectionModel. Each authenticate method builds the bind path from the model: the optional
 * user DN is joined to the base DN with a comma, and the port is appended to the host only when
 * nonzero. Authenticate and Authenticate_Old report failure by returning false with the exception
 * text in message. Authenticate_User logs and rethrows errors, and it escapes the user name before
 * putting it into a cn search filter.
 */
using System;
using System.DirectoryServices;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Selvivik.Common.Logging;
using Selvivik.Entities;

namespace Selvivik.Common.Controls
{
    public class LDAPConnectivity : SelvivikViewModelBase
    {
        private LdapConnectionModel _ldapconndetails;
        private bool _isconnected;
        private bool _isAuthenticated;

        /// <summary>
        /// Creates a default model on first read, so methods that read settings never hit a null
        /// model, even after the parameterless constructor or a null assignment; this lazy creation
        /// raises no change notification.
        /// </summary>
        public LdapConnectionModel Ldapconndetails
        {
            get
            {
                if (_ldapconndetails == null)
                {
                    _ldapconndetails = new LdapConnectionModel();
                }

                return _ldapconndetails;
            }
            set
            {
                this._ldapconndetails = value;
                OnPropertyChanged(() => Ldapconndetails);
            }
        }

        public bool Isconnected
        {
            get { return _isconnected; }
            set { this._isconnected = value; OnPropertyChanged(() => Isconnected); }
        }
        public bool IsAuthenticated
        {
            get { return _isAuthenticated; }
            set { this._isAuthenticated = value; OnPropertyChanged(() => IsAuthenticated); }
        }

        public LDAPConnectivity(LdapConnectionModel ldap)
        {
            this.Ldapconndetails = ldap;
        }

        public LDAPConnectivity()
        {

        }

        /// <summary>
        /// Chooses the route from AuthType: Ssl3 binds through System.DirectoryServices.Protocols
        /// over SSL with LDAP version 3 and basic authentication, and every other value runs a
        /// DirectoryEntry search. In both routes success means only that no exception was raised;
        /// no search result is inspected.
        /// </summary>
        public bool Authenticate(string User, string password, out string message)
        {
            bool Authenticated = false;
            message = "";
            try
            {
                string FullDN = string.Empty;
                // With UserDN "ou=Staff" and BASEDN "dc=corp,dc=local", FullDN becomes
                // "ou=Staff,dc=corp,dc=local"; with an empty UserDN it is the base DN alone,
                // without a leading comma.
                if (!string.IsNullOrEmpty(Ldapconndetails.UserDN))
                {
                    FullDN = FullDN + Ldapconndetails.UserDN + ",";
                }
                FullDN = FullDN + Ldapconndetails.BASEDN;
                string ServerHost = Ldapconndetails.Host;
                // A port of 0 means none is given: host "srv" with port 636 gives "srv:636", with
                // port 0 just "srv".
                if (Ldapconndetails.PortNumber != 0)
                {
                    ServerHost = ServerHost + ":" + Ldapconndetails.PortNumber.ToString();
                }

                if(Ldapconndetails.AuthType != Selvivik.Entities.AuthenticationTypes.Ssl3)
                {
                    DirectoryEntry ldapconnection = null;
                    // The model's AuthType is cast by numeric value to the
                    // System.DirectoryServices enum, so the two enums must share values for the
                    // intended flags to reach the connection.
                    ldapconnection = new DirectoryEntry("LDAP://" + ServerHost + "/" + FullDN, User, password, (System.DirectoryServices.AuthenticationTypes)Ldapconndetails.AuthType);
                    DirectorySearcher searcher = new DirectorySearcher(ldapconnection);
                    // DirectoryEntry binds lazily, and FindOne forces that bind with the given
                    // credentials. Rejected credentials or an unreachable server throw here and
                    // land in the outer catch.
                    SearchResult result = searcher.FindOne(); // This method performs either successful or fails
                    Authenticated = true;
                }
                else
                {
                    // This route uses only host and port. FullDN plays no part in the bind, and
                    // the user name goes into the credential exactly as given.
                    var ldapconnection = new LdapConnection(ServerHost);
                    var sessionOptions = ldapconnection.SessionOptions;
                    sessionOptions.ProtocolVersion = 3;
                    sessionOptions.SecureSocketLayer = true;
                    ldapconnection.AuthType = AuthType.Basic;
                    var networkCredential = new NetworkCredential(User, password);
                    try
                    {
                        // Bind throws on rejected credentials or connection failure; the inner
                        // catch records that itself, so such errors never reach the outer catch.
                        ldapconnection.Bind(networkCredential);
                        bool isSsl = sessionOptions.SecureSocketLayer;
                        Authenticated = true;
                    }
                    catch (Exception ex)
                    {
                        Authenticated = false;
                        message = ex.Message;
                        Logger4Net.WriteException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Authenticated = false;
                message = ex.Message;
                Logger4Net.WriteException(ex);
            }
            return Authenticated;
        }

        /// <summary>
        /// Builds the same path and runs the same search as the non-SSL route of Authenticate, but
        /// passes no authentication type to DirectoryEntry.
        /// </summary>
        public bool Authenticate_Old(string User, string password, out string message)
        {
            bool Authenticated = false;
            message = "";
            try
            {
                DirectoryEntry ldapconnection = null;
                string FullDN = string.Empty;
                if (!string.IsNullOrEmpty(Ldapconndetails.UserDN))
                {
                    FullDN = FullDN + Ldapconndetails.UserDN + ",";
                }
                FullDN = FullDN + Ldapconndetails.BASEDN;
                string ServerHost = Ldapconndetails.Host;
                if (Ldapconndetails.PortNumber != 0)
                {
                    ServerHost = ServerHost + ":" + Ldapconndetails.PortNumber.ToString();
                }
                ldapconnection = new DirectoryEntry("LDAP://" + ServerHost + "/" + FullDN, User, password);
                DirectorySearcher searcher = new DirectorySearcher(ldapconnection);
                SearchResult result = searcher.FindOne(); // This method performs either successful or fails
                Authenticated = true;
            }
            catch (Exception ex)
            {
                Authenticated = false;
                message = ex.Message;
                Logger4Net.WriteException(ex);
            }
            return Authenticated;
        }

        /// <summary>
        /// Success requires that the search finds an entry whose cn equals the user name, so a bind
        /// that works but matches no entry returns false. Errors are logged and copied into
        /// message, then rethrown instead of being turned into a false result.
        /// </summary>
        public bool Authenticate_User(string User, string password, out string message)
        {
            bool Authenticated = false;
            message = "";
            try
            {
                var attribs = "(cn";
                DirectoryEntry ldapconnection = null;
                string FullDN = string.Empty;
                if (!string.IsNullOrEmpty(Ldapconndetails.UserDN))
                {
                    FullDN = FullDN + Ldapconndetails.UserDN + ",";
                }
                FullDN = FullDN + Ldapconndetails.BASEDN;
                string ServerHost = Ldapconndetails.Host;
                if (Ldapconndetails.PortNumber != 0)
                {
                    ServerHost = ServerHost + ":" + Ldapconndetails.PortNumber.ToString();
                }

                // Compares the enum's name as text. Only a value named Secure selects secure
                // binding; every other value, Ssl3 included, binds with AuthenticationTypes.None.
                if (Ldapconndetails.AuthType.ToString().Equals("Secure"))
                {
                    ldapconnection = new DirectoryEntry("LDAP://" + ServerHost + "/" + FullDN, User, password, System.DirectoryServices.AuthenticationTypes.Secure);
                }
                else
                {
                    ldapconnection = new DirectoryEntry("LDAP://" + ServerHost + "/" + FullDN, User, password, System.DirectoryServices.AuthenticationTypes.None);
                }

                // For user "j(doe)" the filter becomes "(cn=j\28doe\29)", so the parentheses are
                // matched as literal characters instead of being read as filter syntax.
                string strSearch = attribs + "=" + EscapeLdapFilterValue(User) + ")";
                DirectorySearcher dssearch = new DirectorySearcher(ldapconnection, strSearch);
                SearchResult results = dssearch.FindOne(); // This method performs either successful or fails

                if (results != null)
                {
                    Authenticated = true;
                }
                else
                {
                    Authenticated = false;
                }
            }
            catch (DirectoryServicesCOMException directoryEx)
            {
                Logger4Net.WriteException(directoryEx);
                message = directoryEx.Message;
                throw directoryEx;
            }
            catch (Exception ex)
            {
                Authenticated = false;
                Logger4Net.WriteException(ex);
                message = ex.Message;
                throw ex;
            }
            return Authenticated;
        }

        /// <summary>
        /// Replaces each of the five characters with special meaning in LDAP search filters by a
        /// backslash and its two-digit hex code, and copies every other character unchanged. Null
        /// or empty input is returned as is; for example a*b becomes a\2ab.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            StringBuilder escaped = new StringBuilder();
            foreach (char ch in value)
            {
                switch (ch)
                {
                    // The backslash is escaped too, so any backslash sequence already in the input
                    // is matched literally and not read as an escape.
                    case '\\': escaped.Append("\\5c"); break;
                    case '*': escaped.Append("\\2a"); break;
                    case '(': escaped.Append("\\28"); break;
                    case ')': escaped.Append("\\29"); break;
                    case '\0': escaped.Append("\\00"); break;
                    default: escaped.Append(ch); break;
                }
            }
            return escaped.ToString();
        }

    }
}
