/*
 * Holds the record of one web request made during a stress run: its URL, raw response bytes,
 * timing, status, BI software and model type, and run details. Several properties work out their
 * value when read. User and PageName pull query values out of Url through GetValueFromUrl, and
 * TotalTime subtracts Ignore_time from the span between start and end. ContentLength falls back to
 * the length of Data, and CurrentRun turns CurrentRunId into an eRun name. GetString joins the
 * main fields into a multi-line text summary.
 */
using System;
using System.Linq;
using System.Text;
using Selvivik.Entities;
using System.Windows;
using System.Windows.Markup;
using System.Net;


namespace Selvivik.CommonControls.Model.Stress
{
    public class WebResponseModel
    {
        public int Id { get; set; }
        public string Url { get; set; }
        private string _user;
        /// <summary>
        /// Read lazily from the NQUser value in Url and cached, but only once it is non-empty. A
        /// URL without that key is searched again on every read and yields an empty string. An
        /// assigned non-empty value is returned instead of anything from the URL.
        /// </summary>
        public string User
        {
            get
            {
                if (string.IsNullOrEmpty(this._user))
                {
                    this._user = GetValueFromUrl(Url, "NQUser");
                }
                return _user;
            }
            set { this._user = value; }
        }
        public string RequestType { get; set; }
        public int PageId { get; set;}
        public byte[] Data { get; set; }
        public string StatusCode { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }

        private double _totalTime;
        /// <summary>
        /// Recomputed from the timestamps on every read: the seconds between StartTime and EndTime
        /// minus Ignore_time, rounded to two decimals. For a 5.5 second span with Ignore_time 1.25
        /// the result is 4.25. A result of zero or below, such as an EndTime still at its default
        /// or an ignore time longer than the span, is reported as 0.1.
        /// </summary>
        public double TotalTime
        {
            get
            {
                _totalTime = Math.Round((EndTime - StartTime).TotalSeconds - Ignore_time , 2);
                if(_totalTime <=  0)
                {
                    _totalTime = 0.1;
                }
                return _totalTime;
            }
            set { this._totalTime = value; }
        }
        private double _ignoreTime;
        /// <summary>
        /// Stored unrounded and rounded to two decimals only when read, so TotalTime subtracts the
        /// rounded value.
        /// </summary>
        public double Ignore_time
        {
            get
            {
                return Math.Round(_ignoreTime,2);
            }
            set { this._ignoreTime = value; }
        }

        private string _pageName;
        /// <summary>
        /// Same lazy lookup and caching rule as User, using the PAGE value in Url.
        /// </summary>
        public string PageName
        {
            get
            {
                if (string.IsNullOrEmpty(this._pageName))
                {
                    this._pageName = GetValueFromUrl(Url, "PAGE");
                }
                return _pageName;
            }
            set { this._pageName = value; }
        }

        private string _Parameters;
        /// <summary>
        /// Never returns null: an unset or null value reads as an empty string, which is also
        /// stored back into the field.
        /// </summary>
        public string Parameters
        {
            get
            {
                if (string.IsNullOrEmpty(this._Parameters))
                {
                    this._Parameters = string.Empty;
                }
                return _Parameters;
            }
            set { this._Parameters = value; }
        }
        /// <summary>
        /// Defaults to "html". WebResponseDetailsViewModel compares it case-insensitively to pick
        /// how Data is processed and which file extension is used.
        /// </summary>
        private string _selectedFormat = "html";
        public string Format
        {
            get
            {
                return _selectedFormat;
            }
            set
            {
                _selectedFormat = value;
            }
        }
        
        private long _contentLength;
        /// <summary>
        /// A positive assigned value is kept as is. Otherwise the length of Data is used, or 0 when
        /// Data is null. Once a positive length has been stored it is returned even if Data is
        /// later replaced.
        /// </summary>
        public long ContentLength
        {
            get
            {
                if (_contentLength <= 0)
                {
                    _contentLength = this.Data != null ? this.Data.Length : 0;
                }
                return this._contentLength;
            }
            set { this._contentLength = value; }
        }

        private BISoftware _bi_soft_type;
        public BISoftware Bi_soft_type
        {
            get { return _bi_soft_type; }
            set { this._bi_soft_type = value; }
        }

        private BIModelType _model_type;
        public BIModelType Model_type
        {
            get { return _model_type; }
            set { this._model_type = value; }
        }
        private int _userCount;
        public int UserCount
        {
            get { return _userCount; }
            set { this._userCount = value; }
        }
        private int _currentRunId;
        public int CurrentRunId
        {
            get { return _currentRunId; }
            set { this._currentRunId = value; }
        }

        private string _currentRun_string;
        /// <summary>
        /// Subtracts one from CurrentRunId and casts the result to eRun, so id 1 maps to the member
        /// whose underlying value is 0. An id with no matching member produces its number as text,
        /// because the enum cast does not check the value.
        /// </summary>
        public string CurrentRun
        {
            get
            {   
                try
                {
                    _currentRun_string = ((eRun)((CurrentRunId-1))).ToString();
                }
                catch
                {
                    _currentRun_string = eRun.Run1.ToString();
                }
                return _currentRun_string;
            }
         }

        private double _TotalRunTime;
        public double TotalRunTime
        {
            get { return _TotalRunTime; }
            set { this._TotalRunTime = value; }
        }

        private DateTime _runStartTime;
        public DateTime RunStartTime
        {
            get { return _runStartTime; }
            set { this._runStartTime = value; }
        }

        /// <summary> Method for GetValueFromUrl</summary>
        private string GetValueFromUrl(string url, string key)
        {
            // Splits Url on '&' and checks each segment, ignoring case, for one that begins with
            // the key. Every match overwrites value, so the last matching segment wins. The text
            // after the segment's last '=' is kept, with %20 turned into spaces. For
            // "x?a=1&NQUser=test%20user" and key "NQUser" the result is "test user". No match, or
            // a null or empty url, gives an empty string.
            string value = string.Empty;
            if (!string.IsNullOrEmpty(url))
            {
                string upperKey = key.ToUpper();
                string[] urlList = Url.Split('&');
                foreach (string str in urlList)
                {
                    if (str.ToUpper().StartsWith(upperKey) || str.ToUpper().StartsWith("&" + upperKey))
                    {
                        value = str.Replace("&", "").Split('=').LastOrDefault().Replace("%20", " ");
                    }
                }

            }
            return value;
        }

        /// <summary>
        /// The typed status, kept apart from the StatusCode text; neither is derived from the other
        /// here.
        /// </summary>
        public HttpStatusCode HttpResponseCode { get; set; }
        /// <summary> Method for GetString</summary>
        public string GetString()
        {
            // Builds a one-line-per-field summary. User, PageName, ContentLength and TotalTime go
            // through their getters, so reading them here can cache values into their backing
            // fields.
            StringBuilder stringBuilder = new StringBuilder("");
            stringBuilder.AppendLine("Request Type: " + this.RequestType);
            stringBuilder.AppendLine("Request Page: " + this.PageName);
            stringBuilder.AppendLine("Request User: " + this.User);
            stringBuilder.AppendLine("Request StartTime: " + this.StartTime);         
            stringBuilder.AppendLine("Status Code: " + this.StatusCode);
            stringBuilder.AppendLine("Content Length(byte[] length): " + this.ContentLength);
            stringBuilder.AppendLine("Request StartTime: " + this.StartTime);
            stringBuilder.AppendLine("Response EndTime: " + this.EndTime);
            stringBuilder.AppendLine("TotalTime(sec): " + this.TotalTime);
      
            return stringBuilder.ToString();
        }

        public override string ToString()
        {
            // Returns an empty string rather than the GetString summary.
            string toPrint = string.Empty;
            return toPrint;
        }
    }
}
