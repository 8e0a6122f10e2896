/*
 * Holds the state of one run: timing, status, output bytes with their file name and format, and
 * two connection models, each with its own user list. The connection setters swap the assigned
 * model for a matching entry in the corresponding user list, loading that list through
 * TreeModelData from the model's mapping when needed. The Create*File methods add an extension to
 * FileName when it has none, make sure the Upgrade folder under the application directory exists,
 * and write Data to the FileName path unless a file is already there. PostMessage stores a browser
 * received from the pool and reports it back through BrowserPoolDelegate, tagged with UniqueId;
 * Dispose disposes that browser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selvivik.Entities;
using System.IO;
using System.Windows;
using Selvivik.Data;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Newtonsoft.Json;
using Selvivik.Common.Events;
using System.Xml.Serialization;
using static Selvivik.Common.DelegateFactory;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public class RunModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Both times start at construction. Duration therefore keeps its stored value until
        /// EndTime is set later than StartTime.
        /// </summary>
        DateTime _startTime = DateTime.Now;
        double _duration;
        DateTime _endTime = DateTime.Now;
        byte[] _data;
        string _fileName;
        string _name;
        EStatus _status;
        string _error;
        BIModel _connectionOneModel;
        BIModelType _modelType;
        BIModel _connectionTwoModel;
        BIModelCollection _UserCollectionOne;
        BIModelCollection _UserCollectionTwo;
        string _format;
        byte[] _marksData;
        List<TableauParameter> _parametersCollection;
        byte[] _filtersData;
        public PostMessageDelegate PostCallBack;
        /// <summary>
        /// PostMessage invokes this with Action "Add" once a browser has been attached to this run.
        /// </summary>
        public PostMessageDelegate BrowserPoolDelegate;
        object _browserControl;
        string _uniqueId;

        public DateTime StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                _startTime = value;
                OnPropertyChanged(() => this.StartTime);
                // Duration is derived from both times, so bound views are told to re-read it
                // whenever either time changes.
                OnPropertyChanged(() => this.Duration);
            }
        }

        public DateTime EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                _endTime = value;
                OnPropertyChanged(() => this.EndTime);
                OnPropertyChanged(() => this.Duration);
            }
        }

        public double Duration
        {
            get
            {
                // A span of 65.678 seconds gives 65.68: the rounded value is cached in _duration
                // and returned. When EndTime is not after StartTime, the last cached or assigned
                // value is returned instead, so the setter only has an effect in that case.
                if (this.EndTime > this.StartTime)
                {
                    TimeSpan t = this.EndTime - this.StartTime;
                    _duration = Math.Round(t.TotalSeconds, 2);
                }
                return _duration;
            }
            set
            {
                _duration = value;
                OnPropertyChanged(() => this.Duration);
            }
        }

        public byte[] Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
                OnPropertyChanged(() => this.Data);
            }
        }

        public string FileName
        {
            get
            {

                // Null becomes empty here, so the EndsWith calls and the concatenations in the
                // Create*File methods never see null.
                if (string.IsNullOrEmpty(_fileName))
                {
                    _fileName = string.Empty;
                }
                return _fileName;
            }
            set
            {
                _fileName = value;
                OnPropertyChanged(() => this.FileName);
            }
        }

        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(_name))
                {
                    _name = string.Empty;
                }
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged(() => this.Name);
            }
        }

        public EStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
                OnPropertyChanged(() => this.Status);
            }
        }

        public string Error
        {
            get
            {
                if (string.IsNullOrEmpty(_error))
                {
                    _error = string.Empty;
                }
                return _error;
            }
            set
            {
                _error = value;
                OnPropertyChanged(() => this.Error);
            }
        }

        public BIModel ConnectionOneModel
        {
            get
            {
                return _connectionOneModel;
            }
            set
            {
                // The field takes the incoming value first. The UserCollectionOne getter can then
                // lazily load the list from that value's mapping, and if no list is available and
                // there is no mapping, the value is stored exactly as given.
                _connectionOneModel = value;
                if (UserCollectionOne != null && value != null)
                {
                    // An exact match needs actual user name, user name and namespace all to agree.
                    // Among duplicates, the first wins, and no match leaves null, which triggers
                    // the fallback below.
                    _connectionOneModel = UserCollectionOne.Where(u => (u.ActualUserName == value.ActualUserName) && (u.UserName==value.UserName && u.Bi_namespace==value.Bi_namespace)).FirstOrDefault();
                }

                // Fallback: reload the user list from the incoming model's mapping and match more
                // loosely. Entries are tried first by actual user name plus user name, then by
                // actual user name alone. If no mapping is present, the field keeps the value from
                // the list match above.
                if (_connectionOneModel == null && value != null && value.Mapping != null)
                {
                    // This replaces any cached list and raises a change notification for it.
                    UserCollectionOne = TreeModelData.Instance.GetUserCollection(value.Mapping);
                    if (UserCollectionOne != null)
                    {
                        _connectionOneModel = UserCollectionOne.Where(u => (u.ActualUserName == value.ActualUserName) && (u.UserName == value.UserName )).FirstOrDefault();
                        if (_connectionOneModel == null)
                        {
                            _connectionOneModel = UserCollectionOne.Where(u => (u.ActualUserName == value.ActualUserName)).FirstOrDefault();
                        }
                    }
                }
                // The notification fires even when the stored entry differs from the assigned
                // value, so bindings read back the resolved list entry.
                OnPropertyChanged(() => this.ConnectionOneModel);
            }
        }

        public BIModelType ModelType
        {
            get
            {
                return _modelType;
            }
            set
            {
                _modelType = value;
                OnPropertyChanged(() => this.ModelType);
            }
        }

        public BIModel ConnectionTwoModel
        {
            get
            {
                return _connectionTwoModel;
            }
            set
            {
                // This setter mirrors ConnectionOneModel: assigning first lets the
                // UserCollectionTwo getter load from the new value's mapping, then an exact
                // three-field match is looked up.
                _connectionTwoModel = value;
                if (UserCollectionTwo != null && value != null)
                {

                    _connectionTwoModel = UserCollectionTwo.Where(u =>( u.ActualUserName == value.ActualUserName) && (u.UserName == value.UserName && u.Bi_namespace==value.Bi_namespace) ).FirstOrDefault();
                }

                // Falls back to reloading the second user list from the incoming mapping, then
                // matches on actual user name plus user name, then on actual user name alone.
                if (_connectionTwoModel == null && value != null && value.Mapping != null)
                {
                    UserCollectionTwo = TreeModelData.Instance.GetUserCollection(value.Mapping);
                    if (UserCollectionTwo != null)
                    {
                        _connectionTwoModel = UserCollectionTwo.Where(u =>  (u.ActualUserName == value.ActualUserName) && ( u.UserName == value.UserName)).FirstOrDefault();
                        if (_connectionTwoModel == null)
                        {
                            _connectionTwoModel = UserCollectionTwo.Where(u =>  (u.ActualUserName == value.ActualUserName)).FirstOrDefault();
                        }
                    }
                }
                OnPropertyChanged(() => this.ConnectionTwoModel);
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        public BIModelCollection UserCollectionOne
        {
            get
            {
                // The list loads once and stays cached until the setter replaces it. Without a
                // model or mapping it stays null, and the load is tried again on the next read.
                if (_UserCollectionOne == null && ConnectionOneModel != null && ConnectionOneModel.Mapping != null)
                {
                    _UserCollectionOne = TreeModelData.Instance.GetUserCollection( ConnectionOneModel.Mapping);
                }
                return _UserCollectionOne;
            }
            set
            {
                _UserCollectionOne = value;
                OnPropertyChanged(() => this.UserCollectionOne);
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        public BIModelCollection UserCollectionTwo
        {
            get
            {
                if (_UserCollectionTwo == null && ConnectionTwoModel != null && ConnectionTwoModel.Mapping != null)
                {
                    _UserCollectionTwo = TreeModelData.Instance.GetUserCollection( ConnectionTwoModel.Mapping);
                }
                return _UserCollectionTwo;
            }
            set
            {
                _UserCollectionTwo = value;
                OnPropertyChanged(() => this.UserCollectionTwo);
            }
        }

        public string Format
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
                OnPropertyChanged(() => this.Format);
            }
        }

        public byte[] MarksData
        {
            // Unlike most properties here, this one and the two that follow raise no change
            // notification when set.
            get
            {
                return _marksData;
            }
            set
            {
                _marksData = value;
            }
        }

        public List<TableauParameter> ParametersCollection
        {
            get
            {
                return _parametersCollection;
            }
            set
            {
                _parametersCollection = value;
            }
        }

        public byte[] FiltersData
        {
            get
            {
                return _filtersData;
            }
            set
            {
                _filtersData = value;
            }
        }

        /// <summary>
        /// Data is decoded with StreamReader's default encoding and trimmed. Text starting with
        /// "&lt;!DOCTYPE" or "&lt;taskResponse" counts as markup for any model. For Tableau models
        /// only, CheckHtml.ContainsHTML is also consulted, and Bi_model is read only when both
        /// prefix tests fail. Data must be non-null.
        /// </summary>
        public bool CheckForHtmlData(BIModel Bi_model)
        {
            bool flag = false;
            var stream = new MemoryStream(this.Data);
            // Disposing the reader also disposes the memory stream beneath it.
            using (var reader = new StreamReader(stream))
            {
                var textData = reader.ReadToEnd();
                if (textData.Trim().StartsWith("<!DOCTYPE") || textData.Trim().StartsWith("<taskResponse") ||
                    (Bi_model.BI_Type.softwareType == BISoftware.TABLEAU && CheckHtml.ContainsHTML(textData.ToString().Trim())))
                {
                    flag = true;
                }
            }
            return flag;
        }

        /// <summary>
        /// For example, FileName "report" with bytes beginning "&lt;!DOCTYPE html&gt;" becomes
        /// "report.html", and PDF bytes give "report.pdf". A name already ending in ".pdf" or
        /// ".html" is kept as is and the content check is skipped. The suffix test is
        /// case-sensitive.
        /// </summary>
        public void CreatePdfFile(BIModel bi_Model)
        {
            string uploadFolder = Path.Combine(ConfigurationHelper.AppDirectory, "Upgrade");
            if (!(this.FileName.EndsWith(".pdf") || this.FileName.EndsWith(".html")))
            {
                string extension = string.Empty;
                bool isHTML = CheckForHtmlData(bi_Model);
                if (isHTML)
                {
                    extension = this.FileName + ".html";
                } 
                else
                {
                    extension = this.FileName + ".pdf";
                }
                this.FileName = extension;                
            }
            // A file already at the FileName path is left untouched, so a repeated call does not
            // overwrite earlier output.
            if (!File.Exists(this.FileName))
            {
                if (!Directory.Exists(uploadFolder))
                {
                    Directory.CreateDirectory(uploadFolder);
                }
             
                // Write failures are logged and swallowed. The caller gets no signal, and FileName
                // keeps its new extension either way.
                try
                {
                    using (var stream = new FileStream(this.FileName, FileMode.Create, FileAccess.Write))
                    {
                        stream.Write(this.Data, 0, this.Data.Length);
                        stream.Close();
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// When FileName lacks ".xlsx", ".xls" or ".html", the extension comes from the
        /// UseXLSXfor2007 setting and replaces the argument. For example, "true" in any letter case
        /// turns "sheet" into "sheet.xlsx", while "false" or an unparsable value gives "sheet.xls".
        /// An existing file at the resulting path is not overwritten, and write errors are logged.
        /// </summary>
        public void CreateExcelFile(string extension)
        {
            string uploadFolder = Path.Combine(ConfigurationHelper.AppDirectory, "Upgrade");
            if (!(this.FileName.EndsWith(".xlsx") || this.FileName.EndsWith(".xls") || this.FileName.EndsWith(".html")))
            {
                string newFileName = string.Empty;
                bool isXLSX = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseXLSXfor2007"].ToString(), out isXLSX);
                if (isXLSX)
                {
                    extension = ".xlsx";
                }
                else
                {
                    extension = ".xls";
                }
                newFileName = this.FileName + extension;
                this.FileName = newFileName;
            }
            if (!File.Exists(this.FileName))
            {
                if (!Directory.Exists(uploadFolder))
                {
                    Directory.CreateDirectory(uploadFolder);
                }

                try
                {
                    using (var stream = new FileStream(this.FileName, FileMode.Create, FileAccess.Write))
                    {
                        stream.Write(this.Data, 0, this.Data.Length);
                        stream.Close();
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// The suffix test uses the caller's extension: "chart" becomes "chart.png" by default,
        /// while "chart.png" is kept. Other behaviour matches the PDF and Excel writers: an
        /// existing file is kept, and write errors are only logged.
        /// </summary>
        public void CreateImageFile(string extension = ".png")
        {
            string uploadFolder = Path.Combine(ConfigurationHelper.AppDirectory, "Upgrade");
            if (!this.FileName.EndsWith(extension))
            {
                this.FileName = this.FileName + extension;
            }
            if (!File.Exists(this.FileName))
            {
                if (!Directory.Exists(uploadFolder))
                {
                    Directory.CreateDirectory(uploadFolder);
                }
          
                try
                {
                    using (var stream = new FileStream(this.FileName, FileMode.Create, FileAccess.Write))
                    {
                        stream.Write(this.Data, 0, this.Data.Length);
                        stream.Close();
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Typed as object, so Dispose has to reach the browser's Dispose through dynamic dispatch.
        /// </summary>
        public object BrowserControl
        {
            get
            {
                return _browserControl;
            }
            set
            {
                _browserControl = value;
                OnPropertyChanged(() => this.BrowserControl);
            }
        }

        [JsonIgnore]
        [XmlIgnore]
        public string UniqueId
        {
            get
            {
                // A fresh GUID string is made on first read and kept after that. Since the id is
                // excluded from JSON and XML serialization, a deserialized run gets a new one.
                if (string.IsNullOrEmpty(_uniqueId))
                {
                    _uniqueId = Guid.NewGuid().ToString();
                }
                return _uniqueId;
            }
            set
            {
                _uniqueId = value;
            }
        }

        public void PostMessage(CustomDelegateArgs args)
        {
            // Only pool messages named "browser" (case-insensitive) that carry data are handled.
            // All other messages are ignored.
            if (args != null && args.Type == CustomEventArgType.BrowserPool && args.Data != null && args.Name.Equals("browser", StringComparison.InvariantCultureIgnoreCase))
            {
                BrowserControl = args.Data;
                if (BrowserPoolDelegate != null)
                {
                    // The reply carries this run's Name, the stored browser and UniqueId in
                    // Message, so the receiver can tie the browser to this run.
                    BrowserPoolDelegate(new CustomDelegateArgs { Name = this.Name, Data = this.BrowserControl, Message = UniqueId, Action = "Add", Type = CustomEventArgType.BrowserPool });
                }
            }
        }

        public void Dispose()
        {
            Logger4Net.Write(LogLevel.Debug, "Method Entry: " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            // Binding Dispose at runtime works for any browser type. A missing Dispose method or
            // an exception thrown during disposal is caught and logged, so the collection and the
            // exit log below still run.
            try
            {
                //Dispose the browser
                if ((dynamic)BrowserControl != null)
                {
                    ((dynamic)BrowserControl).Dispose();
                }
            }
            catch (Exception exp)
            {
                Logger4Net.WriteException(exp);
            }
            // A full garbage collection is forced after the browser is released.
            GC.Collect();
            GC.SuppressFinalize(this);
            Logger4Net.Write(LogLevel.Debug, "Method Exit: " + System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
    }
}
