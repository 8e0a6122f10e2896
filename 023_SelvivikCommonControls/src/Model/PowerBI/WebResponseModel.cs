/*
 * Records one HTTP request made during a run and what came back: URL, type, status, timing, raw
 * data and run context. Several values are worked out on read rather than stored: User and
 * PageName are parsed from query keys in Url when unset, TotalTime is recomputed from start and
 * end minus Ignore_time, ContentLength falls back to the length of Data, and CurrentRun turns
 * CurrentRunId into an eRun name. GetString assembles these into a multi-line text summary.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using Selvivik.Entities;
using Selvivik.CommonControls.Model.Stress;
namespace Selvivik.CommonControls.Model.PowerBI
{
    public class WebResponseModel
    {
        public DateTime RP_Load_StartTime { get; set; }
        public DateTime RP_Load_EndTime { get; set; }

        public int Id { get; set; }
        public string Url { get; set; }
        private string _user;
        public string User {
            get
            {
                // Parsed from the NQUser key only while no value is cached; when the key is absent
                // the result is empty and parsing repeats on the next read.
                if (string.IsNullOrEmpty(_user))
                {
                    _user = GetValueFromUrl(Url, "NQUser");
                }
                return _user;
            }
            set
            {
                _user = value;
            }
        }
        /// <summary>
        /// Defaults to true, so a response counts as successful until it is marked otherwise.
        /// </summary>
        private bool _RP_PG_Success = true;
        public bool RP_PG_Success
        {
            get { return _RP_PG_Success; }
            set { _RP_PG_Success = value; }
        }
        private string _RP_Message;
        public string RP_Message
        {
            get
            {
                if (string.IsNullOrEmpty(_RP_Message))
                    _RP_Message = string.Empty;
                return _RP_Message;
            }
            set
            {
                _RP_Message = value;
            }
        }
        public string RequestType { get; set; }
        public int PageId { get; set; }
        
        public byte[] Data { get; set; }
        public string StatusCode { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        private double _totalTime;
        public double TotalTime
        {
            get { 
                // Recomputed on every read, so a value passed to the setter is replaced before it
                // is returned. Start 10:00:00, End 10:00:02.5 and Ignore_time 0.5 give 2.0; an
                // Ignore_time of 3 gives -0.5, which becomes 0.1.
                _totalTime=(EndTime-StartTime).TotalSeconds-Ignore_time;
                // Zero or negative durations, including an EndTime still at its default, are
                // raised to a floor of 0.1 seconds.
                if (_totalTime<=0)
                {
                    _totalTime = 0.1; 
                }
                return _totalTime;
            }
            set { 
                _totalTime=value;
            }
        }

        private double _ignoreTime;

        public double Ignore_time
        {
            get { return _ignoreTime; }
            set { _ignoreTime = value; }
        }

        private string _pageName;
        public string PageName {
            get {
                if (string.IsNullOrEmpty(_pageName))
                {
                    _pageName = GetValueFromUrl(Url, "PAGE");
                }
                return _pageName;
            }
            set {
                _pageName = value;
            }
        }

        private string _ReportName;

        public string ReportName
        {
            get { return _ReportName; }
            set { _ReportName = value; }
        }


        private string _Parameters;
        public string Parameters { 
            get
            {
                if (string.IsNullOrEmpty(_Parameters))
                    _Parameters = string.Empty;
                return _Parameters;
            }
            set { _Parameters = value; }
        }

        /// <summary>
        /// Defaults to "html" until a caller sets another format.
        /// </summary>
        private string _selectedFormat = "html";
        public string Format
        {
            get { return _selectedFormat; }
            set { _selectedFormat = value; }
        }

        private long _contentLength;
        public long ContentLength {
            get
            {
                // A length of 0 or less counts as unset, so the byte count of Data is used; once
                // positive the value is cached, and a null Data leaves 0.
                if (_contentLength <= 0)
                {
                    _contentLength = Data != null ? Data.Length : 0;
                }
                return _contentLength;
            }
            set { _contentLength = value; }
        }

        private BISoftware _bi_soft_type;
        public BISoftware Bi_soft_type
        {
            get { return _bi_soft_type; }
            set { _bi_soft_type = value; }
        }
        private BIModelType _model_type;
        public BIModelType Model_type
        {
            get { return _model_type; }
            set { _model_type = value; }
        }

        private int _userCount;
        public int UserCount
        {
            get { return _userCount; }
            set { _userCount = value; }
        }

        private int _currentRunId;

        public int CurrentRunId
        {
            get { return _currentRunId; }
            set { _currentRunId = value; }
        }
        private string _currentRun_string;
        public string CurrentRun
        {
            get {
                try
                {
                    // Run ids are shifted down by one before the cast, so CurrentRunId 1 maps to
                    // the eRun member with value 0; any exception in the conversion falls back to
                    // Run1's name.
                    _currentRun_string=((eRun)(CurrentRunId - 1)).ToString();
                }
                catch
                {
                    _currentRun_string = eRun.Run1.ToString();
                }
                return _currentRun_string; }
        }

        private double _TotalRunTime;
        public double TotalRunTime
        {
            get { return _TotalRunTime; }
            set { _TotalRunTime = value; }
        }

        private DateTime _runStartTime;
        public DateTime RunStartTime
        {
            get { return _runStartTime; }
            set { _runStartTime = value; }
        }

        /// <summary>
        /// Splits the instance's Url on '&amp;' and, for each segment whose upper-cased text starts
        /// with the key, takes the text after its last '=' with %20 turned into spaces; a later
        /// match overwrites an earlier one. For "h/r?a=1&amp;page=Sales%20View&amp;NQUser=bob", key
        /// PAGE gives "Sales View" and NQUser gives "bob". Matching is by prefix, so PAGE also
        /// matches a PAGENAME segment, and a key right after '?' sits inside the first segment and
        /// is not matched.
        /// </summary>
        private string GetValueFromUrl(string url, string key)
        {
            string _value = string.Empty;
            if (!string.IsNullOrEmpty(url))
            {
                string[] _first = Url.Split('&');
                foreach (string _str in _first)
                {
                    if (_str.ToUpper().StartsWith(key.ToUpper()) || _str.ToUpper().StartsWith("&" + key.ToUpper()))
                    {
                        _value = _str.Replace("&", "").Split('=').LastOrDefault().Replace("%20", " ");
                    }
                }
            }
            return _value;
        }
        public HttpStatusCode HttpResponseCode { get; set; }

        /// <summary>
        /// Reads the derived getters, so a call may parse and cache User and PageName and
        /// recomputes TotalTime.
        /// </summary>
        public string GetString()
        {
            StringBuilder _sb = new StringBuilder("");

            _sb.AppendLine("Request Type: " + RequestType);
            _sb.AppendLine("Request Page: " + PageName);
            _sb.AppendLine("Request User: " + this.User);
            _sb.AppendLine("Request StartTime: " + StartTime);
            _sb.AppendLine("Status Code: " + StatusCode);
            _sb.AppendLine("Content Length(byte[] length): " + ContentLength);
            _sb.AppendLine("Request StartTime: " + StartTime);
            _sb.AppendLine("Response EndTime: " + EndTime);
            _sb.AppendLine("TotalTime(sec): " + TotalTime);


            return _sb.ToString();
        }
        /// <summary>
        /// Returns an empty string, so a list that displays this model directly shows a blank
        /// entry.
        /// </summary>
        public override string ToString()
        {

            string _status = string.Empty;
            return _status;
        }
    }
}
