/*
 * Captures a screenshot of a BI object through a browser automation service and checks chosen
 * regions of it against stored images. GetData builds a command table, picks an execution path
 * from the connection's browser setting, and takes the image bytes for the object's name out of
 * the returned dictionary. Benchmark keeps those bytes as Data, while Run keeps them as RunData,
 * crops each ImageRuleModel's rectangle from the decoded bitmap and compares the re-encoded crop
 * byte for byte with the rule's SelectedImage. Run then derives Status and Assertion_Message from
 * the rule results, working on the application dispatcher on a client or on a dedicated STA thread
 * on a server.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Data;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Selvivik.CommonControls.Model
{
    public class SnapshotJob : JobBase
    {
        /// <summary>
        /// Kept out of JSON serialization, so a deserialized job has no test case until one is
        /// assigned.
        /// </summary>
        [JsonIgnore]
        public ITestCaseModel Testcase { get; set; }
        private ObservableCollection<IRule> _metaDataRules;
        /// <summary>
        /// Decoded copy of the latest RunData. It is written by both branches of Run and read while
        /// cropping every rule's region.
        /// </summary>
        private Bitmap OriginalImage;
        private Bitmap OriginalImage2;

        public ObservableCollection<IRule> MetaDataRules
        {
            // Created lazily, so callers never get null and can check Count without a guard.
            get
            {
                if (_metaDataRules == null)
                {
                    _metaDataRules = new ObservableCollection<IRule>();
                }
                return _metaDataRules;
            }

            set
            {
                // Replacing the whole collection raises a change notification; adding or removing
                // items through the getter does not go through this setter.
                _metaDataRules = value;
                OnPropertyChanged(() => this.MetaDataRules);
            }
        }

        /// <summary>
        /// This will actually return Tableau Snapshot object
        /// Benchmark Data will return Bitmap of the snapshot 
        /// </summary>
        public override DataStoreType ContentType
        {
            get
            {
                // A constant: snapshot jobs always report their content as a BI object, whatever
                // bytes Data or RunData hold.
                return DataStoreType.BiObject;
            }
        }

        public SnapshotJob(System.Guid jobId)
        {
            // The job id is stored as the Guid's string form, and Type marks the job as a snapshot
            // job.
            this.Id = jobId.ToString();
            Type = DataOption.Snapshot;
        }

        void SnapshotJob_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "BenchmarkData")
            {
                
            }
        }

        public override async System.Threading.Tasks.Task Benchmark(ITestCaseModel testcase)
        {
            try
            {
                // Resets the log and start time so a repeated benchmark does not carry text or
                // timing from an earlier call.
                RunLog = string.Empty;
                StartTime = DateTime.Now;
                Data = await GetData(testcase);
                // A null result (GetData failed or found no image) and an empty array are treated
                // alike as a benchmark error.
                if (Data == null || Data.Length == 0)
                {
                    RunLog += "No Snapshot benchmark data available";
                    Status = RunStatus.Error;
                }
            }
            catch (Exception ex)
            {
                // Data is set to an empty array rather than left at a value from an earlier
                // benchmark.
                Data = new byte[0];
                RunLog = ex.Message;
                Status = RunStatus.Error;
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Runs on success, on the no-data branch and after an exception, so EndTime is
                // always set.
                EndTime = DateTime.Now;
            }
        }

        public async Task<byte[]> GetData(ITestCaseModel testcase)
        {
            byte[] ImageBytes = null;
            try
            {
                // The cast uses "as": a test case of another type leaves this null, the next
                // member access throws, and the catch below sets Error and returns null.
                var objFunctTestCase = testcase as FunctionalTestCaseModel;
                // Tableau Specific : Snapshot code. 
                int browserTimeOut = 0;
                // If the setting does not parse as an integer, TryParse leaves browserTimeOut at
                // 0.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out browserTimeOut);
                // Browser.CefSharp is replaced by Browser.Firefox in the browser properties; the
                // original selection is still read from BIConnection when choosing the execution
                // path below.
                Browser selectedBrowser = objFunctTestCase.BIConnection.SelectedBrowser == Browser.CefSharp ? Browser.Firefox : objFunctTestCase.BIConnection.SelectedBrowser;
                BrowserProperties browserprops = new BrowserProperties(objFunctTestCase.UniqueKey, selectedBrowser, browserTimeOut, objFunctTestCase.BIConnection.Mapping);

                TableauDataService tableauDataService = new TableauDataService();
                List<DataRow> commandsList = TableauTemplateService.GetImage_ScreenshotBytesSteps(testcase.BiObject.Name);
                DataTable commandsTable = tableauDataService.SeleniumCommandsSchemaStructure;
                // Each row's values are copied through ItemArray into the schema table, because a
                // DataRow already owned by another table cannot be added directly.
                commandsList.ForEach(dataRow => commandsTable.Rows.Add(dataRow.ItemArray));
                // The content path is set on the result of Clone, not on BIConnection itself.
                BIModel biModel = (BIModel)objFunctTestCase.BIConnection.Clone();
                TableauObject biObject = ((TableauObject)objFunctTestCase.BiObject);
                biModel.tableau_content_url = biObject.Path;
                object vizData = null;
                // Three paths: Browser.CefSharp on a non-server host uses the WPF browser;
                // Browser.HeadlessSelenium uses the headless browser; anything else, including
                // Browser.CefSharp on a server, runs the Selenium steps with the properties built
                // above.
                if(!GlobalSharedData.Instance.IsServer && objFunctTestCase.BIConnection.SelectedBrowser == Browser.CefSharp)
                    vizData = tableauDataService.ExecuteUsing_Cefsharp_WPFBrowser(biModel, browserprops, commandsTable);
                else if (objFunctTestCase.BIConnection.SelectedBrowser == Browser.HeadlessSelenium)
                    vizData = tableauDataService.ExecuteUsing_Cefsharp_HeadlessBrowser(biModel, commandsTable, objFunctTestCase.UniqueKey, null);
                else
                    vizData = tableauDataService.ExecuteSeleniumSteps(biModel, browserprops, commandsTable, null);
                // The result dictionary is keyed by the URL-decoded object name, so a name stored
                // as "Sales%20Map" is looked up as "Sales Map". ImageBytes is assigned inside the
                // dispatched delegate, and the method returns whatever it holds once Dispatch
                // returns.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    //Converting Image 
                    if ((vizData as System.Collections.Generic.Dictionary<string, object>).ContainsKey(HttpUtility.UrlDecode(testcase.BiObject.Name)))
                    {
                        dynamic data = (vizData as System.Collections.Generic.Dictionary<string, object>)[HttpUtility.UrlDecode(testcase.BiObject.Name)];
                        if (data != null)
                        {
                            ImageBytes = (byte[])data;

                            // Status becomes Passed only when an image was found; this happens
                            // during Benchmark as well as Run.
                            this.Status = RunStatus.Passed;
                        }
                    }
                });
              
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                // Errors are appended to RunLog instead of replacing it, so text written earlier
                // in the same run is kept.
                this.Status = RunStatus.Error;
                this.RunLog += ex.Message;
            }
            // Null whenever the lookup found no entry, the entry was null, or an exception
            // occurred.
            return ImageBytes;
        }

        public override async Task Run(ITestCaseModel testcase)
        {
            try
            {
                RunLog = string.Empty;
                // With no rules there is nothing to compare, so the job is marked Skipped and
                // returns; the finally block leaves Skipped in place because it only overrides
                // that status when rules exist.
                if (MetaDataRules.Count == 0)
                {
                    RunLog = "Skipping Run as there are no assertions.";
                    this.Status = RunStatus.Skipped;
                    return;
                }
                
                StartTime = DateTime.Now;
                RunData = await this.GetData(testcase);
                if (!GlobalSharedData.Instance.IsServer)
                {
                    // Client path: all decoding and comparison runs inside a single dispatched
                    // delegate on the application dispatcher.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        System.Windows.Controls.Image img = new System.Windows.Controls.Image();
                        MemoryStream ms = new MemoryStream(this.RunData);
                        BitmapImage image = new BitmapImage();
                        image.BeginInit();
                        image.StreamSource = ms;
                        image.EndInit();
                        img.Source = image;
                        OriginalImage = byteArrayToImage(this.RunData);
                        // Every rule is cast to ImageRuleModel. Each starts as Passed and can only
                        // be lowered to Failed or Error by the checks below.
                        foreach (ImageRuleModel imgRule in this.MetaDataRules)
                        {
                            try
                            {
                                imgRule.RunStatus = RunStatus.Passed;
                                Int32Rect selRect = imgRule.SelectedRectangle;
                                // The crop has the rule rectangle's size; DrawImage copies the
                                // region at (X, Y) of the captured image to the crop's origin,
                                // pixel for pixel.
                                Bitmap bmpnew = new Bitmap(selRect.Width, selRect.Height);
                                using (Graphics graphics = Graphics.FromImage(bmpnew))
                                {
                                    Rectangle sourceRectangle = new Rectangle(selRect.X, selRect.Y, selRect.Width, selRect.Height);
                                    Rectangle cropRectangle = new Rectangle(0, 0, selRect.Width, selRect.Height);
                                    graphics.DrawImage(OriginalImage, cropRectangle, sourceRectangle, GraphicsUnit.Pixel);
                                }
                                Image _img = bmpnew;
                                byte[] ImageBytes = ImageToByte(_img);
                                imgRule.ResultImage = ImageBytes;
                                // Different encoded lengths mean the regions cannot match, so the
                                // rule fails without a byte comparison.
                                if (ImageBytes.Length != imgRule.SelectedImage.Length)
                                {
                                    imgRule.RunStatus = RunStatus.Failed;
                                    continue;
                                }
                                // Any differing byte marks the rule Failed; the loop does not stop
                                // early, so the result is the same however many bytes differ.
                                for (int index = 0; index < imgRule.SelectedImage.Length; index++)
                                {
                                    if (imgRule.SelectedImage[index] != ImageBytes[index])
                                    {
                                        imgRule.RunStatus = RunStatus.Failed;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // An exception in one rule, such as a rectangle that does not fit
                                // the capture, marks only that rule as Error; the remaining rules
                                // are still evaluated.
                                imgRule.RunStatus = RunStatus.Error;
                                RunLog += ex.Message;
                                Logger4Net.WriteException(ex);
                            }
                        }
                        // Raised once after all rules are updated, so bound views refresh the rule
                        // results together.
                        this.OnPropertyChanged(() => this.MetaDataRules);
                    });
                }
                else
                {
                    // Server path: the WPF image types used here need an STA thread, so the work
                    // runs on a new thread rather than on the caller.
                    Thread thread = new Thread(delegate ()
                    {
                        // No capture to compare: the job is marked Error on the application
                        // dispatcher and no rule is evaluated.
                        if (RunData == null)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() => { this.Status = RunStatus.Error; });
                            return;
                        }
                        System.Windows.Controls.Image ImageBitmap = new System.Windows.Controls.Image();
                        MemoryStream ms = new MemoryStream(RunData);
                        BitmapImage image = new BitmapImage();
                        image.BeginInit();
                        image.StreamSource = ms;
                        image.EndInit();
                        ImageBitmap.Source = image;
                        OriginalImage = byteArrayToImage(this.RunData);
                        foreach (ImageRuleModel imgRule in this.MetaDataRules)
                        {
                            try
                            {
                                imgRule.RunStatus = RunStatus.Passed;
                                Int32Rect selRect = imgRule.SelectedRectangle;
                                Bitmap bmpnew = new Bitmap(selRect.Width, selRect.Height);

                                using (Graphics graphics = Graphics.FromImage(bmpnew))
                                {
                                    Rectangle sourceRectangle = new Rectangle(selRect.X, selRect.Y, selRect.Width, selRect.Height);
                                    Rectangle cropRectangle = new Rectangle(0, 0, selRect.Width, selRect.Height);
                                    graphics.DrawImage(OriginalImage, cropRectangle, sourceRectangle, GraphicsUnit.Pixel);
                                }

                                Image _img = bmpnew;
                                byte[] ImageBytes = ImageToByte(_img);
                                imgRule.ResultImage = ImageBytes;
                                if (ImageBytes.Length != imgRule.SelectedImage.Length)
                                {
                                    imgRule.RunStatus = RunStatus.Failed;
                                    continue;
                                }
                                for (int index = 0; index < imgRule.SelectedImage.Length; index++)
                                {
                                    if (imgRule.SelectedImage[index] != ImageBytes[index])
                                    {
                                        imgRule.RunStatus = RunStatus.Failed;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                imgRule.RunStatus = RunStatus.Error;
                                RunLog += ex.Message;
                                Logger4Net.WriteException(ex);
                            }
                        }
                        // The summary is built on the application dispatcher after all rules are
                        // evaluated, so Status and Assertion_Message reflect this thread's
                        // results.
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            this.OnPropertyChanged(() => this.MetaDataRules);
                            this.EndTime = DateTime.Now;
                            this.Assertion_Message = string.Empty;
                            if (MetaDataRules.Count() > 0)
                            {
                                if (MetaDataRules.Where(p => !((ImageRuleModel)p).RunStatus.Equals(RunStatus.Passed)).Count() > 0)
                                {
                                    // Counts every rule that is not Passed, so for 3 rules with 2
                                    // Passed and 1 Failed the message reads "1 out of 3
                                    // Assertion(s) Failed".
                                    this.Assertion_Message = MetaDataRules.Where(p => !((ImageRuleModel)p).RunStatus.Equals(RunStatus.Passed)).Count()
                                        + " out of " + MetaDataRules.Count()
                                        + "  Assertion(s) Failed";
                                }
                                // Passed and Completed both count as passing here. With 1 Passed
                                // and 1 Completed, passedRules is 2 of 2 and Status is Passed,
                                // while the message above still counts the Completed rule among
                                // the failures.
                                int passedRules = MetaDataRules.Where(p => ((ImageRuleModel)p).RunStatus.Equals(RunStatus.Passed)).Count()
                                                    + MetaDataRules.Where(p => ((ImageRuleModel)p).RunStatus.Equals(RunStatus.Completed)).Count();
                                int failedRules = MetaDataRules.Where(p => ((ImageRuleModel)p).RunStatus.Equals(RunStatus.Failed)).Count();
                                int errorRules = MetaDataRules.Where(p => ((ImageRuleModel)p).RunStatus.Equals(RunStatus.Error)).Count();
                                if (passedRules == MetaDataRules.Count())
                                {
                                    this.Status = RunStatus.Passed;
                                }
                                else if (failedRules > 0 && errorRules == 0)
                                {
                                    this.Status = RunStatus.Failed;
                                }
                                else if (errorRules > 0)
                                {
                                    this.Status = RunStatus.Error;
                                }
                            }
                            else
                            {
                                Status = RunStatus.Passed;
                            }
                            return;
                        });
                        // Starts a message loop on this thread so work dispatched to it can run,
                        // then shuts it down once that work is done.
                        // The thread is a background thread, so it does not keep the process
                        // alive.
                        Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                        Dispatcher.Run();
                    });
                    // STA apartment is required for the WPF objects; marking the thread background
                    // lets the process exit without waiting for it.
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.IsBackground = true;
                    thread.Start();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                // Exceptions are only logged here; the finally block still runs and derives Status
                // from whatever rule statuses exist.
                return;
            }
            finally
            {
                // On the server path this runs right after thread.Start returns, possibly before
                // the thread has evaluated any rule, so it summarizes the rule statuses present at
                // that moment. The thread's own dispatched summary recomputes Status and
                // Assertion_Message later.
                EndTime = DateTime.Now;
                this.Assertion_Message = string.Empty;
                if (MetaDataRules.Count() > 0)
                {
                    int passedRules = MetaDataRules.Where(p => ((ImageRuleModel)p).RunStatus.Equals(RunStatus.Passed)).Count()
                                        + MetaDataRules.Where(p => ((ImageRuleModel)p).RunStatus.Equals(RunStatus.Completed)).Count();
                    int failedRules = MetaDataRules.Where(p => ((ImageRuleModel)p).RunStatus.Equals(RunStatus.Failed)).Count();
                    int errorRules = MetaDataRules.Where(p => ((ImageRuleModel)p).RunStatus.Equals(RunStatus.Error)).Count();
                    // Same derivation as in the server thread: the message counts non-Passed
                    // rules, and Status counts Passed plus Completed as passing and gives Error
                    // precedence over Failed.
                    if (MetaDataRules.Where(p => !((ImageRuleModel)p).RunStatus.Equals(RunStatus.Passed)).Count() > 0)
                    {
                        
                        this.Assertion_Message = MetaDataRules.Where(p => !((ImageRuleModel)p).RunStatus.Equals(RunStatus.Passed)).Count()
                            + " out of " + MetaDataRules.Count()
                            + "  Assertion(s) Failed";
                    }

                    if (passedRules == MetaDataRules.Count())
                    {
                        this.Status = RunStatus.Passed;
                    }
                    else if (failedRules > 0 && errorRules == 0)
                    {
                        this.Status = RunStatus.Failed;
                    }
                    else if (errorRules > 0)
                    {
                        this.Status = RunStatus.Error;
                    }
                }
                else if (this.Status != RunStatus.Skipped)
                {
                    this.Status = RunStatus.Passed;
                }
            }
        }

        /// <summary>
        /// Encodes a bitmap through ImageConverter. Rule checks compare this output with
        /// SelectedImage byte by byte, so any change to this encoding changes every comparison
        /// result.
        /// </summary>
        public static byte[] ImageToByte(Image img)
        {
            ImageConverter converter = new ImageConverter();
            return (byte[])converter.ConvertTo(img, typeof(byte[]));
        }

        /// <summary>
        /// Converts byte[] to Image
        /// </summary>
        public Bitmap byteArrayToImage(byte[] byteArrayIn)
        {
            // The stream is disposed when the method returns, so the decoded image is copied into
            // a new Bitmap that no longer depends on the stream being open.
            using (var ms = new MemoryStream(byteArrayIn))
            {
                Image returnImage = Image.FromStream(ms);
                return new Bitmap(returnImage);
            }
        }

        public override async Task Set(ITestCaseModel testCase)
        {
            try
            {

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

    }
}
