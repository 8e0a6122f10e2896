/*
 * Imports one report link from a text file the user picks and makes it the comparison's source
 * report, then runs the queries. InitReportOpenFileCommand builds the command that shows the file
 * dialog and hands the chosen file to OpenFileAsync. OpenFileAsync first checks a session for
 * BIModel_One with the service context that matches its software type. It then parses lines with
 * that type's parser, fills DataCompare_Model from the first usable line and runs QueryExecutioner
 * on a pool thread. BIModel_One, Settings, DataCompare_Model, Test_Plan and the timer_old field
 * are shared with the rest of the view model. In the docId branch, work continues in page-load
 * handlers that call CreateWithDelay after the reading loop has already ended.
 */
using Selvivik.Entities;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Selvivik.Data;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common.Events;
using Selvivik.Common;
using System.Windows.Controls;
using System.Linq;
using Microsoft.Win32;
using System.Web;
using System.Web.Script.Serialization;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class ReportViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Holds the import command. It is null until InitReportOpenFileCommand assigns it, so that
        /// method has to run before the view can invoke the command.
        /// </summary>
        public ICommand Command_Report_OpenFile;

        /// <summary>
        /// The delegate is an async lambda passed where DelegateCommand&lt;object&gt; expects an
        /// action, so it runs as async void. The command returns to its caller at the first await
        /// and does not wait for the import to finish.
        /// </summary>
        private void InitReportOpenFileCommand()
        {
            // The command parameter is not used. A file is only read when the dialog returns true.
            Command_Report_OpenFile = new DelegateCommand<object>(async passedParameter =>
            {
                // A new dialog is made on each run. Its file name box starts with "Import", and
                // the user must confirm a file before anything is read.
                OpenFileDialog op = new OpenFileDialog();
                op.FileName = "Import";
                // When the user types a name without an extension, the dialog appends this
                // default, so "report" becomes "report.txt".
                op.DefaultExt = ".txt";
                // The filter becomes "Documents (.txt)|*.txt".
                op.Filter = string.Format("Documents ({0})|*{0}", ".txt");
                // ShowDialog returns a nullable bool. Both false and null count as no choice in
                // the test below, so cancelling leaves the busy state untouched.
                var result = op.ShowDialog();
                if (result == true)
                {
                    // OpenFileAsync reads only FileName from the dialog, and it does so after the
                    // dialog has closed.
                    await OpenFileAsync(op);
                }
            });
        }

        /// <summary>
        /// Checks the session for the selected reporting server, then reads the chosen file line by
        /// line and turns the first usable report link into DataCompare_Model. Each platform reads
        /// different keys from the parsed link. Every exit path clears the busy cursor. The SAPBOXI
        /// path clears it from its own browser callbacks.
        /// </summary>
        private async Task OpenFileAsync(OpenFileDialog op)
        {
            // The busy text and the busy cursor are raised before the session check, because that
            // check awaits remote work that can take a while.
            Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
            // The same Test_Plan object is the event source and the event's Data, so listeners can
            // tell which plan is busy.
            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Selvivik.Common.Events.CommonEventArgs()
            {
                Data = Test_Plan,
                IsBusy = true
            });
            // Software types not listed here keep true and go straight to parsing without a
            // session check.
            bool _canConnect = true;
            // BIModel_One and its BI_Type must be set before this method runs, because the
            // software type is read here to choose the session service.
            if (this.BIModel_One.BI_Type.softwareType == BISoftware.OBIEE)
            {
                // Each CheckBISession receives a one-element list holding BIModel_One. The awaited
                // result alone decides whether the file is read at all.
                _canConnect = await BIServiceContext.Instance.CheckBISession(new List<BIModel>() { this.BIModel_One });
            }
            else if (this.BIModel_One.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
            {
                _canConnect = await SAPBOServiceContext.Instance.CheckBISession(new List<BIModel>() { this.BIModel_One });
            }
            else if (this.BIModel_One.BI_Type.softwareType == BISoftware.COGNOS)
            {
                _canConnect = await CognosServiceContext.Instance.CheckBISession(new List<BIModel>() { this.BIModel_One });
            }
            else if (this.BIModel_One.BI_Type.softwareType == BISoftware.TABLEAU)
            {
                // Only this session check is given the extra false argument.
                _canConnect = await TableauServiceContext.Instance.CheckBISession(new List<BIModel>() { this.BIModel_One }, false);
            }
            else if (this.BIModel_One.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
            {
                _canConnect = await BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel>() { this.BIModel_One });
            }
            else if (this.BIModel_One.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
            {
                _canConnect = await MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel>() { this.BIModel_One });
            }
            // When the session check fails, control goes to the final else. That else clears the
            // busy indicator and the cursor without showing any message.
            if (_canConnect)
            {
                if (this.BIModel_One != null)
                {
                    if (this.BIModel_One.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        // Only the BI type needs a user cookie before its reports can be fetched.
                        // The configured TimeOut is passed on.
                        await Cookie_Container.CreateUsersCookie(new List<BIModel>() { this.BIModel_One }, this.Settings.TimeOut);
                    }
                }

                // Once the session is confirmed, the busy text changes from the connection check
                // to processing while the file is parsed.
                Is_BusyModel.SetBusyIndicator(true, "Processing ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs()
                {
                    Data = this.Test_Plan,
                    IsBusy = true
                });
                // Collects the models built from the file. Its count afterwards decides whether
                // the not-found message appears. Each branch stops the loop after its first usable
                // line, so it receives at most one entry.
                var collection = new DataCompareModelCollection();
                string[] totalLines = File.ReadAllLines(op.FileName);
                var lineCount = 0;
                // Parsing errors, bad link formats and failures in a branch's setup all land in
                // the final catch, which reports "Invalid Extension File" and clears the busy
                // cursor.
                try
                {
                    // The file is read again here line by line. The using block closes the reader
                    // when the loop breaks and also when a branch returns early.
                    using (StreamReader sr = new StreamReader(op.FileName))
                    {
                        var line = string.Empty;
                        // Blank lines and lines starting with "--" are skipped as comments.
                        // lineCount counts every physical line, skipped ones included.
                        while ((line = sr.ReadLine()) != null)
                        {
                            lineCount++;
                            if (string.IsNullOrEmpty(line.ToString().Trim()) || line.ToString().Trim().StartsWith("--"))
                            {
                                // Continue
                                continue;
                            }
                            // Each matching branch replaces this empty collection with its
                            // parser's result. If the software type matches no branch, every line
                            // passes through untouched, nothing is added, and the not-found
                            // message follows.
                            var kvCollection = new KeyValCollection();

                            // BI and BI_Microsoft_PowerBILocal links share one parser and the same
                            // keys.
                            if (this.BIModel_One.BI_Type.softwareType == BISoftware.OBIEE || this.BIModel_One.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                            {
                                // Index [0] below requires the parser to return at least one pair.
                                // An empty result makes the indexing throw into the outer catch.
                                kvCollection = HttpWebUtility.ParseUrl(line, true);
                                // Takes the value of the first parsed pair and keeps the text
                                // after its first '?'. For example, "...?go," becomes "go". A
                                // value without '?' throws here, and the outer catch reports
                                // "Invalid Extension File".
                                string _query = kvCollection[0].Value.ToString().Split('?')[1].Trim();
                                // Only one trailing comma is removed. "GO,," leaves "GO,", which
                                // then fails the GO test, so the line is skipped.
                                if (_query.EndsWith(","))
                                    _query = _query.Substring(0, _query.Length - 1);

                                // Only lines whose query part is "GO" in any letter case are used.
                                // All other lines are skipped, and the next line is tried.
                                if (string.IsNullOrEmpty(_query.Trim()) || _query.ToUpper() != "GO")
                                {
                                    continue;
                                }
                                // Keys are matched without regard to case or surrounding spaces.
                                // The first match wins, and a missing key gives null.
                                string _sourcePath = kvCollection.Where(x => x.Key.ToLower().Trim() == "RS.reportPath".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                string _Hostname = kvCollection.Where(x => x.Key.ToLower().Trim() == "RS.hostname".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                string _Port = kvCollection.Where(x => x.Key.ToLower().Trim() == "RS.port".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();

                                // A missing report path ends the whole import. Later lines in the
                                // file are not tried.
                                if (string.IsNullOrEmpty(_sourcePath))
                                {
                                    // The message box is routed through ApplicationDispatcher so
                                    // it is shown on the UI thread. This exit clears the busy
                                    // cursor through the event but leaves Is_BusyModel unchanged.
                                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        MessageBox.Show("Dumpfile does not support the given report");
                                    });
                                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Selvivik.Common.Events.CommonEventArgs()
                                    {
                                        Data = Test_Plan,
                                        IsBusy = false
                                    });
                                    return;
                                }

                                // The raw report path from the link is stored before the name is
                                // derived from it, so Source_Path keeps any trailing slash.
                                DataCompare_Model.Source_Path = _sourcePath;
                                // The last path segment becomes the name. For example,
                                // "/Sales/Q1/" trims to "/Sales/Q1" and gives "Q1".
                                DataCompare_Model.Source_Name = Path.GetFileName(_sourcePath.TrimEnd('/').TrimEnd('\\'));
                                DataCompare_Model.BICONN_ID_ONE = this.BIModel_One;
                                // Replaces the assignment above with the matching user from
                                // UserCollection_One. This is null when no BI_Id matches, and the
                                // try below then swallows the failed session copy.
                                DataCompare_Model.BICONN_ID_ONE = DataCompare_Model.UserCollection_One.Where(x => x.Id == this.BIModel_One.Id).FirstOrDefault();
                                try
                                {
                                    // Copies the live session values from the selected connection
                                    // onto the user entry. The entry used for the comparison then
                                    // carries the session that the check above confirmed.
                                    this.DataCompare_Model.BICONN_ID_ONE.SessionId = this.BIModel_One.SessionId;
                                    this.DataCompare_Model.BICONN_ID_ONE.wSession = this.BIModel_One.wSession;
                                }
                                catch (Exception ex) { }
                                // DashboardParameters is the parameter string the parser gathered
                                // from the link. It becomes the source parameters without further
                                // changes in this branch.
                                DataCompare_Model.Source_Parameters = kvCollection.DashboardParameters;
                                collection.Add(DataCompare_Model);
                                // Only the first usable line becomes an entry. Reading stops here.
                                break;
                            }
                            else if (this.BIModel_One.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                            {
                                // In this branch only a missing docId ends the import. docId is
                                // also placed in every request the page handlers build later.
                                // r_path is consulted only for one uitype value.
                                kvCollection = SAPHttpWebUtility.ParseUrl(line, true);
                                string docId = kvCollection.Where(x => x.Key.ToLower().Trim() == "docId".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                string sid_type = kvCollection.Where(x => x.Key.ToLower().Trim() == "sid_type".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                string report_type = kvCollection.Where(x => x.Key.ToLower().Trim() == "report_type".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                string r_path = kvCollection.Where(x => x.Key.ToLower().Trim() == "r_path".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();

                                // A link without docId cannot be opened, so the import stops here
                                // before any browser is created.
                                if (string.IsNullOrEmpty(docId))
                                {
                                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        MessageBox.Show("Dumpfile does not support the given report");
                                    });
                                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Selvivik.Common.Events.CommonEventArgs()
                                    {
                                        Data = Test_Plan,
                                        IsBusy = false
                                    });
                                    return;
                                }

                                // The browser work is dispatched onto the UI thread because the
                                // HTML loader wraps a WPF WebBrowser. This branch does not add to
                                // collection. Its entry is built through CreateWithDelay once a
                                // page has loaded.
                                await Task.Run(() =>
                                {
                                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        // The host name is read again inside the dispatched
                                        // action. The handlers below capture it and pass it as the
                                        // server value in every request they build.
                                        string _Hostname = kvCollection.Where(x => x.Key.ToLower().Trim() == "RS.hostname".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                        // A new HTMLBrowser is made for each import. The
                                        // Navigation handlers attached to it run on every page
                                        // load, which can be long after this loop has ended.
                                        var _htmlLoader = new HTMLBrowser();
                                        // Clears the timer reference before this run. The handlers
                                        // below then only stop the timer created here, or none
                                        // when a wSession already exists.
                                        timer_old = null;

                                        // With a known wSession, a script is injected into the
                                        // page. The Navigation handler then reads that element's
                                        // text, URL-decodes it, parses it as JSON and takes
                                        // windowName from the query of its "url" entry.
                                        if (this.BIModel_One.wSession != null)
                                        {
                                            _htmlLoader.IsWebSessionCleared = false;
                                            // Navigates to a javascript: URL that adds a script
                                            // element with a fixed id to the current page. Its src
                                            // carries the stored wSession and docId as query
                                            // values. EscapeUriString leaves "xhr" unchanged.
                                            _htmlLoader.Navigate("javascript:void((function() {var el = document.createElement('script');el.setAttribute('type','text/javascript');el.setAttribute('charset','UTF-8');el.setAttribute('id','microstratergy_windowname');el.setAttribute('src', 'http://demo.microstrategy.com/MicroStrategy/servlet/taskProc?taskId=getWindowName&taskEnv=" + Uri.EscapeUriString("xhr") + "&wSession=" + this.BIModel_One.wSession + "&documentID=" + docId + "');document.body.appendChild(el); },100)());");
                                            _htmlLoader.Navigation += (s, f) =>
                                            {
                                                // This handler runs on every navigation and acts
                                                // only when the element with the injected id has
                                                // text. Otherwise it shows the unsupported-report
                                                // message, and it does so on each such navigation.
                                                if (null != _htmlLoader.GetTextFromSourceCode("microstratergy_windowname"))
                                                {
                                                    var _test = (new JavaScriptSerializer()).Deserialize<dynamic>(HttpUtility.UrlDecode(_htmlLoader.GetTextFromSourceCode("microstratergy_windowname")));
                                                    string _urlPath = _test["url"];
                                                    // The Uri constructor throws on a relative or
                                                    // missing url, and this handler has no catch around
                                                    // it.
                                                    Uri url = new Uri(_urlPath);
                                                    // windowName is read from the query string of the
                                                    // returned url. For example, "...?windowName=W1&x=2"
                                                    // gives "W1", and a url without that key gives null,
                                                    // which leads to the else branch.
                                                    string windowName = HttpUtility.ParseQueryString(url.Query).Get("windowName");
                                                    if (!string.IsNullOrEmpty(windowName))
                                                    {
                                                        // With a windowName, the url, docId, windowName,
                                                        // host name and stored wSession are passed together
                                                        // with fixed request fragments. The arguments are
                                                        // positional, so any change has to follow
                                                        // CreateWithDelay's parameter order.
                                                        CreateWithDelay(_test["url"], "?requestProcessing=serial&documentID=", docId,
                                                        "?requestProcessing=serial&sessionState=", windowName, "&evt=3052&server=&project=", "&Port=0&share=0", "&currentViewMedia=2&visMode=0&Server=", _Hostname,
                                                         "&Project=", "analytics", this.BIModel_One.wSession, "&size=602%2C586&windowID=", windowName, "&treeID=8&nodeKey=WA4F1D5C14249696A006E89F3E13BF899&nodePath=W000&obj2Path=Data&currentPageID=979B2B24A8D88AB88C502B655E9AAC88&treeWidgetKeyHandle=216");
                                                    }
                                                    else
                                                    {
                                                        // urlQueryRepresentation is itself a JSON string. It
                                                        // is deserialized a second time, and the result is
                                                        // read through dynamic as a keyed object.
                                                        dynamic query = new JavaScriptSerializer().Deserialize<dynamic>(_test["urlQueryRepresentation"]);
                                                        // The base set ends at windowID=, so each case below
                                                        // appends the stored wSession directly after it,
                                                        // followed by its own size and windowID values.
                                                        var defaultParams = "?requestProcessing=serial&documentID=telerik&sessionState=telerik&evt=3052&server=&project=&Port=0&share=0&currentViewMedia=2&visMode=0&Server=" + _Hostname + "&Project=analytics&size=602,586&windowID=";
                                                        // A query without an "evt" key gets the long
                                                        // parameter set, extended by its uitype. A query
                                                        // with "evt", or no query at all, uses the short
                                                        // fixed set.
                                                        if (query != null && !(query.ContainsKey("evt")))
                                                        {
                                                            // The uitype value picks how much is appended. The
                                                            // second value adds figure, prompt and widget
                                                            // settings, while other values get only the session,
                                                            // size and windowID.
                                                            if (query.ContainsKey("uitype") && query["uitype"] == "microstrategy")
                                                            {
                                                                switch (r_path.ToLower())
                                                                {
                                                                    case "Executive Dashboard":
                                                                        break;
                                                                    default:
                                                                        defaultParams += this.BIModel_One.wSession + "&size=602,586&windowID=" + windowName;
                                                                        break;
                                                                }
                                                            }
                                                            else if (query.ContainsKey("uitype") && query["uitype"] == "microstrategyVI")
                                                            {
                                                                // This suffix is written URL-encoded (%2C, %3C),
                                                                // while the other cases use a literal comma in size.
                                                                defaultParams += this.BIModel_One.wSession + "&size=602%2C586&windowID=" + windowName + "&figureMode=1048576&autoAnswer=true&promptsAnswerXML=%3CsetPrompts%20useCachedPromptAnswers=%22true%22%3E%3C%2FsetPrompts%3E&suppressPrompts=0&useCachedPromptAnswers=true&widgetPanelInEditionMode=&widgetPanelInCreationMode=";
                                                            }
                                                            else
                                                            {
                                                                defaultParams += this.BIModel_One.wSession + "&size=602,586&windowID=" + windowName;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // This replaces defaultParams entirely, so the host
                                                            // name added to the base set is not part of it. The
                                                            // host name still reaches CreateWithDelay through
                                                            // its own argument below.
                                                            defaultParams = "?visMode=0&currentViewMedia=2&Project=analytics&Port=0&evt=2048019&Src=";
                                                        }

                                                        // Called with empty docId and windowName values and
                                                        // an empty session. The request values come only
                                                        // from defaultParams and the host name arguments.
                                                        CreateWithDelay(_test["url"], "?requestProcessing=serial&documentID="
                                                         , ""
                                                         , "?requestProcessing=serial&sessionState="
                                                         , ""
                                                         , ""
                                                         , defaultParams
                                                         , "&Server=", _Hostname, "&Project=", "analytics", "");
                                                    }
                                                }
                                                else
                                                {
                                                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                                    {
                                                        MessageBox.Show("Dumpfile does not support the given report");
                                                    });
                                                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Selvivik.Common.Events.CommonEventArgs()
                                                    {
                                                        Data = Test_Plan,
                                                        IsBusy = false
                                                    });
                                                    // The return leaves only this handler. The browser
                                                    // stays alive, and the handler runs again on the
                                                    // next navigation.
                                                    return;
                                                }

                                            };
                                        }
                                        else
                                        {
                                            // With no stored session, the browser's cookies are
                                            // cleared, and a timer limits how long the handler
                                            // below waits for a page that exposes a wSession node.
                                            _htmlLoader.IsWebSessionCleared = false;
                                            // Seconds to wait for a wSession. It stays 10 if
                                            // reading Settings throws, and a value of zero or less
                                            // becomes 30. For example, a TimeOut of 20 gives a
                                            // 20000 ms timer interval below.
                                            int timeOut = 10;
                                            try
                                            {
                                                timeOut = this.Settings.TimeOut;
                                                if (this.Settings.TimeOut <= 0)
                                                {
                                                    timeOut = 30;
                                                }
                                            }
                                            catch { }
                                            ((System.Windows.Controls.WebBrowser)(_htmlLoader.Wb1)).ClearCookiesAsync(timeOut);
                                            // Converts to milliseconds for the TimeSpan below.
                                            // ClearCookiesAsync above is still given the value in
                                            // seconds.
                                            timeOut = timeOut * 1000;
                                            // The timer lives in the timer_old field so that the
                                            // Tick handler and the Navigation handler stop the
                                            // same instance. It is created inside the dispatched
                                            // action, so its Tick runs on that dispatcher's
                                            // thread.
                                            timer_old = new System.Windows.Threading.DispatcherTimer();
                                            // For example, a TimeOut of 0 becomes 30 seconds and
                                            // then 30000 ms here, and a TimeOut that cannot be
                                            // read leaves 10000 ms.
                                            timer_old.Interval = new TimeSpan(0, 0, 0, 0, timeOut);
                                            timer_old.Tick += new EventHandler((s1, e1) =>
                                            {
                                                // Stopping first makes Tick fire only once, even
                                                // though the return below leaves the browser and its
                                                // handler attached.
                                                timer_old.Stop();
                                                // Setting this flag makes the Navigation handler
                                                // ignore any page that loads after the timeout
                                                // fired.
                                                _htmlLoader.IsWebSessionCleared = true;
                                                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                                {
                                                    MessageBox.Show("Time Out. Could not retrieve wsession using the specified credential ...");
                                                });
                                                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Selvivik.Common.Events.CommonEventArgs()
                                                {
                                                    Data = Test_Plan,
                                                    IsBusy = false
                                                });
                                                return;

                                            });
                                            // The timer starts before the Navigation handler is
                                            // attached, so the timeout counts from here whenever
                                            // the first page loads.
                                            timer_old.Start();
                                            _htmlLoader.Navigation += (s12, e12) =>
                                            {
                                                try
                                                {
                                                    // Only the first page that carries a wSession node
                                                    // is used. After it is read, the flag blocks any
                                                    // repeat handling.
                                                    if (_htmlLoader.IsWebSessionCleared == false)
                                                    {
                                                        // The node is read through dynamic, so GetProperty
                                                        // is bound at run time. A missing member throws into
                                                        // the catch below instead of failing to compile.
                                                        dynamic userNode = _htmlLoader.GetNodeFromSourceCode("wSession");
                                                        if (null != userNode)
                                                        {
                                                            // Stores the session on BIModel_One, so a later
                                                            // import of a SAPBOXI link takes the branch that
                                                            // already has a wSession.
                                                            this.BIModel_One.wSession = userNode.GetProperty("Value");
                                                            _htmlLoader.IsWebSessionCleared = true;
                                                            // Stops the timer before building the request, so
                                                            // the timeout message cannot appear after a session
                                                            // was found.
                                                            timer_old.Stop();

                                                            // Reads the text of the same element id as the other
                                                            // branch. A missing or malformed text makes this
                                                            // decoding throw into the catch below, which stops
                                                            // the timer without a message.
                                                            var _test = (new JavaScriptSerializer()).Deserialize<dynamic>(HttpUtility.UrlDecode(_htmlLoader.GetTextFromSourceCode("microstratergy_windowname")));
                                                            string _urlPath = _test["url"];
                                                            Uri url = new Uri(_urlPath);
                                                            string windowName = HttpUtility.ParseQueryString(url.Query).Get("windowName");
                                                            dynamic query = new JavaScriptSerializer().Deserialize<dynamic>(_test["urlQueryRepresentation"]);
                                                            var nodeKey = "";
                                                            // nodeKey stays empty when the query has no such
                                                            // key, and the request is built with an empty value.
                                                            if (query.ContainsKey("nodeKey"))
                                                                nodeKey = query["nodeKey"];
                                                            // This branch builds the full parameter set itself,
                                                            // with docId, windowName and nodeKey filled in. For
                                                            // example, docId D1 and windowName W1 give a set
                                                            // starting
                                                            // "?requestProcessing=serial&documentID=D1&sessionState=W1".
                                                            var defaultParams = "?requestProcessing=serial&documentID=" + docId + "&sessionState=" + windowName + "&evt=3052&server=&project=&Port=0&share=0&currentViewMedia=2&visMode=0&Server=" + _Hostname + "&Project=analytics&size=602,586&windowID=" + windowName + "&treeID=8&nodeKey=" + nodeKey + "&nodePath=W000&obj2Path=Data&currentPageID=979B2B24A8D88AB88C502B655E9AAC88&treeWidgetKeyHandle=216";

                                                            // The wSession read from the page is passed as the
                                                            // last argument. It is the same value that was just
                                                            // stored on BIModel_One.
                                                            CreateWithDelay(_test["url"], "?requestProcessing=serial&documentID="
                                                            , docId
                                                            , "?requestProcessing=serial&sessionState="
                                                            , windowName
                                                            , ""
                                                            , defaultParams
                                                            , "&Server=", _Hostname, "&Project=", "analytics", this.BIModel_One.wSession);

                                                        }
                                                        else
                                                        {
                                                            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                                            {
                                                                MessageBox.Show("Dumpfile does not support the given report");
                                                            });
                                                            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Selvivik.Common.Events.CommonEventArgs()
                                                            {
                                                                Data = Test_Plan,
                                                                IsBusy = false
                                                            });
                                                            // The return leaves only this handler. The timer
                                                            // keeps running, so the timeout message can still
                                                            // follow later.
                                                            return;
                                                        }
                                                    }
                                                }
                                                catch (Exception e1x)
                                                {
                                                    // Any failure while reading the page stops the timer
                                                    // and marks the lookup done, so neither the timeout
                                                    // message nor a second attempt follows. The error
                                                    // only goes to debug output.
                                                    timer_old.Stop();
                                                    _htmlLoader.IsWebSessionCleared = true;
                                                    // Debug.WriteLine is compiled only when DEBUG is
                                                    // defined, so a release build keeps no record of
                                                    // this error.
                                                    System.Diagnostics.Debug.WriteLine(e1x.Message);
                                                }
                                            };
                                        }
                                    });
                                });
                                // The break runs as soon as the handlers are attached. Nothing was
                                // added to collection, so the not-found check below runs now,
                                // while the page handlers may still produce a result later.
                                break;
                            }
                            else if (this.BIModel_One.BI_Type.softwareType == BISoftware.COGNOS)
                            {

                                kvCollection = CognosHttpWebUtility.ParseUrl(line, true);
                                // The report is identified only by RunReport_SearchPath. Without
                                // it the import ends with the unsupported-report message.
                                string docId = kvCollection.Where(x => x.Key.ToLower().Trim() == "RunReport_SearchPath".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                // An empty or missing search path ends the import, as in the other
                                // branches, before any model field is touched.
                                if (string.IsNullOrEmpty(docId))
                                {
                                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        MessageBox.Show("Dumpfile does not support the given report");
                                    });
                                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Selvivik.Common.Events.CommonEventArgs()
                                    {
                                        Data = Test_Plan,
                                        IsBusy = false
                                    });
                                    return;
                                }

                                await Task.Run(() =>
                                {
                                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                    });
                                });

                                // Adds DataCompare_Model with whatever values it already holds.
                                // This branch sets no fields on it.
                                collection.Add(DataCompare_Model);
                                break;
                            }
                            else if (this.BIModel_One.BI_Type.softwareType == BISoftware.TABLEAU)
                            {
                                // Every key in this branch is read with an RS. prefix, ignoring
                                // case. Only RS.path is required, and every other value may stay
                                // null and is stored as it is.
                                kvCollection = TableauHttpWebUtility.ParseUrl(line, true);
                                string sourcePath = kvCollection.Where(x => x.Key.ToLower().Trim() == "RS.path".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                string projectId = kvCollection.Where(x => x.Key.ToLower().Trim() == "RS.projectId".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                string workBookId = kvCollection.Where(x => x.Key.ToLower().Trim() == "RS.workbookId".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                string TabUserId = kvCollection.Where(x => x.Key.ToLower().Trim() == "RS.tabUserId".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                string viewId = kvCollection.Where(x => x.Key.ToLower().Trim() == "RS.viewId".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                string siteId = kvCollection.Where(x => x.Key.ToLower().Trim() == "RS.siteId".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                string SAP_REPORT_CUID = kvCollection.Where(x => x.Key.ToLower().Trim() == "RS.docId".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                string tableau_content_url = kvCollection.Where(x => x.Key.ToLower().Trim() == "RS.tableau_content_url".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                string modelType = kvCollection.Where(x => x.Key.ToLower().Trim() == "RS.modelType".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                string sourceName = kvCollection.Where(x => x.Key.ToLower().Trim() == "RS.name".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                try
                                {
                                    // Falls back to the last segment of the path for the name. A
                                    // null path throws inside the try and is reported by the
                                    // empty-path check below.
                                    if (string.IsNullOrEmpty(sourceName))
                                    {
                                        sourceName = Path.GetFileName(sourcePath.TrimEnd('/').TrimEnd('\\'));
                                    }
                                }
                                catch { }

                                if (string.IsNullOrEmpty(sourcePath))
                                {
                                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        MessageBox.Show("Dumpfile does not support the given report");
                                    });
                                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Selvivik.Common.Events.CommonEventArgs()
                                    {
                                        Data = Test_Plan,
                                        IsBusy = false
                                    });
                                    return;
                                }

                                DataCompare_Model.Source_Path = sourcePath;
                                // Only this branch copies Data_ResultSet from Settings onto the
                                // model.
                                DataCompare_Model.Data_ResultSet = this.Settings.Data_ResultSet;
                                DataCompare_Model.BICONN_ID_ONE = this.BIModel_One;
                                DataCompare_Model.Source_Name = sourceName;
                                DataCompare_Model.Source_Parameters = kvCollection.TableauParameters;
                                DataCompare_Model.Source_Project_Id = projectId;
                                DataCompare_Model.Source_Workbook_id = workBookId;
                                DataCompare_Model.Source_Tab_User_id = TabUserId;
                                DataCompare_Model.Source_View_id = viewId;
                                DataCompare_Model.Source_SiteId = siteId;
                                DataCompare_Model.Source_SAP_REPORT_CUID = SAP_REPORT_CUID;
                                DataCompare_Model.Source_tableau_content_url = tableau_content_url;
                                /**Borrow the size value and append it while running the reports
                                to remove empty spaces**/
                                if (!HttpUtility.UrlDecode(DataCompare_Model.Source_Parameters).ToLower().Contains(":size".ToLower()))
                                {
                                    // When the decoded parameters have no :size entry in any
                                    // letter case, the resolution setting is read from the shared
                                    // configuration and appended. For example, a setting of
                                    // 1200,800 adds "&:size=1200,800".
                                    var w = ConfigSharedData.Instance.ConfigSettings["TableauResolution"].ToString();
                                    DataCompare_Model.Source_Parameters += "&:size=" + w;
                                }
                                if (!HttpUtility.UrlDecode(DataCompare_Model.Source_Parameters).ToLower().Contains("toolbar".ToLower()))
                                {
                                    // Added only when no "toolbar" parameter is present, so the
                                    // link's own value is kept.
                                    DataCompare_Model.Source_Parameters += "&toolbar = no";
                                }
                                // Replaces the BIModel_One set above with the matching user entry.
                                // This is null when no BI_Id matches.
                                DataCompare_Model.BICONN_ID_ONE = DataCompare_Model.UserCollection_One.Where(x => x.Id == this.BIModel_One.Id).FirstOrDefault();
                                BIModelType modelTypeTableau = BIModelType.Tableau;
                                try
                                {
                                    // Enum.Parse is case-sensitive. A missing modelType throws on
                                    // ToString, and an unknown name also throws. Both fall back to
                                    // Tableau.
                                    modelTypeTableau = (BIModelType)Enum.Parse(typeof(BIModelType), modelType.ToString());
                                }
                                catch
                                {
                                    modelTypeTableau = BIModelType.Tableau;
                                }
                                // Model_type and Source_ModelType receive the same parsed value,
                                // so both reflect the link's model type or the fallback.
                                DataCompare_Model.Model_type = modelTypeTableau;
                                DataCompare_Model.Source_ModelType = modelTypeTableau;
                                collection.Add(DataCompare_Model);
                                break;
                            }
                            else if (this.BIModel_One.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                            {
                                // This branch reads the same RS. keys as the previous one but
                                // through its own parser. It does not set Data_ResultSet or a
                                // model type.
                                kvCollection = MicroHttpWebUtility.ParseUrl(line, true);
                                string sourcePath = kvCollection.Where(x => x.Key.ToLower().Trim() == "RS.path".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                string projectId = kvCollection.Where(x => x.Key.ToLower().Trim() == "RS.projectId".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                string workBookId = kvCollection.Where(x => x.Key.ToLower().Trim() == "RS.workbookId".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                string TabUserId = kvCollection.Where(x => x.Key.ToLower().Trim() == "RS.tabUserId".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                string viewId = kvCollection.Where(x => x.Key.ToLower().Trim() == "RS.viewId".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                string siteId = kvCollection.Where(x => x.Key.ToLower().Trim() == "RS.siteId".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                string SAP_REPORT_CUID = kvCollection.Where(x => x.Key.ToLower().Trim() == "RS.docId".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                string tableau_content_url = kvCollection.Where(x => x.Key.ToLower().Trim() == "RS.tableau_content_url".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                string modelType = kvCollection.Where(x => x.Key.ToLower().Trim() == "RS.modelType".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                string sourceName = kvCollection.Where(x => x.Key.ToLower().Trim() == "RS.name".ToLower().Trim()).Select(x => x.Value).FirstOrDefault();
                                try
                                {
                                    if (string.IsNullOrEmpty(sourceName))
                                    {
                                        sourceName = Path.GetFileName(sourcePath.TrimEnd('/').TrimEnd('\\'));
                                    }
                                }
                                catch { }
                                if (string.IsNullOrEmpty(sourcePath))
                                {
                                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        MessageBox.Show("Dumpfile does not support the given report");
                                    });
                                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Selvivik.Common.Events.CommonEventArgs()
                                    {
                                        Data = Test_Plan,
                                        IsBusy = false
                                    });
                                    return;
                                }

                                DataCompare_Model.Source_Path = sourcePath;
                                DataCompare_Model.BICONN_ID_ONE = this.BIModel_One;
                                DataCompare_Model.Source_Name = sourceName;
                                // These parameters are stored URL-decoded. The Tableau branch
                                // stores its parameters as parsed.
                                DataCompare_Model.Source_Parameters = HttpUtility.UrlDecode(kvCollection.TableauParameters);
                                DataCompare_Model.Source_Project_Id = projectId;
                                DataCompare_Model.Source_Workbook_id = workBookId;
                                DataCompare_Model.Source_Tab_User_id = TabUserId;
                                DataCompare_Model.Source_View_id = viewId;
                                DataCompare_Model.Source_SiteId = siteId;
                                DataCompare_Model.Source_SAP_REPORT_CUID = SAP_REPORT_CUID;
                                DataCompare_Model.Source_tableau_content_url = tableau_content_url;
                                // As in the other branches, BICONN_ID_ONE ends up as the matching
                                // user entry and replaces BIModel_One. No session values are
                                // copied onto it here.
                                DataCompare_Model.BICONN_ID_ONE = DataCompare_Model.UserCollection_One.Where(x => x.Id == this.BIModel_One.Id).FirstOrDefault();

                                // Links of either SAPBWREPORTS model type are not added. Reading
                                // still stops, so the not-found message follows.
                                if (modelType != BIModelType.SAPBWREPORTS.ToString() && modelType != BIModelType.SAPBWREPORTS_PB.ToString())
                                {
                                    collection.Add(DataCompare_Model);
                                }
                                break;
                            }


                        }
                    }

                    // No entry was added, either because no line qualified or because the chosen
                    // branch does not add one. The user is told, and the busy cursor is cleared.
                    if (collection.Count <= 0)
                    {
                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            MessageBox.Show("Report Not Found or Does Not Have Proper Extension");
                        });
                        EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Selvivik.Common.Events.CommonEventArgs()
                        {
                            Data = Test_Plan,
                            IsBusy = false
                        });
                        return;
                    }

                    // This inner try catches every exception from the query run. Query failures
                    // are logged and never reach the outer catch or its "Invalid Extension File"
                    // message.
                    try
                    {

                        // The busy text changes for the query run. The busy cursor is raised again
                        // for the test plan.
                        Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                        EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Selvivik.Common.Events.CommonEventArgs()
                        {
                            Data = Test_Plan,
                            IsBusy = true
                        });
                        // QueryExecutioner runs on a pool thread, so the UI stays responsive while
                        // the busy indicator shows.
                        await Task.Run(QueryExecutioner);

                    }
                    catch (System.OperationCanceledException cex)
                    {
                        // A cancelled run is logged as a warning with the test plan's name and
                        // then with its details. Other exceptions only go through WriteException,
                        // and neither case shows the user a message.
                        Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Warn, string.Format("{0} Query Execution Aborted", this.Test_Plan.Name));
                        Selvivik.Common.Logging.Logger4Net.WriteException(cex);
                    }
                    catch (Exception ex)
                    {
                        Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                    }
                    finally
                    {
                        // Raised whether the queries finished, were cancelled or failed, so
                        // bindings always see the current model.
                        OnPropertyChanged(() => DataCompare_Model);
                    }
                }
                catch (Exception ex3)
                {
                    // Reached for any exception thrown while reading or parsing the file or
                    // filling the model. The message shown to the user always speaks of an invalid
                    // file, whatever the cause.
                    System.Diagnostics.Debug.WriteLine(ex3.Message);

                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        MessageBox.Show("Invalid Extension File");
                    });
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Selvivik.Common.Events.CommonEventArgs()
                    {
                        Data = Test_Plan,
                        IsBusy = false
                    });
                }
            }
            else
            {
                // A failed session check clears both the busy indicator and the busy cursor, and
                // the user sees no message. The file is never opened.
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Selvivik.Common.Events.CommonEventArgs()
                {
                    Data = Test_Plan,
                    IsBusy = false
                });
            }
        }
    }
}
