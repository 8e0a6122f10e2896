/*
 * Reads a user-chosen text file of report URLs and turns each usable line into stress-test entries
 * for the current BI connection held in BIModel. After the file is picked, the session for the
 * connection's BI type is checked, and for OBIEE user cookies are created before parsing starts.
 * Each line is parsed by the URL helper matching the BI type and becomes a StressModel in a local
 * collection, either built here or through the per-type Import_* calls. Only when the whole file
 * is read is that collection added to StressDataCollection, optionally verified, and saved.
 * Is_BusyModel carries the progress text throughout and is cleared in the finally block.
 */
#region Using directives

using Selvivik.CommonControls.Model.Stress;
using Selvivik.CommonControls.View;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Data.BIP_Service;
using Selvivik.Entities;
using Selvivik.Lib;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using System.Linq;
using Selvivik.Common.Data;

#endregion

namespace Selvivik.TestPlans.ViewModel
{
  public partial class BIStressTestingViewModel : SchedulerViewModelBase
  {
    private async void Import_URLsFromText()
    {
      // A new cancellation source is assigned at the start of every import, before the file dialog
      // is shown, so it is replaced even when the user cancels.
      Task_Canceller = new System.Threading.CancellationTokenSource();
      OpenFileDialog fileDialog = new OpenFileDialog();
      fileDialog.FileName = "Import";
      fileDialog.DefaultExt = ".txt";
      fileDialog.Filter = String.Format("Documents ({0})|*{0}", ".txt");
      // ShowDialog returns a nullable bool. Cancelling gives false, and the method returns before
      // any busy indicator is raised.
      if (!fileDialog.ShowDialog().Value)
        return;
      Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
      // Starts as true, so a software type that matches none of the branches below skips the
      // session check and the import goes ahead.
      bool isConnected = true;

      if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
      {
        isConnected = await BIServiceContext.Instance.CheckBISession(new List<BIModel>() { BIModel });
      }
      else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
      {
        isConnected = await SAPBOServiceContext.Instance.CheckBISession(new List<BIModel>() { BIModel });
      }
      else if (BIModel.BI_Type.softwareType == BISoftware.COGNOS)
      {
        isConnected = await CognosServiceContext.Instance.CheckBISession(new List<BIModel>() { BIModel });
      }
      else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
      {
        isConnected = await TableauServiceContext.Instance.CheckBISession(new List<BIModel>() { BIModel }, false);
      }
      else if (BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
      {
        isConnected = await BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel>() { BIModel });
      }
      else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
      {
        isConnected = await MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel>() { BIModel });
      }
      if (!isConnected)
      {
        // This return comes before the try block, so its finally does not run and the "Checking
        // Connection" indicator is cleared here.
        Is_BusyModel.SetBusyIndicator(false);
        return;
      }

      // OBIEE user cookies are created once, after the session check and before any line is
      // parsed, using the configured timeout.
      if (BIModel != null && BIModel.BI_Type.softwareType == BISoftware.OBIEE)
      {
        List<BIModel> list = new List<BIModel>();
        list.Add(BIModel);
        await Cookie_Container.CreateUsersCookie(list, Settings.TimeOut, false);
      }

      // The busy message is switched through the dispatcher so the change is posted to the UI
      // thread.
      ApplicationDispatcher.Instance.Dispatch(() =>
      {
        Is_BusyModel.SetBusyIndicator(true, "Importing urls from the file...");
      });

      Logger4Net.Write(LogLevel.Info, "Importing dashboard urls from the file.");
      // Counts every line read, including the blank and "--" lines that are skipped.
      int lineCount = 0;
      // Entries gather here and reach StressDataCollection only after the loop. Any early return
      // below therefore drops every entry already parsed from the file.
      StressModelCollection collection = new StressModelCollection();
      try
      {
        // The file is read twice: this array only supplies the total line count for the progress
        // log, while the StreamReader below does the parsing. The read is inside the try, so an
        // unreadable file reaches the catch that shows the import-failed message.
        var importText = File.ReadAllLines(fileDialog.FileName);

        using (StreamReader sr = new StreamReader(fileDialog.FileName))
        {
          String line;
          while ((line = sr.ReadLine()) != null)
          {
            lineCount++;
            // Lines that are empty or whitespace after trimming are skipped, and so are lines
            // whose trimmed text starts with "--". For example, "   -- old page" is ignored.
            if (String.IsNullOrEmpty(line.ToString().Trim()) || line.ToString().Trim().StartsWith("--"))
              continue;

            KeyValCollection kvCollection = HttpWebUtility.ParseUrl(line, true);
            // OBIEE and BI Publisher share one parser. The kind of entry is chosen by the text
            // after the first '?' in the first parsed value.
            if (BIModel.BI_Type.softwareType == BISoftware.OBIEE || BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
            {
              // Only the piece between the first and second '?' is taken, then trimmed and
              // stripped of one trailing comma. For example, "…saw.dll?Dashboard," gives
              // "Dashboard". A value with no '?' makes the index throw, and the outer catch ends
              // the whole import with the failure message.
              string urlPrefix = kvCollection[0].Value.ToString().Split('?')[1].Trim();
              if (urlPrefix.EndsWith(","))
                urlPrefix = urlPrefix.Substring(0, urlPrefix.Length - 1);
              if (String.IsNullOrEmpty(urlPrefix.Trim()))
              {
                continue;
              }
              // The GO and DASHBOARD comparisons ignore case. Any other prefix adds nothing, but
              // the line still reaches the progress log and the continue below.
              if (urlPrefix.ToUpper() == "GO")
              {
                // Each key lookup is case-insensitive and takes the first match. A missing key
                // yields null.
                string Folder_Path = kvCollection.Where(C => C.Key.ToString().ToUpper() == "NODE")
                                                          .Select(C => C.Value)
                                                          .FirstOrDefault();
                string Selected_format = kvCollection.Where(C => C.Key.ToString().ToUpper() == "FORMAT")
                                                          .Select(C => C.Value)
                                                          .FirstOrDefault();
                string Id_Type = kvCollection.Where(C => C.Key.ToString().ToUpper() == "IDTYPE")
                                                          .Select(C => C.Value)
                                                          .FirstOrDefault();
                string Name = kvCollection.Where(C => C.Key.ToString().ToUpper() == "NAME")
                                                          .Select(C => C.Value)
                                                          .FirstOrDefault();
                // A GO line without a NODE value stops the whole import after a message. The
                // finally block then clears the busy indicator.
                if (String.IsNullOrEmpty(Folder_Path))
                {
                  ApplicationDispatcher.Instance.Dispatch(() =>
                  {
                    ExceptionWindow.OpenMessageWindow("Folder path is not available. Please check the import text file.");
                  });
                  return;
                }
                // When NAME is absent, the display name is looked up on the server. For OBIEE it
                // comes from the object name at the NODE path. For BI Publisher it comes from the
                // catalog object's displayName, and Name stays null if no catalog object is
                // returned.
                if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                {
                  if (String.IsNullOrEmpty(Name))
                    Name = BIServiceContext.Instance.GetBIModelObjectName(BIModel, Folder_Path);
                }
                else if (BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                {
                  if (String.IsNullOrEmpty(Name))
                  {
                    var catlogObj = BIPublisherServiceContext.Instance.GetCatalogObject(BIModel, Folder_Path);
                    if (catlogObj != null)
                      Name = catlogObj.displayName;
                  }
                }
                var urlImportModel = new StressModel()
                {
                  PageName = Name,
                  PagePath = Folder_Path,
                  Parameters = kvCollection.DashboardParameters,
                  BIModel = BIModel
                };
                try
                {
                  // Enum.Parse is case-sensitive here. A missing IDTYPE makes ToString throw on
                  // null, and text that is not a member name also throws. Both cases fall back to
                  // Folder, so "Dashboard" gives Dashboard while "xyz" gives Folder.
                  urlImportModel.Model_type = (BIModelType)Enum.Parse(typeof(BIModelType), Id_Type.ToString());
                }
                catch
                {
                  urlImportModel.Model_type = BIModelType.Folder;
                }
                // Replaces the BIModel set in the initializer with the first selected entry of
                // UserCollection. If no entry is selected, FirstOrDefault leaves BIModel null.
                urlImportModel.BIModel = urlImportModel.UserCollection.Where(BIModel => BIModel.IsSelected).FirstOrDefault();
                try
                {
                  // The format must match an entry of FormatCollection exactly, including case. A
                  // missing or unmatched FORMAT value falls back to "Html". If the lookup itself
                  // throws, the catch picks the collection's own entry that equals "html" ignoring
                  // case.
                  urlImportModel.SelectedFormat = urlImportModel.FormatCollection.Where(C => C == Selected_format).FirstOrDefault();
                  if (String.IsNullOrEmpty(urlImportModel.SelectedFormat))
                    urlImportModel.SelectedFormat = "Html";
                }
                catch
                {
                  urlImportModel.SelectedFormat = urlImportModel.FormatCollection.Where(C => C.ToLower() == "html").FirstOrDefault();
                }
                collection.Add(urlImportModel);
              }
              else if (urlPrefix.ToUpper() == "DASHBOARD")
              {
                var urlkeywords = ConfigSharedData.Instance.ConfigSettings["OBIEEDashboardText"].ToString(); ;
                string Selected_format = kvCollection.Where(C => C.Key.ToString().ToUpper() == "FORMAT")
                                                          .Select(C => C.Value)
                                                          .FirstOrDefault();
                string pagePath = kvCollection.Where(C => C.Key.ToString().ToUpper() == "PAGEPATH")
                                                          .Select(C => C.Value)
                                                          .FirstOrDefault();
                // A DASHBOARD line without PAGEPATH ends the whole import in the same way as a
                // missing NODE does.
                if (String.IsNullOrEmpty(pagePath))
                {
                  ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                      ExceptionWindow.OpenMessageWindow("Page path is not available. Please check the import text file.");
                    });
                  return;
                }
                // Dashboard paths are kept with one trailing slash, so "/shared/Sales" is stored
                // as "/shared/Sales/".
                if (!pagePath.EndsWith("/"))
                  pagePath += "/";
                string pageName = kvCollection.Where(C => C.Key.ToString().ToUpper() == "NAME")
                                                           .Select(C => C.Value)
                                                           .FirstOrDefault();
                // Dashboard entries keep the connection's own BIModel. Unlike GO entries, they are
                // not switched to the selected user.
                var urlImportModel = new StressModel()
                {
                  PageName = pageName,
                  PagePath = pagePath,
                  BIModel = BIModel,
                  Parameters = kvCollection.DashboardParameters,
                  Model_type = BIModelType.Dashboard,
                };
                try
                {
                  urlImportModel.SelectedFormat = urlImportModel.FormatCollection.Where(C => C == Selected_format).FirstOrDefault();
                  if (String.IsNullOrEmpty(urlImportModel.SelectedFormat))
                    urlImportModel.SelectedFormat = "Html";
                }
                catch
                {
                  urlImportModel.SelectedFormat = urlImportModel.FormatCollection.Where(C => C.ToLower() == "html").FirstOrDefault();
                }
                collection.Add(urlImportModel);
              }
              // The total is the raw line count of the file, blank and comment lines included.
              // Three entries from a five-line file therefore log "Processed 3/5". Only the OBIEE
              // and BI Publisher branch writes this progress line.
              Logger4Net.Write(LogLevel.Info, String.Format("Processed {0}/{1} dashboard pages.", collection.Count, importText.Length));
              continue;
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
            {
              // The line is parsed again with the SAP-specific parser, and the generic result from
              // above is discarded.
              kvCollection = SAPHttpWebUtility.ParseUrl(line, true);
              string docId = kvCollection.Where(C => C.Key.ToString().ToUpper() == "DOCID")
                                                          .Select(C => C.Value)
                                                          .FirstOrDefault();
              string sid_type = kvCollection.Where(C => C.Key.ToString().ToUpper() == "IDTYPE")
                                                          .Select(C => C.Value)
                                                          .FirstOrDefault();
              string report_type = kvCollection.Where(C => C.Key.ToString().ToUpper() == "REPORT_TYPE")
                                                          .Select(C => C.Value)
                                                          .FirstOrDefault();
              string r_path = kvCollection.Where(C => C.Key.ToString().ToUpper() == "PAGEPATH")
                                                          .Select(C => C.Value)
                                                          .FirstOrDefault();
              string Selected_format = kvCollection.Where(C => C.Key.ToString().ToUpper() == "FORMAT")
                                                          .Select(C => C.Value)
                                                          .FirstOrDefault();
              // A missing DOCID stops the import before any SAP report is fetched for this line.
              if (String.IsNullOrEmpty(docId))
              {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                  ExceptionWindow.OpenMessageWindow("Document id is not available. Please check the import text file.");
                });
                return;
              }

              // The import runs on the thread pool with the shared local collection passed in.
              // Because it is awaited before the next line is read, lines are still handled one
              // after another and the collection is not used here meanwhile.
              await System.Threading.Tasks.Task.Run(() => Import_SAP_Reports(docId, sid_type, report_type, r_path, Selected_format, collection));

              continue;
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.COGNOS)
            {
              kvCollection = CognosHttpWebUtility.ParseUrl(line, true);
              // For Cognos, the PAGEPATH value is what is passed on as the document id.
              string docId = kvCollection.Where(C => C.Key.ToString().ToUpper() == "PAGEPATH")
                                                          .Select(C => C.Value)
                                                          .FirstOrDefault();
              if (String.IsNullOrEmpty(docId))
              {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                  ExceptionWindow.OpenMessageWindow("PagePath is not available. Please check the import text file.");
                });
                return;
              }
              StressModel reportModel = new StressModel();
              string Selected_format = kvCollection.Where(C => C.Key.ToString().ToUpper() == "FORMAT")
                                                          .Select(C => C.Value)
                                                          .FirstOrDefault();
              // A fresh, empty StressModel is handed over with each line. As with SAP, the call is
              // awaited before the next line is read.
              await System.Threading.Tasks.Task.Run(() => Import_Cognos_Reports(docId, reportModel, Selected_format, collection));

              continue;
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
            {

              kvCollection = new KeyValCollection();
              var Tableau_token = "views";
              var urlTokenCollection = line.ToString().Split(new string[] { Tableau_token }, StringSplitOptions.RemoveEmptyEntries);
              if (urlTokenCollection.Length > 1)
              {
                // Only the part before the first '?' is kept, so the example becomes
                // "/Book/Sheet".
                var tableau_url = urlTokenCollection[1].Split(new string[] { "?" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                // Paths that lack "/sheets/" are rebuilt through ReplaceFirst with "/" and
                // "/sheets/" after their leading slashes are trimmed, and one leading slash is put
                // back.
                if (!tableau_url.Contains("/sheets/"))
                  tableau_url = "/" + ReplaceFirst(tableau_url.TrimStart('/'), "/", "/sheets/");

                var myUri = BIModel.Bi_namespace_display + "/" + tableau_url.TrimEnd('/').TrimEnd('\\');
                var tab_view = String.Empty;
                try
                {
                  // The last path segment becomes the sheet name, "Sheet" in the example. If
                  // GetFileName throws, no Page entry is added and the page name stays null.
                  tab_view = Path.GetFileName(myUri);
                  kvCollection.Add(new KeyVal() { Key = "Page", Value = tab_view });
                }
                catch { }
                kvCollection.Add(new KeyVal() { Key = "PortalPath", Value = myUri });
                var urlkeywords = ConfigSharedData.Instance.ConfigSettings["OBIEEDashboardText"].ToString();
                string pagePath = kvCollection.Where(C => C.Key.ToString() == "PortalPath")
                                                          .Select(C => C.Value)
                                                          .FirstOrDefault() + "/";
                string sheet_name = kvCollection.Where(C => C.Key.ToString() == "Page")
                                                          .Select(C => C.Value)
                                                          .FirstOrDefault();
                // Inside this branch the check always holds. The "/" appended just above is
                // trimmed off again, so pagePath ends up equal to myUri.
                if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                  pagePath= pagePath.TrimEnd('/').TrimEnd('\\');
                }
                var urlImportModel = new StressModel()
                {
                  PageName = sheet_name,
                  PagePath = pagePath,
                  BIModel = BIModel,
                  Parameters = kvCollection.DashboardParameters,
                  Model_type = BIModelType.Dashboard
                };
                urlImportModel.SelectedFormat = "Html";
                // A one-item collection is copied into Report-typed entries. Each copy gets a
                // cloned BIModel and uses the page path as its Tableau content URL.
                StressModelCollection collection_withSheets = new StressModelCollection();
                collection_withSheets.Add(urlImportModel);
                StressModelCollection collection2 = new StressModelCollection();
                foreach (StressModel v2 in collection_withSheets)
                {
                  BIModel model = (BIModel)v2.BIModel.Clone();
                  StressModel stressModel = new StressModel()
                  {
                    PagePath = v2.PagePath,
                    Name = v2.Name,
                    PageName = v2.PageName,
                    Parameters = v2.Parameters,
                    Model_type = BIModelType.Report,
                    tableau_content_url = v2.PagePath,
                    BIModel = model
                  };
                  string[] strArray = stressModel.tableau_content_url.Split(new string[] { "//", "/" }, StringSplitOptions.RemoveEmptyEntries);
                  if (strArray.Length > 0)
                  {
                    stressModel.View_id = strArray[strArray.Length - 1];
                  }
                  // The cloned BIModel is replaced by the first selected user entry, or by null if
                  // none is selected.
                  stressModel.BIModel = stressModel.UserCollection.Where(C => C.IsSelected).FirstOrDefault();
                  stressModel.SelectedFormat = "Html";
                  collection2.Add(stressModel);
                }
                foreach (StressModel model2 in collection2)
                {
                  collection.Add(model2);
                }
                continue;
              }
              else
              {
                // Lines without a "views" path are read as key/value URLs with the Tableau parser.
                kvCollection = TableauHttpWebUtility.ParseUrl(line, true);
                string pagePath = kvCollection.Where(C => C.Key.ToString().ToUpper() == "PAGEPATH")
                                                             .Select(C => C.Value)
                                                             .FirstOrDefault();
                string tableauContenturl = kvCollection.Where(C => C.Key.ToString().ToUpper() == "TABLEAUCONTENTURL")
                                                             .Select(C => C.Value)
                                                             .FirstOrDefault();
                string projectid = kvCollection.Where(C => C.Key.ToString().ToUpper() == "PROJECTID")
                                                             .Select(C => C.Value)
                                                             .FirstOrDefault();
                string workbookid = kvCollection.Where(C => C.Key.ToString().ToUpper() == "WORKBOOKID")
                                                           .Select(C => C.Value)
                                                           .FirstOrDefault();
                string tabuserid = kvCollection.Where(C => C.Key.ToString().ToUpper() == "TABUSERID")
                                                             .Select(C => C.Value)
                                                             .FirstOrDefault();
                string viewid = kvCollection.Where(C => C.Key.ToString().ToUpper() == "VIEWID")
                                                             .Select(C => C.Value)
                                                             .FirstOrDefault();
                string siteid = kvCollection.Where(C => C.Key.ToString().ToUpper() == "SITEID")
                                                             .Select(C => C.Value)
                                                             .FirstOrDefault();
                string sap_item_cuid = kvCollection.Where(C => C.Key.ToString().ToUpper() == "SAP_ITEM_CUID")
                                                             .Select(C => C.Value)
                                                             .FirstOrDefault();
                string report_type = kvCollection.Where(C => C.Key.ToString().ToUpper() == "REPORT_TYPE")
                                                             .Select(C => C.Value)
                                                             .FirstOrDefault();
                string pageName = kvCollection.Where(C => C.Key.ToString().ToUpper() == "PAGENAME")
                                                             .Select(C => C.Value)
                                                             .FirstOrDefault();
                string Selected_format = kvCollection.Where(C => C.Key.ToString().ToUpper() == "FORMAT")
                                                             .Select(C => C.Value)
                                                             .FirstOrDefault();
                // This runs before the null check on pagePath. A missing PAGEPATH makes TrimEnd
                // throw here, the empty catch swallows it, and the check below then reports the
                // missing path. Otherwise PAGENAME defaults to the last path segment, so
                // "/Sales/Overview/" gives "Overview".
                try
                {
                  if (String.IsNullOrEmpty(pageName))
                  {
                    pageName = System.IO.Path.GetFileName(pagePath.TrimEnd('/').TrimEnd('\\'));
                  }
                }
                catch { }
                if (String.IsNullOrEmpty(pagePath))
                {
                  ApplicationDispatcher.Instance.Dispatch(() =>
                  {
                    ExceptionWindow.OpenMessageWindow("PagePath is not available. Please check the import text file.");
                  });
                  return;
                }
                // The parsed values are handed to Import_Tableau_Reports on the thread pool
                // together with the shared collection. The call is awaited before the next line.
                await System.Threading.Tasks.Task.Run(() => Import_Tableau_Reports(pagePath, tableauContenturl, projectid, workbookid, tabuserid, viewid, siteid, sap_item_cuid, report_type, pageName, Selected_format, collection));
                continue;
              }
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
            {
              // MicroStrategy lines use the same key set and the same name fallback as the Tableau
              // key/value branch. Only the parser, the message text and the import call differ.
              kvCollection = MicroHttpWebUtility.ParseUrl(line, true);
              string pagePath = kvCollection.Where(C => C.Key.ToString().ToUpper() == "PAGEPATH")
                                                           .Select(C => C.Value)
                                                           .FirstOrDefault();
              string tableauContenturl = kvCollection.Where(C => C.Key.ToString().ToUpper() == "TABLEAUCONTENTURL")
                                                           .Select(C => C.Value)
                                                           .FirstOrDefault();
              string projectid = kvCollection.Where(C => C.Key.ToString().ToUpper() == "PROJECTID")
                                                           .Select(C => C.Value)
                                                           .FirstOrDefault();
              string workbookid = kvCollection.Where(C => C.Key.ToString().ToUpper() == "WORKBOOKID")
                                                         .Select(C => C.Value)
                                                         .FirstOrDefault();
              string tabuserid = kvCollection.Where(C => C.Key.ToString().ToUpper() == "TABUSERID")
                                                           .Select(C => C.Value)
                                                           .FirstOrDefault();
              string viewid = kvCollection.Where(C => C.Key.ToString().ToUpper() == "VIEWID")
                                                           .Select(C => C.Value)
                                                           .FirstOrDefault();
              string siteid = kvCollection.Where(C => C.Key.ToString().ToUpper() == "SITEID")
                                                           .Select(C => C.Value)
                                                           .FirstOrDefault();
              string sap_item_cuid = kvCollection.Where(C => C.Key.ToString().ToUpper() == "SAP_ITEM_CUID")
                                                           .Select(C => C.Value)
                                                           .FirstOrDefault();
              string report_type = kvCollection.Where(C => C.Key.ToString().ToUpper() == "REPORT_TYPE")
                                                           .Select(C => C.Value)
                                                           .FirstOrDefault();
              string pageName = kvCollection.Where(C => C.Key.ToString().ToUpper() == "PAGENAME")
                                                           .Select(C => C.Value)
                                                           .FirstOrDefault();
              string Selected_format = kvCollection.Where(C => C.Key.ToString().ToUpper() == "FORMAT")
                                                           .Select(C => C.Value)
                                                           .FirstOrDefault();
              try
              {
                // As in the Tableau branch, a null PAGEPATH throws here and is swallowed, and the
                // check that follows then stops the import.
                if (String.IsNullOrEmpty(pageName))
                {
                  pageName = System.IO.Path.GetFileName(pagePath.TrimEnd('/').TrimEnd('\\'));
                }
              }
              catch { }
              if (String.IsNullOrEmpty(pagePath))
              {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                  ExceptionWindow.OpenMessageWindow("Url is not available. Please check the import text file.");
                });
                return;
              }
              await System.Threading.Tasks.Task.Run(() => Import_Micro_Reports(pagePath, tableauContenturl, projectid, workbookid, tabuserid, viewid, siteid, sap_item_cuid, report_type, pageName, Selected_format, collection));
              continue;
            }
          }
        }
        // An empty collection, such as one from a file that holds only comments or unmatched
        // prefixes, shows the failure message instead.
        if (collection.Count > 0)
        {
          StressDataCollection.Add(collection);
          // The property change is raised here and again after verification, so the view refreshes
          // both before and after the entries are checked.
          OnPropertyChanged(() => StressDataCollection);
          // Verification runs only when the shared tree data has AutoBenchmarkOrVerify set. It
          // uses a snapshot of the imported entries taken with ToList.
          if (Selvivik.Data.TreeModelData.Instance.AutoBenchmarkOrVerify)
          {
            Is_BusyModel.SetBusyIndicator(true, "Verifying...");
            if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
            {
              // Tableau entries are verified one at a time, with one entry per call. Each call is
              // awaited before the next starts.
              foreach (StressModel m in collection.ToList())
                await Verify(new List<StressModel>() { m }, false);
            }
            else
            {
              await Verify(collection.ToList(), false);
            }
          }
          // The indicator is cleared here before the save starts, and the finally block clears it
          // again.
          Is_BusyModel.SetBusyIndicator(false);
          Logger4Net.Write(LogLevel.Info, String.Format("Imported {0} dashboard pages.", collection.Count));
          OnPropertyChanged(() => StressDataCollection);
          // Saving runs on the thread pool and is awaited inside the try, so an exception there
          // also leads to the failure message.
          await System.Threading.Tasks.Task.Run(() => SaveDashboards());
        }
        else
        {
          ApplicationDispatcher.Instance.Dispatch(() =>
          {
            ExceptionWindow.OpenMessageWindow("Could not import dashboard urls from the file.");
          });
        }
      }
      catch (Exception)
      {
        ApplicationDispatcher.Instance.Dispatch(() =>
        {
          ExceptionWindow.OpenMessageWindow("Could not import dashboard urls from the file.");
        });
      }
      finally
      {
        // Runs on every exit from the try, including the early returns after a missing-key
        // message, so the busy indicator never stays up after them.
        Is_BusyModel.SetBusyIndicator(false);
      }
    }
  }
}
