/*
 * Builds a zip of PDF comparison results and opens it in a browser, loads and deletes BI catalog
 * connections, loads Power BI security models, and registers web BI users. For each PDFFile,
 * CreatePDFFile passes both byte arrays to CreatePdfFile, runs comparepdfcmd.exe with options from
 * ConfigSharedData into a fresh folder under Temp, and stores the first PDF found there under the
 * test case id. GetSQLServierConnectionAsync fills BICatalog_Collection, merges each catalog's
 * eight JSON columns into BI_Collection and groups them by type into BI_Model_Collection_Data
 * under a "connectionId#userName" key. DeleteSQLServerConnection removes a connection from both
 * structures again.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xaml;
using System.Windows;
using Selvivik.Entities;
using System.Data;
using Newtonsoft.Json;
using Selvivik.Common;
using System.Web.Services;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using System.Threading.Tasks;
using System.Net;
using Selvivik.Common.Configuration;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.IO.Compression;
using System.Diagnostics;
using System.Globalization;

namespace Selvivik.Data
{
    public partial class TreeModelData : SelvivikViewModelBase
    {
        /// <summary>
        /// Writes a new zip at archiveName with one entry per pair that the tool compared, passing
        /// compareType as the tool's -c value. A failure on one pair is logged and the loop goes on
        /// to the next pair. A failure opening the archive is logged by the outer catch. Callers
        /// learn of errors only through the log.
        /// </summary>
        public async void CreatePDFFile(string archiveName, string compareType, PDFFileCollection colleciton)
        {
            try
            {
                // Each comparison gets its own subfolder of tempPath. Directory.CreateDirectory at
                // the subfolder also creates Temp itself if it is missing.
                string tempPath = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Temp");
                // The path is later passed quoted as the only argument to Process.Start. Spaces
                // in the file name are replaced, for example "Run 1.zip" becomes "Run_1.zip".
                // Directory names are kept as they are.
                archiveName = Path.Combine(Path.GetDirectoryName(archiveName), Path.GetFileName(archiveName).Replace(" ", "_"));
                // FileMode.Create replaces any existing file at this path.
                using (FileStream archiveStream = new FileStream(archiveName, FileMode.Create))
                using (ZipArchive archive = new ZipArchive(archiveStream, ZipArchiveMode.Create))
                {
                    string comparePdfDirectory = Path.Combine(ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");
                    string comparePdfExe = Path.Combine(comparePdfDirectory, "comparepdfcmd.exe");
                    string diffModeName = ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
                    string diffPuns = ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();
                    bool useVC = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseDiffPDF"].ToString(), out useVC);
                    string opacity = ConfigSharedData.Instance.ConfigSettings["DiffPdfOpacity"].ToString();
                    // Opacity is parsed and later formatted with the invariant culture, so "0.5"
                    // reaches the tool as 0.5 on any machine locale.
                    double dOpacity = Convert.ToDouble(opacity, CultureInfo.InvariantCulture);
                    string dpi = ConfigSharedData.Instance.ConfigSettings["DiffPdfDPI"].ToString();
                    double intDpi = Convert.ToDouble(dpi);
                    string color = ConfigSharedData.Instance.ConfigSettings["DiffPdfColor"].ToString();
                    string viewport = ConfigSharedData.Instance.ConfigSettings["ComparePdfCMDviewport"].ToString();
                    foreach (PDFFile pdfFile in colleciton)
                    {
                        try
                        {
                            // The two returned paths become the tool's quoted benchmark and run
                            // inputs, in that order.
                            string bm_pdf = CreatePdfFile(pdfFile.bm_data);
                            string run_pdf = CreatePdfFile(pdfFile.run_data);
                            // A GUID folder keeps each comparison's output apart from every other
                            // run. It is passed to the tool through -w.
                            string guid = System.IO.Path.Combine(tempPath, Guid.NewGuid().ToString());
                            if (!Directory.Exists(guid))
                            {
                                Directory.CreateDirectory(guid);
                            }
                            // Example: compareType "text", opacity 0.5, viewport "full", dpi 150,
                            // color "red" give -c text  -opacity  0.5 -viewport full -dpi 150
                            // -color red -w "<Temp>\<guid>"  "<bm>" "<run>". The doubled spaces do
                            // not separate any extra arguments.
                            string arguments = string.Format("{0} \"{1}\" \"{2}\"", "-c " + compareType + "  -opacity  " + dOpacity.ToString(CultureInfo.InvariantCulture) + " -viewport " + viewport + " -dpi " + intDpi + " -color " + color + " -w \"" + guid + "\" ", bm_pdf, run_pdf);
                            string output = string.Empty;
                            // If the tool cannot be started, output stays empty, the exception is
                            // logged, and the folder is still checked below.
                            try
                            {
                                ProcessStartInfo startInfo = new ProcessStartInfo(comparePdfExe, arguments);
                                output = RunCommands.GetCommandOutputSimple(startInfo, redirect: true);
                            }
                            catch (Exception exception)
                            {
                                output = string.Empty;
                                Logger4Net.WriteException(exception);
                            }
                            Logger4Net.Write(LogLevel.Debug, output);
                            // Only the first PDF that GetFiles returns is archived. If the tool
                            // wrote none, this pair adds no entry.
                            FileInfo[] files = new DirectoryInfo(guid).GetFiles("*.pdf");
                            if (files.Count() > 0)
                            {
                                FileInfo fileInfo = files.FirstOrDefault();
                                // A null TestCaseId throws here, and the catch below logs it and
                                // skips that pair.
                                archive.CreateEntryFromFile(fileInfo.FullName, pdfFile.TestCaseId.ToString() + ".pdf");
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                    }
                    Path.GetFileName(archiveName);
                    new Uri(archiveName);
                    // SeleniumChromiumBrowserPath must name a folder, because chrome.exe is
                    // appended to it. An empty value, or a failed lookup, falls back to the
                    // chromium folder beside the executable.
                    string browserDirectory = string.Empty;
                    try
                    {
                        string browserPath = ConfigSharedData.Instance.ConfigSettings["SeleniumChromiumBrowserPath"].ToString();
                        browserDirectory = ((!string.IsNullOrEmpty(browserPath)) ? browserPath : Path.Combine(ConfigurationHelper.ExecutingDirectory, "chromium"));
                    }
                    catch
                    {
                        browserDirectory = Path.Combine(ConfigurationHelper.ExecutingDirectory, "chromium");
                    }
                    string fileName = Path.Combine(browserDirectory, "chrome.exe");
                    // The quoted archive path is the browser's single argument.
                    Process.Start(fileName, "\"" + archiveName + "\"");
                }
            }
            catch (Exception archiveException)
            {
                Logger4Net.WriteException(archiveException);
            }
        }

        /// <summary>
        /// Deletes the catalog for bimodel's connection, then drops that connection's catalogs and
        /// cached models from memory. If DeleteCatalog throws, nothing in memory changes and the
        /// error is logged at the outer catch.
        /// </summary>
        private async void DeleteSQLServerConnection(BIModel bimodel)
        {
            try
            {
                DBManager.DeleteCatalog(bimodel);
                try
                {
                    // Catalogs whose BI_Conn_Id differs are copied into a new collection, which
                    // then replaces BICatalog_Collection. The collection being enumerated is
                    // therefore never modified.
                    BICatalogCollection bICatalogCollection = new BICatalogCollection();
                    foreach (BICatalog item in BICatalog_Collection)
                    {
                        if (item.BI_Conn_Id != bimodel.Id)
                        {
                            bICatalogCollection.Add(item);
                        }
                    }
                    BICatalog_Collection = bICatalogCollection;
                    // The cache entry is overwritten with an empty dictionary, not removed. For
                    // example, Id 7 and user "user1" clear key "7#user1", which must match the key
                    // GetSQLServierConnectionAsync built from BI_Conn_Id and BI_USERNAME.
                    BI_Model_Collection_Data[bimodel.Id + "#" + bimodel.ActualUserName] = new Dictionary<BIModelType, List<BIModel>>();
                }
                catch
                {
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }

        /// <summary>
        /// The catalog query runs on the thread pool. The loop after the await runs on the caller's
        /// synchronization context when there is one.
        /// </summary>
        public async Task GetSQLServierConnectionAsync()
        {
            BICatalog_Collection = await Task.Run(() => DBManager.GetBICatalogs(SelectedRepository));
            foreach (BICatalog item in BICatalog_Collection)
            {
                try
                {
                    BIModelCollection bIModelCollection = new BIModelCollection();
                    // Null catalogs are skipped.
                    if (item != null)
                    {
                        // The columns are merged in a fixed order: prj1, prj2, wrk1 to wrk3, view1
                        // to view3. A failure in any of them is caught at the outer catch, so that
                        // catalog gets neither BI_Collection nor a cache entry, while later
                        // catalogs still load.
                        BIModelCollection projectModels1 = JsonConvert.DeserializeObject<BIModelCollection>(item.Bi_catalog_prj1.ToString());
                        bIModelCollection.AddRange(projectModels1.AsEnumerable());
                        BIModelCollection projectModels2 = JsonConvert.DeserializeObject<BIModelCollection>(item.Bi_catalog_prj2.ToString());
                        bIModelCollection.AddRange(projectModels2.AsEnumerable());
                        BIModelCollection workModels1 = JsonConvert.DeserializeObject<BIModelCollection>(item.Bi_catalog_wrk1.ToString());
                        bIModelCollection.AddRange(workModels1.AsEnumerable());
                        BIModelCollection workModels2 = JsonConvert.DeserializeObject<BIModelCollection>(item.Bi_catalog_wrk2.ToString());
                        bIModelCollection.AddRange(workModels2.AsEnumerable());
                        BIModelCollection workModels3 = JsonConvert.DeserializeObject<BIModelCollection>(item.Bi_catalog_wrk3.ToString());
                        bIModelCollection.AddRange(workModels3.AsEnumerable());
                        BIModelCollection viewModels1 = JsonConvert.DeserializeObject<BIModelCollection>(item.Bi_catalog_view1.ToString());
                        bIModelCollection.AddRange(viewModels1.AsEnumerable());
                        BIModelCollection viewModels2 = JsonConvert.DeserializeObject<BIModelCollection>(item.Bi_catalog_view2.ToString());
                        bIModelCollection.AddRange(viewModels2.AsEnumerable());
                        BIModelCollection viewModels3 = JsonConvert.DeserializeObject<BIModelCollection>(item.Bi_catalog_view3.ToString());
                        bIModelCollection.AddRange(viewModels3.AsEnumerable());
                        // BI_Collection is assigned before grouping, so it stays set even if the
                        // grouping below fails.
                        item.BI_Collection = bIModelCollection;
                        try
                        {
                            Dictionary<BIModelType, List<BIModel>> dictionary = new Dictionary<BIModelType, List<BIModel>>();
                            List<BIModel> folders = new List<BIModel>();
                            List<BIModel> reports = new List<BIModel>();
                            List<BIModel> snapshots = new List<BIModel>();
                            List<BIModel> shares = new List<BIModel>();
                            // Type strings are compared exactly with the enum names. Folder maps
                            // to General, Report to Dashboard, Snapshot to DatasetDatasource, and
                            // Share to SharedResource. Models of any other type appear only in
                            // BI_Collection.
                            folders = bIModelCollection.Where((BIModel z) => z.Type == BIModelType.Folder.ToString()).ToList();
                            reports = bIModelCollection.Where((BIModel z) => z.Type == BIModelType.Report.ToString()).ToList();
                            snapshots = bIModelCollection.Where((BIModel z) => z.Type == BIModelType.Snapshot.ToString()).ToList();
                            shares = bIModelCollection.Where((BIModel z) => z.Type == BIModelType.Share.ToString()).ToList();
                            dictionary[BIModelType.General] = folders;
                            dictionary[BIModelType.Dashboard] = reports;
                            dictionary[BIModelType.DatasetDatasource] = snapshots;
                            dictionary[BIModelType.SharedResource] = shares;
                            // Written through Instance under "connectionId#userName", replacing
                            // any earlier entry for that key.
                            Instance.BI_Model_Collection_Data[item.BI_Conn_Id + "#" + item.BI_USERNAME] = dictionary;
                        }
                        catch (Exception exception)
                        {
                            Logger4Net.WriteException(exception);
                        }
                    }
                }
                catch (Exception catalogException)
                {
                    Logger4Net.WriteException(catalogException);
                }
            }
        }

        /// <summary>
        /// Reads the user's Power BI security models into SecurityPowerbiCollection before it
        /// returns, as the callers that do not await it (the Security page's Refresh, its editor's
        /// save and close) read the collection right after the call.
        /// </summary>
        public Task LoadSecurityPowerbi()
        {
            SecurityPowerbiCollection = DBManager.Get_RLS_PowerBI_SecurityModels(SelectedRepository, LoginCredentials);
            // The returned task is already complete, so awaiting callers continue at once.
            return Task.FromResult(0);
        }

        public async void AddWebBIUserAsync(BIModel model)
        {
            ApplicationDispatcher.Instance.Dispatch(delegate
            {
                SetWebBIProperties(model);
            });
            // These ServicePointManager settings are process-wide. They apply to every later
            // connection, not just this model, and are set only when the model has no SessionId.
            if (string.IsNullOrEmpty(model.SessionId))
            {
                string url = model.Url.Split('?').FirstOrDefault();
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                // A server certificate is accepted only when there are no SSL policy errors.
                ServicePointManager.ServerCertificateValidationCallback = (object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) => sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                int result = 100;
                // The setting is in seconds, so "30" becomes 30000 ms. TryParse sets result to 0
                // when parsing fails, which gives an idle time of 0.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out result);
                ServicePointManager.MaxServicePointIdleTime = result * 1000;
            }
            // The model is added to the service context, this Collection and AddBIUser in turn.
            // Nothing here checks whether it is already present.
            BIServiceContext.Instance.BICollection.Add(model);
            Collection.Add(model);
            AddBIUser(model);
        }
    }
}
