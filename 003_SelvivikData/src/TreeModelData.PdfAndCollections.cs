/*
 * Edits PDFs by finding text chunks and their rectangles on each page, painting over the chunks
 * that match and writing altered text in the same spot. It also exposes the view model's bindable
 * collections and plan properties, and sets test-plan button visibility from the selected
 * repository. Most collection getters create an empty instance on first read, while the BI and
 * label collections return a fresh name-sorted copy on each read. Setters store the value and
 * raise a change notification. TestRepository checks a repository, rejects duplicate names,
 * registers it with DBManager and opens a trial connection, showing any problem in an alert on the
 * UI dispatcher.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Selvivik.Common.Security;
using System.IO;
using iTextSharp.text;
using System.Collections.Concurrent;

using System.Text.RegularExpressions;
using iTextSharp.text.xml.xmp;


using iTextSharp.text.pdf;
using iTextSharp.text.pdf.parser;
using Selvivik.Data;
using System.Web.Services.Description;
using System.Linq.Expressions;
using Newtonsoft.Json;
using System.Windows.Forms;
using System.Security.Cryptography;

#endregion

namespace Selvivik.Data
{
    public partial class TreeModelData : SelvivikViewModelBase
    {
        /// <summary>
        /// Row-level security entries for Power BI, created empty on first read, so bindings never
        /// see null unless null is assigned through the setter.
        /// </summary>
        public RLS_PowerBI_ModelCollection SecurityPowerbiCollection
        {
            get
            {
                if (_securityPowerbiCollection == null)
                {
                    _securityPowerbiCollection = new RLS_PowerBI_ModelCollection();
                }
                return _securityPowerbiCollection;
            }
            set
            {
                // The field is stored before the notification so that handlers reading the
                // property see the new value.
                _securityPowerbiCollection = value;
                OnPropertyChanged(() => SecurityPowerbiCollection);
            }

        }

        /// <summary>
        /// Test plans for binding. A new empty collection is made on first read, and the setter
        /// replaces the whole instance and notifies.
        /// </summary>
        public ObservableCollection<TestPlan> PlanData
        {
            get
            {
                if (_PlanData == null)
                {
                    _PlanData = new ObservableCollection<TestPlan>();
                }

                return _PlanData;
            }

            set
            {
                _PlanData = value;
                OnPropertyChanged(() => PlanData);
            }
        }

        /// <summary>
        /// Currently chosen test plan. It has no lazy default, so it stays null until something
        /// assigns it.
        /// </summary>
        public TestPlan SelectedPlan
        {
            get
            {
                return _SelectedPlan;
            }

            set
            {
                _SelectedPlan = value;
                OnPropertyChanged(() => SelectedPlan);
            }
        }

        /// <summary>
        /// Edits a PDF in place by writing the edited copy to a temporary file and then copying it
        /// over the source. If the source is "C:\docs\run.pdf", the copy goes to "C:\docs\&lt;new
        /// guid&gt;.pdf", so it lands on the same volume and cannot clash with an existing name.
        /// </summary>
        public void RemoveStringfrompdf(string oldpath)
        {
            string s = oldpath;
            string random = System.Guid.NewGuid().ToString() + Path.GetExtension(s);
            string PDFPath = Path.Combine(Path.GetDirectoryName(s), random);
            try
            {
                // PDFTextGetterNew swallows its own errors. If it wrote no output, File.Copy
                // throws because the temporary file does not exist, and that exception is logged
                // below instead of replacing the original.
                PDFTextGetterNew(s, PDFPath);
                // Overwrite the original file
                File.Copy(PDFPath, s, true);
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the caller cannot tell from this method whether the
                // file was changed.
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Reads SourceFile, blanks every text chunk that contains one of the strings returned for
        /// that file, and writes the chunk again with those strings removed. The result goes to
        /// DestinationFile, which is created or overwritten. Any exception is caught and ignored,
        /// so a failure can leave DestinationFile partly written or not created at all.
        /// </summary>
        public void PDFTextGetterNew(string SourceFile, string DestinationFile)
        {
            try
            {
                // The strings to strip are computed from the source file before it is opened for
                // stamping. If this list is empty, no chunk matches and every page is copied
                // unchanged.
                List<string> matchedStringList = PDFDateParser.MatchedPDFParserCheckStrings(SourceFile);
                PdfContentByte cb = null;
                PdfContentByte cb1 = null;
                BaseFont bf = null;
                PdfStamper stamper = null;

                // If the source file does not exist, nothing is written and the method returns
                // quietly.
                if (File.Exists(SourceFile))
                {
                    PdfReader reader = new PdfReader(SourceFile);
                    // The stamper copies the reader's pages into a new stream on DestinationFile.
                    // Drawing on GetOverContent layers content above the existing page content,
                    // and Close below writes the file out.
                    stamper = new PdfStamper(reader, new FileStream(DestinationFile, FileMode.Create));

                    // iText numbers pages from 1, so the loop runs from 1 up to and including
                    // NumberOfPages.
                    for (int i = 1; i <= reader.NumberOfPages; i++)
                    {
                        // A new strategy per page keeps myPoints limited to the chunks of the
                        // current page. Reusing one strategy would carry rectangles over from
                        // earlier pages.
                        MyLocationTextExtractionStrategy strategy = new MyLocationTextExtractionStrategy();
                        cb = stamper.GetOverContent(i);
                        cb1 = stamper.GetOverContent(i);
                        // The extraction call is needed because running the strategy fills
                        // strategy.myPoints with each chunk's text and its bounding rectangle.
                        string text = PdfTextExtractor.GetTextFromPage(reader, i, strategy);

                        List<RectAndText> matchedDatesRectList = new List<RectAndText>();
                        foreach (var p in strategy.myPoints)
                        {
                            // A chunk is selected when its text contains any of the matched
                            // strings. For example, with the list ["X1"], a chunk "Run X1 PM" is
                            // selected and a chunk "Run" is not.
                            if (matchedStringList.Any(s => p.stringdata.Contains(s)))
                                matchedDatesRectList.Add(p);
                        }
                        cb.SetColorFill(BaseColor.White);
                        foreach (RectAndText point in matchedDatesRectList)
                        {
                            var rect = point.rect;
                            var row = point.stringdata;


                            // The covering rectangle starts at the chunk's bottom-left corner and
                            // is 2 units wider and taller than the chunk, so it also hides glyph
                            // edges that stick out of the measured box.
                            cb.Rectangle(rect.Left, rect.Bottom, rect.Width + 2, rect.Height + 2);
                            cb.Fill();

                            cb1.SetColorFill(BaseColor.White);

                            bf = BaseFont.CreateFont(BaseFont.HELVETICA_BOLD, BaseFont.CP1252, false);
                            cb1.SetFontAndSize(bf, 9);

                            cb1.BeginText();
                            // Each matched string is removed, and "am" and "pm" are removed in any
                            // letter case. Tracing "Run X1 PM" with the list ["X1"]: removing "X1"
                            // gives "Run  PM", and removing "pm" gives "Run  ".
                            string newstring = point.stringdata;
                            for (int cntr = 0; cntr < matchedStringList.Count; cntr++)
                            {
                                newstring = newstring.Replace(matchedStringList[cntr], "");
                                newstring = Regex.Replace(newstring, "am", "", RegexOptions.IgnoreCase);
                                newstring = Regex.Replace(newstring, "pm", "", RegexOptions.IgnoreCase);

                            }
                            // The edited text is placed at the chunk's bottom-left corner in 9 pt
                            // Helvetica Bold, with no rotation.
                            cb1.ShowTextAligned(PdfContentByte.ALIGN_LEFT, newstring, rect.Left, rect.Bottom, 0);
                            cb1.EndText();
                            cb1.Fill();
                        }
                    }
                    // Closing the stamper before the reader lets it finish writing DestinationFile
                    // while the source is still open.
                    stamper.Close();
                    reader.Close();
                }
            }
            catch (Exception )
            {
            }
        }
        /// <summary>
        /// Replaces every occurrence of pSearch with replacingText in the text chunks of SourceFile
        /// and writes the result to DestinationFile. Each matching chunk is covered with a white
        /// box of its exact size, and the rewritten text is drawn on top. Errors are swallowed, so
        /// the caller gets no signal when the output is missing.
        /// </summary>
        public void PDFTextGetter(string pSearch, string replacingText, StringComparison SC, string SourceFile,
            string DestinationFile)
        {
            try
            {
                PdfContentByte cb = null;
                PdfContentByte cb1 = null;
                BaseFont bf = null;

                PdfStamper stamper = null;

                if (File.Exists(SourceFile))
                {
                    PdfReader reader = new PdfReader(SourceFile);


                    // FileMode.Create truncates an existing DestinationFile, so the source and
                    // destination must be different paths.
                    stamper = new PdfStamper(reader, new FileStream(DestinationFile, FileMode.Create));
                    //Searching all available pages

                    for (int i = 1; i <= reader.NumberOfPages; i++)
                    {
                        // A new strategy for each page, so that only that page's chunk rectangles
                        // are considered.
                        MyLocationTextExtractionStrategy strategy = new MyLocationTextExtractionStrategy();

                        cb = stamper.GetOverContent(i);
                        cb1 = stamper.GetOverContent(i);
                        string text = PdfTextExtractor.GetTextFromPage(reader, i, strategy);

                        var matchingRects = new List<RectAndText>();
                        foreach (var p in strategy.myPoints)
                        {
                            // The search uses string.Contains, which compares ordinally and with
                            // case. With an empty pSearch every chunk matches, and the Replace
                            // below then throws, which the catch swallows.
                            if (p.stringdata.Contains(pSearch))
                                matchingRects.Add(p);
                        }

                        cb.SetColorFill(BaseColor.White);
                        foreach (RectAndText point in matchingRects)
                        {
                            var rect = point.rect;
                            var row = point.stringdata;
                            // Unlike PDFTextGetterNew, the box here is exactly the chunk's
                            // rectangle, with no extra margin.
                            cb.Rectangle(rect.Left, rect.Bottom, rect.Width, rect.Height);
                            cb.Fill();

                            cb1.SetColorFill(BaseColor.Black);

                            bf = BaseFont.CreateFont(BaseFont.HELVETICA_BOLD, BaseFont.CP1252, false);
                            cb1.SetFontAndSize(bf, 9);


                            cb1.BeginText();
                            // Example: with pSearch "Draft" and replacingText "Final", a chunk
                            // "Draft copy" is redrawn as "Final copy" at the chunk's bottom-left
                            // corner.
                            cb1.ShowTextAligned(PdfContentByte.ALIGN_LEFT, point.stringdata.Replace(pSearch, replacingText), rect.Left,
                                rect.Bottom, 0);

                            cb1.EndText();
                            cb1.Fill();


                        }


                    }

                    stamper.Close();
                    reader.Close();
                }
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Shows only the test-plan buttons whose plan supports at least one software type of the
        /// selected repository. Every flag is collapsed first, then each plan with a known name
        /// sets its own flag. Plans with other names are ignored.
        /// </summary>
        public void ResetButtonVisibility()
        {
            try
            {
                string SwTypes = Instance.SelectedRepository.SoftwareTypes;
                // The repository's types are a comma-separated list with empty items dropped. For
                // example, "A,,B" becomes ["A","B"]. If SoftwareTypes is null, Split throws before
                // any flag is reset, so the flags keep their old values and the error is logged.
                string[] SoftwareTypes = SwTypes.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                // All flags are reset before the loop, so a button whose plan is not in the
                // collection stays hidden.
                Dashboard_Visibility = Visibility.Collapsed;
                Report_Visibility = Visibility.Collapsed;
                Upgrade_Visibility = Visibility.Collapsed;
                Stress_Visibility = Visibility.Collapsed;
                Catalog_Visibility = Visibility.Collapsed;
                PhysicalQuery_Visibility = Visibility.Collapsed;
                SubjectArea_Visibility = Visibility.Collapsed;
                Performance_Visibility = Visibility.Collapsed;
                Security_Visibility = Visibility.Collapsed;
                DataCompare_Visibility = Visibility.Collapsed;
                FunctionalTPVisibility = Visibility.Collapsed;
                PowerbiReportTPVisibility = Visibility.Collapsed;
                PowerbiStressTPVisibility = Visibility.Collapsed;

                // If two plans share a name, the later one decides that flag, because each branch
                // sets Visible or Collapsed explicitly.
                foreach (TestPlan plan in TestPlansData.Instance.Collection)
                {
                    if (plan.Name == "BI_Dashboard")
                    {
                        var Istrue = false;
                        // A plan counts as a match as soon as its SoftwareTypes contains any
                        // repository type. With the types ["A","B"] and a plan listing "B", the
                        // loop stops at "B" and the dashboard is shown.
                        foreach(var item in SoftwareTypes)
                        {
                            if(plan.SoftwareTypes.Contains(item))
                            {
                                Istrue = true;
                                break;
                            }
                        }
                        if (Istrue == true)
                        {
                            Dashboard_Visibility = Visibility.Visible;
                        }
                        else
                        {
                           Dashboard_Visibility = Visibility.Collapsed;
                        }
                    }
                    else if (plan.Name == "BI_Report")
                    {
                        // Same any-type match as for BI_Dashboard, applied to the report button.
                        var Istrue = false;
                        foreach (var item in SoftwareTypes)
                        {
                            if (plan.SoftwareTypes.Contains(item))
                            {
                                Istrue = true;
                                break;
                            }
                        }
                        if (Istrue == true)
                        {
                           Report_Visibility = Visibility.Visible;
                        }
                        else
                        {
                            Report_Visibility = Visibility.Collapsed;
                        }
                    }
                    else if (plan.Name == "BI_Upgrade")
                    {
                        // Same any-type match, applied to the upgrade button.
                        var Istrue = false;
                        foreach (var item in SoftwareTypes)
                        {
                            if (plan.SoftwareTypes.Contains(item))
                            {
                                Istrue = true;
                                break;
                            }
                        }
                        if (Istrue == true)
                        {
                            Upgrade_Visibility = Visibility.Visible;
                        }
                        else
                        {
                            Upgrade_Visibility = Visibility.Collapsed;
                        }
                    }
                    else if (plan.Name == "BI_Stress")
                    {
                        // Same any-type match, applied to the stress button.
                        var Istrue = false;
                        foreach (var item in SoftwareTypes)
                        {
                            if (plan.SoftwareTypes.Contains(item))
                            {
                                Istrue = true;
                                break;
                            }
                        }
                        if (Istrue == true)
                        {
                            Stress_Visibility = Visibility.Visible;
                        }
                        else
                        {
                            Stress_Visibility = Visibility.Collapsed;
                        }
                    }
                    else if (plan.Name == "BI_Catalog")
                    {
                        // Same any-type match, applied to the catalog button.
                        var Istrue = false;
                        foreach (var item in SoftwareTypes)
                        {
                            if (plan.SoftwareTypes.Contains(item))
                            {
                                Istrue = true;
                                break;
                            }
                        }
                        if (Istrue == true)
                        {
                            Catalog_Visibility = Visibility.Visible;
                        }
                        else
                        {
                            Catalog_Visibility = Visibility.Collapsed;
                        }
                    }
                    else if (plan.Name == "BI_PhysicalQuery")
                    {
                        // Same any-type match, applied to the physical query button.
                        var Istrue = false;
                        foreach (var item in SoftwareTypes)
                        {
                            if (plan.SoftwareTypes.Contains(item))
                            {
                                Istrue = true;
                                break;
                            }
                        }
                        if (Istrue == true)
                        {
                            PhysicalQuery_Visibility = Visibility.Visible;
                        }
                        else
                        {
                            PhysicalQuery_Visibility = Visibility.Collapsed;
                        }
                    }
                    else if (plan.Name == "BI_SubjectArea")
                    {
                        // Same any-type match, applied to the subject area button.
                        var Istrue = false;
                        foreach (var item in SoftwareTypes)
                        {
                            if (plan.SoftwareTypes.Contains(item))
                            {
                                Istrue = true;
                                break;
                            }
                        }
                        if (Istrue == true)
                        {
                            SubjectArea_Visibility = Visibility.Visible;
                        }
                        else
                        {
                            SubjectArea_Visibility = Visibility.Collapsed;
                        }
                    }
                    else if (plan.Name == "BI_Performance")
                    {
                        // Same any-type match, applied to the performance button.
                        var Istrue = false;
                        foreach (var item in SoftwareTypes)
                        {
                            if (plan.SoftwareTypes.Contains(item))
                            {
                                Istrue = true;
                                break;
                            }
                        }
                        if (Istrue == true)
                        {
                            Performance_Visibility = Visibility.Visible;
                        }
                        else
                        {
                            Performance_Visibility = Visibility.Collapsed;
                        }

                    }
                    else if (plan.Name == "BI_Security")
                    {
                        // Same any-type match, applied to the security button.
                        var Istrue = false;
                        foreach (var item in SoftwareTypes)
                        {
                            if (plan.SoftwareTypes.Contains(item))
                            {
                                Istrue = true;
                                break;
                            }
                        }
                        if (Istrue == true)
                        {
                            Security_Visibility = Visibility.Visible;
                        }
                        else
                        {
                            Security_Visibility = Visibility.Collapsed;
                        }
                    }
                    else if (plan.Name == "BI_DataCompare")
                    {
                        // Same any-type match, applied to the data compare button.
                        var Istrue = false;
                        foreach (var item in SoftwareTypes)
                        {
                            if (plan.SoftwareTypes.Contains(item))
                            {
                                Istrue = true;
                                break;
                            }
                        }
                        if (Istrue == true)
                        {
                            DataCompare_Visibility = Visibility.Visible;
                        }
                        else
                        {
                            DataCompare_Visibility = Visibility.Collapsed;
                        }
                    }
                    else if (plan.Name == "BI_Functional")
                    {
                        // Same any-type match, applied to the functional test-plan button.
                        var Istrue = false;
                        foreach (var item in SoftwareTypes)
                        {
                            if (plan.SoftwareTypes.Contains(item))
                            {
                                Istrue = true;
                                break;
                            }
                        }
                        if (Istrue == true)
                        {
                            FunctionalTPVisibility = Visibility.Visible;
                        }
                        else
                        {
                            FunctionalTPVisibility = Visibility.Collapsed;
                        }
                    }
                    else if (plan.Name == "PowerBI_Report")
                    {
                        // The Power BI plans use the same match. Their names start with "PowerBI_"
                        // rather than "BI_".
                        var Istrue = false;
                        foreach (var item in SoftwareTypes)
                        {
                            if (plan.SoftwareTypes.Contains(item))
                            {
                                Istrue = true;
                                break;
                            }
                        }
                        if (Istrue == true)
                        {
                            PowerbiReportTPVisibility = Visibility.Visible;
                        }
                        else
                        {
                            PowerbiReportTPVisibility = Visibility.Collapsed;
                        }
                    }
                    else if (plan.Name == "PowerBI_Stress")
                    {
                        // Same any-type match, applied to the Power BI stress button.
                        var Istrue = false;
                        foreach (var item in SoftwareTypes)
                        {
                            if (plan.SoftwareTypes.Contains(item))
                            {
                                Istrue = true;
                                break;
                            }
                        }
                        if (Istrue == true)
                        {
                            PowerbiStressTPVisibility = Visibility.Visible;
                        }
                        else
                        {
                            PowerbiStressTPVisibility = Visibility.Collapsed;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // An exception from a missing repository or plan data is logged, and the flags
                // keep whatever state they had reached.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// BI models sorted by Name. On every read of a non-empty collection, the field is replaced
        /// with a new sorted instance, so two reads return different objects and no change
        /// notification is raised. A null field is returned as null, not created.
        /// </summary>
        public BIModelCollection Collection
        {
            get
            {
                if (_collection != null && _collection.Count() > 0)
                {
                    _collection = new BIModelCollection(_collection.OrderBy(r => r.Name));
                }

                return _collection;
            }

            set
            {
                _collection = value;
                OnPropertyChanged(() => Collection);
            }
        }

        /// <summary>
        /// Labels sorted by Name in the same way as Collection. Each read of a non-empty collection
        /// rebuilds the instance, and null stays null.
        /// </summary>
        public LabelModelCollection Label_Collection
        {
            get
            {
                if (_label_collection != null && _label_collection.Count() > 0)
                {
                    _label_collection = new LabelModelCollection(_label_collection.OrderBy(r => r.Name));
                }

                return _label_collection;
            }

            set
            {
                _label_collection = value;
                OnPropertyChanged(() => Label_Collection);
            }
        }

        /// <summary>
        /// Labels for the tree view, rebuilt and sorted by Name on each read, just like
        /// Label_Collection.
        /// </summary>
        public LabelModelCollection Label_Tree_Collection
        {
            get
            {
                if (_label_tree_collection != null && _label_tree_collection.Count() > 0)
                {
                    _label_tree_collection = new LabelModelCollection(_label_tree_collection.OrderBy(r => r.Name));
                }

                return _label_tree_collection;
            }

            set
            {
                _label_tree_collection = value;
                OnPropertyChanged(() => Label_Tree_Collection);
            }
        }

        /// <summary>
        /// Mapping types, created empty on first read. The setter replaces the instance and
        /// notifies.
        /// </summary>
        public MAPPING_TYPECollection Mapping_collection
        {
            get
            {
                if (_Mapping_collection == null)
                {
                    _Mapping_collection = new MAPPING_TYPECollection();
                }

                return _Mapping_collection;
            }

            set
            {
                _Mapping_collection = value;
                OnPropertyChanged(() => Mapping_collection);
            }
        }

        /// <summary>
        /// Conversion formats, created empty on first read.
        /// </summary>
        public ConversionFormatCollection Format_collection
        {
            get
            {
                if (_Format_collection == null)
                {
                    _Format_collection = new ConversionFormatCollection();
                }

                return _Format_collection;
            }

            set
            {
                _Format_collection = value;
                OnPropertyChanged(() => Format_collection);
            }
        }

        /// <summary>
        /// Allowed export formats, created empty on first read.
        /// </summary>
        public AllowedFormatCollection Export_Format_collection
        {
            get
            {
                if (_Export_Format_collection == null)
                {
                    _Export_Format_collection = new AllowedFormatCollection();
                }

                return _Export_Format_collection;
            }

            set
            {
                _Export_Format_collection = value;
                OnPropertyChanged(() => Export_Format_collection);
            }
        }

        /// <summary>
        /// Keywords, created empty on first read.
        /// </summary>
        public KeywordsCollection Keywords_collection
        {
            get
            {
                if (_Keywords_collection == null)
                {
                    _Keywords_collection = new KeywordsCollection();
                }

                return _Keywords_collection;
            }

            set
            {
                _Keywords_collection = value;
                OnPropertyChanged(() => Keywords_collection);
            }
        }

        /// <summary>
        /// Database models. The lazy getter does not call SetWorkschemaConnection, so only
        /// assignment through the setter updates the work schema connection.
        /// </summary>
        public DBModelCollection DB_Collection
        {
            get
            {
                if (_DB_collection == null)
                {
                    _DB_collection = new DBModelCollection();
                }

                return _DB_collection;
            }

            set
            {
                _DB_collection = value;
                // The work schema connection is updated from the new collection before bindings
                // are notified, so handlers see both changes together.
                SetWorkschemaConnection(_DB_collection);
                OnPropertyChanged(() => DB_Collection);
            }
        }

        /// <summary>
        /// Power BI row-level security entries, kept separately from SecurityPowerbiCollection.
        /// Created empty on first read.
        /// </summary>
        public RLS_PowerBI_ModelCollection RLS_PowerBI_Collection
        {
            get
            {
                if (_RLS_PowerBI_Collection == null)
                {
                    _RLS_PowerBI_Collection = new RLS_PowerBI_ModelCollection();
                }

                return _RLS_PowerBI_Collection;
            }

            set
            {
                _RLS_PowerBI_Collection = value;
                OnPropertyChanged(() => RLS_PowerBI_Collection);
            }
        }

        /// <summary>
        /// Returns false when the repository fails Validate or its name is already taken. Otherwise
        /// it registers the repository with DBManager and, for most database types, opens a
        /// connection to prove it can reach the database. Each rejection shows an alert on the UI
        /// dispatcher and logs the message.
        /// </summary>
        public static bool TestRepository(Repository repository, RepositoryCollection rpCollection, bool repostatus)
        {
            int count;
            bool Valid = true;
            try
            {
                // For Oracle, the unused connection identifier is cleared before validation. If
                // both SID and service name are selected, both fields end up empty.
                if (repository.DBType == SupportedDBType.Oracle)
                {
                    if (repository.SID_IsSelected == true)
                    {
                        repository.Service_Name = string.Empty;
                    }
                    if (repository.Service_IsSelected == true)
                    {
                        repository.SID = string.Empty;
                    }
                }

                Valid = repository.Validate();

                if (!Valid)
                {
                    ApplicationDispatcher.Instance.Dispatch(() => {
                        var content = new TextBlock
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = repository.ErrorMessage.ToString(),
                        };

                        RadWindow.Alert(new DialogParameters
                        {
                            Content = content,
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });

                        Logger4Net.Write(LogLevel.Error, repository.ErrorMessage);
                    });

                    // An invalid repository returns before any duplicate check or connection
                    // attempt.
                    return Valid;
                }

                if (rpCollection != null)
                {
                    // When a collection is passed, duplicates are checked only if repostatus is
                    // true. When repostatus is false, the name check is skipped entirely.
                    if (repostatus)
                    {
                        // Names are compared with ==, which is case-sensitive, so "Sales" and
                        // "sales" are not treated as duplicates.
                        count = rpCollection.Where(c => c.Name == repository.Name).Count();
                        if (count > 0)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                var content = new TextBlock
                                {
                                    MaxWidth = 350,
                                    TextWrapping = TextWrapping.Wrap,
                                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV264").ToString().ToString(),
                                };

                                RadWindow.Alert(new DialogParameters
                                {
                                    Content = content,
                                    Header = "Alert",
                                    Owner = System.Windows.Application.Current.MainWindow
                                });

                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV264").ToString());

                            });
                            return false;
                        }
                    }
                }
                else
                {
                    // Without a collection, the name is checked against the application's global
                    // repository list instead.
                    count = Instance.Repositories.Where(c => c.Name == repository.Name).Count();
                    if (count > 0)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            var content = new TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV264").ToString().ToString(),
                            };

                            RadWindow.Alert(new DialogParameters
                            {
                                Content = content,
                                Header = "Alert",
                                Owner = System.Windows.Application.Current.MainWindow
                            });

                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV264").ToString());

                        });
                        return false;
                    }
                }

                // The repository is registered first and then looked up by Display_name. This
                // relies on AddDatabase storing it under that key.
                DBManager.AddDatabase(repository);
                Database db = DBManager.Databases[repository.Display_name];
                // The provider factory is chosen from the connection string builder, so the same
                // code creates connections for each supported database type.
                DbProviderFactory factory = Selvivik.Common.Data.DB.GetFactory(db.ConnectionStringBuilder);

                DbConnection connection = factory.CreateConnection();
                connection.ConnectionString = db.ConnectionStringBuilder.ConnectionString;

                // MongoDB and SFDC get a connection object but no Open call, so for them the check
                // ends at registration, and Valid is already true from Validate.
                if ((repository.DBType != SupportedDBType.MongoDB) && (repository.DBType != SupportedDBType.SFDC))
                {
                    connection.Open();
                    Valid = true;
                }
            }
            catch (Exception ex)
            {
                // The exception is copied into a local variable that the dispatched lambda
                // captures to show and log its message.
                var Ex = ex;
                ApplicationDispatcher.Instance.Dispatch(() => {
                        var content = new TextBlock
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = Ex.Message.ToString().ToString(),
                        };

                        RadWindow.Alert(new DialogParameters
                        {
                            Content = content,
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });

                        Logger4Net.Write(LogLevel.Error, Ex.Message.ToString());

                        Valid = false;
                    
                });
               

            }
            return Valid;
        }
    }
}
