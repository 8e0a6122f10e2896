/*
 * Holds the state carried through a prompt or selector exchange, with no behavior beyond default
 * values: connection and session strings, document and report flags, answer text, and nested maps
 * of prompts and their elements. Every string and dictionary getter stores and returns an empty
 * value in place of null on first read, so callers can read and add to these members without null
 * checks. MicroSelectors extends MicroPrompts with a format string, a raw report byte array and
 * selector maps built the same way. Neither class raises change notifications or validates what it
 * is given.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Selvivik.Common;
using System.Windows;
using System.Data.Odbc;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using Selvivik.Common.Logging;

namespace Selvivik.Data
{
    /// <summary>
    /// Plain settings holder: callers set and read members directly, and no property updates
    /// another.
    /// </summary>
    public class MicroPrompts
    {
        private string _answerxml;
        private int _nestedcount;
        private bool _fromedit;
        private string _exceptionmessage;

        /// <summary>
        /// Each outer string key maps to its own string-to-string map. The inner maps are not
        /// created lazily, so a caller must add one under a key before writing into it.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _promptelementslist;
        private Dictionary<string, Dictionary<string, string>> _promptelementslist_selected;
        private Dictionary<string, string> _promptlist;
        private Dictionary<string, string> _prompttypelist;
        private bool _isdocument;
        private bool _isreport;
        private string _documentid;
        private string _reportid;
        private string _servername;
        private string _serverport;
        private string _projectname;
        private string _username;
        private string _password;
        private string _sessionid;
		private string _authtype;

        /// <summary>
        /// Reading stores string.Empty in place of null or empty, so after any read the field
        /// itself is non-null.
        /// </summary>
        public string answerxml
        {
            get
            {
                if (string.IsNullOrEmpty(_answerxml))
                {
                    _answerxml = string.Empty;
                }
                return _answerxml;
            }
            set
            {
                _answerxml = value;
            }
        }

        /// <summary>
        /// Plain integer with no range check; it starts at 0.
        /// </summary>
        public int nestedcount
        {
            get
            {
                return _nestedcount;
            }
            set
            {
                _nestedcount = value;
            }
        }

        public bool fromedit
        {
            get
            {
                return _fromedit;
            }
            set
            {
                _fromedit = value;
            }
        }

        public string exceptionmessage
        {
            get
            {
                if (string.IsNullOrEmpty(_exceptionmessage))
                {
                    _exceptionmessage = string.Empty;
                }
                return _exceptionmessage;
            }
            set
            {
                _exceptionmessage = value;
            }
        }


        /// <summary>
        /// Created on first read, after which the same instance is returned, so additions made
        /// through the getter persist. Assigning null makes the next read create a fresh empty map,
        /// and the old contents are not kept.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> promptelementslist
        {
            get
            {
                if (_promptelementslist == null)
                {
                    _promptelementslist = new Dictionary<string, Dictionary<string, string>>();
                }
                return _promptelementslist;
            }
            set
            {
                _promptelementslist = value;
            }
        }

        /// <summary>
        /// This is a separate instance from promptelementslist, and nothing copies entries between
        /// the two.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> promptelementslist_selected
        {
            get
            {
                if (_promptelementslist_selected == null)
                {
                    _promptelementslist_selected = new Dictionary<string, Dictionary<string, string>>();
                }
                return _promptelementslist_selected;
            }
            set
            {
                _promptelementslist_selected = value;
            }
        }

        /// <summary>
        /// promptlist and prompttypelist are independent maps; no code here keeps their keys
        /// matching.
        /// </summary>
        public Dictionary<string, string> promptlist
        {
            get
            {
                if (_promptlist == null)
                {
                    _promptlist = new Dictionary<string, string>();
                }
                return _promptlist;
            }
            set
            {
                _promptlist = value;
            }
        }

        public Dictionary<string, string> prompttypelist
        {
            get
            {
                if (_prompttypelist == null)
                {
                    _prompttypelist = new Dictionary<string, string>();
                }
                return _prompttypelist;
            }
            set
            {
                _prompttypelist = value;
            }
        }


        /// <summary>
        /// isdocument and isreport are independent flags. Both may be true or both false at once,
        /// since neither setter clears the other.
        /// </summary>
        public bool isdocument
        {
            get
            {
                return _isdocument;
            }
            set
            {
                _isdocument = value;
            }
        }

        public bool isreport
        {
            get
            {
                return _isreport;
            }
            set
            {
                _isreport = value;
            }
        }

        /// <summary>
        /// documentid and reportid are stored separately, whichever flag is set.
        /// </summary>
        public string documentid
        {
            get
            {
                if (string.IsNullOrEmpty(_documentid))
                {
                    _documentid = string.Empty;
                }
                return _documentid;
            }
            set
            {
                _documentid = value;
            }
        }

        public string reportid
        {
            get
            {
                if (string.IsNullOrEmpty(_reportid))
                {
                    _reportid = string.Empty;
                }
                return _reportid;
            }
            set
            {
                _reportid = value;
            }
        }

        public string servername
        {
            get
            {
                if (string.IsNullOrEmpty(_servername))
                {
                    _servername = string.Empty;
                }
                return _servername;
            }
            set
            {
                _servername = value;
            }
        }

        public string serverport
        {
            get
            {
                if (string.IsNullOrEmpty(_serverport))
                {
                    _serverport = string.Empty;
                }
                return _serverport;
            }
            set
            {
                _serverport = value;
            }
        }

        public string projectname
        {
            get
            {
                if (string.IsNullOrEmpty(_projectname))
                {
                    _projectname = string.Empty;
                }
                return _projectname;
            }
            set
            {
                _projectname = value;
            }
        }

        public string username
        {
            get
            {
                if (string.IsNullOrEmpty(_username))
                {
                    _username = string.Empty;
                }
                return _username;
            }
            set
            {
                _username = value;
            }
        }

        public string password
        {
            get
            {
                if (string.IsNullOrEmpty(_password))
                {
                    _password = string.Empty;
                }
                return _password;
            }
            set
            {
                _password = value;
            }
        }

        public string sessionid
        {
            get
            {
                if (string.IsNullOrEmpty(_sessionid))
                {
                    _sessionid = string.Empty;
                }
                return _sessionid;
            }
            set
            {
                _sessionid = value;
            }
        }

        public string authtype
        {
            get
            {
                if (string.IsNullOrEmpty(_authtype))
                {
                    _authtype = string.Empty;
                }
                return _authtype;
            }
            set
            {
                _authtype = value;
            }
        }

        /// <summary>
        /// Nothing is initialized here. Every reference member starts null and is filled by its
        /// getter on first read, while the flags start false and nestedcount starts at 0.
        /// </summary>
        public MicroPrompts()
        {
        }

    }

    /// <summary>
    /// Adds format, report bytes and selector maps to the prompt state; inherited members keep
    /// their lazy defaults.
    /// </summary>
    public class MicroSelectors : MicroPrompts
    {
        private string _format;
        private byte[] _ReportData;

        private Dictionary<string, Dictionary<string, string>> _selectorelementslist;
        private Dictionary<string, Dictionary<string, string>> _selectorelementslist_selected;
        private Dictionary<string, string> _selectorslist;

        public string format
        {
            get
            {
                if (string.IsNullOrEmpty(_format))
                {
                    _format = string.Empty;
                }
                return _format;
            }
            set
            {
                _format = value;
            }
        }

        /// <summary>
        /// This is the only reference-type property in these classes without a default: it returns
        /// null until assigned. The array is stored and returned as the same reference.
        /// </summary>
        public byte[] ReportData
        {
            get
            {
                return _ReportData;
            }
            set
            {
                _ReportData = value;
            }
        }


        /// <summary>
        /// Same shape as promptelementslist: created on first read, with inner maps that the caller
        /// must add before use.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> selectorelementslist
        {
            get
            {
                if (_selectorelementslist == null)
                {
                    _selectorelementslist = new Dictionary<string, Dictionary<string, string>>();
                }
                return _selectorelementslist;
            }
            set
            {
                _selectorelementslist = value;
            }
        }

        /// <summary>
        /// This is a separate instance from selectorelementslist, and nothing copies entries
        /// between the two.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> selectorelementslist_selected
        {
            get
            {
                if (_selectorelementslist_selected == null)
                {
                    _selectorelementslist_selected = new Dictionary<string, Dictionary<string, string>>();
                }
                return _selectorelementslist_selected;
            }
            set
            {
                _selectorelementslist_selected = value;
            }
        }

        /// <summary>
        /// Created on first read like the other maps; nothing here ties its keys to the selector
        /// element maps.
        /// </summary>
        public Dictionary<string, string> selectorslist
        {
            get
            {
                if (_selectorslist == null)
                {
                    _selectorslist = new Dictionary<string, string>();
                }
                return _selectorslist;
            }
            set
            {
                _selectorslist = value;
            }
        }

    }
}
