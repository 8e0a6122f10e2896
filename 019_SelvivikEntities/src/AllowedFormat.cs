/*
 * Holds a fixed table of which output formats each pairing of BI model type and BI software may
 * use, as AllowedFormat rows inside an observable collection. Only the parameterless
 * AllowedFormatCollection constructor fills that table, through AddFormatCollections. The other
 * constructors copy in just the rows they are handed, so they start without the table. Each row
 * pairs a format name with a numeric ID, a model type and a software. The ID follows the format
 * name, not the row, so many rows share one ID.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.Entities
{
    /// <summary>
    /// One allowed pairing of a format with a model type and a software; nothing here makes that
    /// pairing unique, so two rows may hold equal values.
    /// </summary>
    public class AllowedFormat
    {
        private string _Format;
        /// <summary>
        /// The getter replaces a null or empty value with string.Empty and stores it, so readers
        /// never get null even when null was assigned or passed to the constructor.
        /// </summary>
        public string Format
        {
            get
            {
                if (string.IsNullOrEmpty(_Format))
                {
                    _Format = string.Empty;
                }

                return _Format;
            }

            set
            {
                _Format = value;
            }
        }
        private int _ID;
        /// <summary>
        /// Numbers the format kind rather than the row: in the built-in table Html is always 0, PDF
        /// 1, Data 2 and JavaScript 3.
        /// </summary>
        public int ID
        {
            get
            {
                return _ID;
            }

            set
            {
                _ID = value;
            }
        }

        private BIModelType _modelType;
        public BIModelType Model_Type
        {
            get
            {
                return _modelType;
            }

            set
            {
                _modelType = value;
            }
        }
         
        private BISoftware _softType;
        public BISoftware Soft_type
        {
            get
            {
                return _softType;
            }

            set
            {
                _softType = value;
            }
        }

        public AllowedFormat() { }
        /// <summary>
        /// Each argument goes through its property setter, so a null format still reads back as an
        /// empty string through the Format getter.
        /// </summary>
        public AllowedFormat(int ID_in, string format_in, BIModelType Model_Type_in,BISoftware Soft_type_in)
        {
            this.ID = ID_in;
            this.Format = format_in;
            this.Model_Type = Model_Type_in;
            this.Soft_type = Soft_type_in;
        }

    }
    /// <summary>
    /// Being observable, it raises a collection change for every Add, so views bound to it see each
    /// row as it arrives, including the rows of the built-in table.
    /// </summary>
    public class AllowedFormatCollection : ObservableCollection<AllowedFormat>
    {
        public AllowedFormatCollection()
        {
            // The base constructor leaves the collection empty, so Clear has nothing to remove and
            // the table that follows is the whole content.
            this.Clear();
            this.AddFormatCollections();
        }
        /// <summary>
        /// Copies the given rows in order without adding the built-in table; the list must not be
        /// null, since a foreach over null throws a NullReferenceException.
        /// </summary>
        public AllowedFormatCollection(List<AllowedFormat> list) : base()
        {
            foreach (AllowedFormat param in list)
            {
                this.Add(param);
            }
        }

        /// <summary>
        /// Performs the same copy for any sequence; an argument typed as List binds to the List
        /// overload instead, with the same result.
        /// </summary>
        public AllowedFormatCollection(IEnumerable<AllowedFormat> list) : base()
        {
            foreach (AllowedFormat param in list)
            {
                this.Add(param);
            }
        }
        /// <summary>
        /// A null item leaves the collection empty instead of adding a null row.
        /// </summary>
        public AllowedFormatCollection(AllowedFormat item)
            : base()
        {
            if (item != null)
                this.Add(item);
        }


        /// <summary>
        /// Appends every built-in row each time it runs; Add does no duplicate check, so a second
        /// call on a filled collection adds all rows again.
        /// </summary>
        public void AddFormatCollections()
        {
            // Login gets Html only, for each of the six software values listed here.
            this.Add(new AllowedFormat(0, "Html",BIModelType.Login,BISoftware.OBIEE));
            this.Add(new AllowedFormat(0, "Html", BIModelType.Login, BISoftware.BI_PUBLISHER));
            this.Add(new AllowedFormat(0, "Html", BIModelType.Login, BISoftware.BUSINESS_OBJECTS));
            this.Add(new AllowedFormat(0, "Html", BIModelType.Login, BISoftware.COGNOS));
            this.Add(new AllowedFormat(0, "Html", BIModelType.Login, BISoftware.MICROSTRATEGY));
            this.Add(new AllowedFormat(0, "Html", BIModelType.Login, BISoftware.TABLEAU));
            // DashboardPage and, below, Dashboard offer PDF and Html for the same six software
            // values.
            this.Add(new AllowedFormat(1, "PDF", BIModelType.DashboardPage, BISoftware.OBIEE));
            this.Add(new AllowedFormat(0, "Html", BIModelType.DashboardPage, BISoftware.OBIEE));
            this.Add(new AllowedFormat(1, "PDF", BIModelType.DashboardPage, BISoftware.BI_PUBLISHER));
            this.Add(new AllowedFormat(0, "Html", BIModelType.DashboardPage, BISoftware.BI_PUBLISHER));
            this.Add(new AllowedFormat(1, "PDF", BIModelType.DashboardPage, BISoftware.BUSINESS_OBJECTS));
            this.Add(new AllowedFormat(0, "Html", BIModelType.DashboardPage, BISoftware.BUSINESS_OBJECTS));
            this.Add(new AllowedFormat(1, "PDF", BIModelType.DashboardPage, BISoftware.COGNOS));
            this.Add(new AllowedFormat(0, "Html", BIModelType.DashboardPage, BISoftware.COGNOS));
            this.Add(new AllowedFormat(1, "PDF", BIModelType.DashboardPage, BISoftware.MICROSTRATEGY));
            this.Add(new AllowedFormat(0, "Html", BIModelType.DashboardPage, BISoftware.MICROSTRATEGY));
            this.Add(new AllowedFormat(1, "PDF", BIModelType.DashboardPage, BISoftware.TABLEAU));
            this.Add(new AllowedFormat(0, "Html", BIModelType.DashboardPage, BISoftware.TABLEAU));


            this.Add(new AllowedFormat(1, "PDF", BIModelType.Dashboard, BISoftware.OBIEE));
            this.Add(new AllowedFormat(0, "Html", BIModelType.Dashboard, BISoftware.OBIEE));
            this.Add(new AllowedFormat(1, "PDF", BIModelType.Dashboard, BISoftware.BI_PUBLISHER));
            this.Add(new AllowedFormat(0, "Html", BIModelType.Dashboard, BISoftware.BI_PUBLISHER));
            this.Add(new AllowedFormat(1, "PDF", BIModelType.Dashboard, BISoftware.BUSINESS_OBJECTS));
            this.Add(new AllowedFormat(0, "Html", BIModelType.Dashboard, BISoftware.BUSINESS_OBJECTS));
            this.Add(new AllowedFormat(1, "PDF", BIModelType.Dashboard, BISoftware.COGNOS));
            this.Add(new AllowedFormat(0, "Html", BIModelType.Dashboard, BISoftware.COGNOS));
            this.Add(new AllowedFormat(1, "PDF", BIModelType.Dashboard, BISoftware.MICROSTRATEGY));
            this.Add(new AllowedFormat(0, "Html", BIModelType.Dashboard, BISoftware.MICROSTRATEGY));
            this.Add(new AllowedFormat(1, "PDF", BIModelType.Dashboard, BISoftware.TABLEAU));
            this.Add(new AllowedFormat(0, "Html", BIModelType.Dashboard, BISoftware.TABLEAU));

            // TableauWorkbook adds Data as a third format and has rows only for TABLEAU.
            this.Add(new AllowedFormat(1, "PDF", BIModelType.TableauWorkbook, BISoftware.TABLEAU));
            this.Add(new AllowedFormat(0, "Html", BIModelType.TableauWorkbook, BISoftware.TABLEAU));
            this.Add(new AllowedFormat(2, "Data", BIModelType.TableauWorkbook, BISoftware.TABLEAU));

            // PublishedReport rows exist only for OBIEE and BI_PUBLISHER.
            this.Add(new AllowedFormat(1, "PDF", BIModelType.PublishedReport, BISoftware.OBIEE));
            this.Add(new AllowedFormat(0, "Html", BIModelType.PublishedReport, BISoftware.OBIEE));
            this.Add(new AllowedFormat(2, "Data", BIModelType.PublishedReport, BISoftware.OBIEE));
            this.Add(new AllowedFormat(1, "PDF", BIModelType.PublishedReport, BISoftware.BI_PUBLISHER));
            this.Add(new AllowedFormat(0, "Html", BIModelType.PublishedReport, BISoftware.BI_PUBLISHER));
            this.Add(new AllowedFormat(2, "Data", BIModelType.PublishedReport, BISoftware.BI_PUBLISHER));


            // Report rows offer PDF, Data and Html; Document and CrystalReport rows appear only
            // for BUSINESS_OBJECTS.
            this.Add(new AllowedFormat(1, "PDF", BIModelType.Report, BISoftware.OBIEE));
            this.Add(new AllowedFormat(2, "Data", BIModelType.Report, BISoftware.OBIEE));
            this.Add(new AllowedFormat(0, "Html", BIModelType.Report, BISoftware.OBIEE));
            this.Add(new AllowedFormat(1, "PDF", BIModelType.Report, BISoftware.BI_PUBLISHER));
            this.Add(new AllowedFormat(2, "Data", BIModelType.Report, BISoftware.BI_PUBLISHER));
            this.Add(new AllowedFormat(0, "Html", BIModelType.Report, BISoftware.BI_PUBLISHER));
            this.Add(new AllowedFormat(1, "PDF", BIModelType.Report, BISoftware.BUSINESS_OBJECTS));
            this.Add(new AllowedFormat(2, "Data", BIModelType.Report, BISoftware.BUSINESS_OBJECTS));
            this.Add(new AllowedFormat(0, "Html", BIModelType.Report, BISoftware.BUSINESS_OBJECTS));
            this.Add(new AllowedFormat(1, "PDF", BIModelType.Document, BISoftware.BUSINESS_OBJECTS));
            this.Add(new AllowedFormat(2, "Data", BIModelType.Document, BISoftware.BUSINESS_OBJECTS));
            this.Add(new AllowedFormat(0, "Html", BIModelType.Document, BISoftware.BUSINESS_OBJECTS));
            this.Add(new AllowedFormat(1, "PDF", BIModelType.CrystalReport, BISoftware.BUSINESS_OBJECTS));
            this.Add(new AllowedFormat(2, "Data", BIModelType.CrystalReport, BISoftware.BUSINESS_OBJECTS));
            this.Add(new AllowedFormat(0, "Html", BIModelType.CrystalReport, BISoftware.BUSINESS_OBJECTS));

            //for tableau reports
            this.Add(new AllowedFormat(1, "PDF", BIModelType.Report, BISoftware.TABLEAU));
            this.Add(new AllowedFormat(2, "Data", BIModelType.Report, BISoftware.TABLEAU));
            this.Add(new AllowedFormat(0, "Html", BIModelType.Report, BISoftware.TABLEAU));

            // TableauView is the only model type with the JavaScript format, ID 3.
            this.Add(new AllowedFormat(3, "JavaScript", BIModelType.TableauView, BISoftware.TABLEAU));
            this.Add(new AllowedFormat(1, "PDF", BIModelType.TableauView, BISoftware.TABLEAU));
            this.Add(new AllowedFormat(2, "Data", BIModelType.TableauView, BISoftware.TABLEAU));
            this.Add(new AllowedFormat(0, "Html", BIModelType.TableauView, BISoftware.TABLEAU));

            // TableauStoryPoint has no Html row, only PDF and Data.
            this.Add(new AllowedFormat(1, "PDF", BIModelType.TableauStoryPoint, BISoftware.TABLEAU));
            this.Add(new AllowedFormat(2, "Data", BIModelType.TableauStoryPoint, BISoftware.TABLEAU));
            

            this.Add(new AllowedFormat(1, "PDF", BIModelType.Report, BISoftware.MICROSTRATEGY));
            this.Add(new AllowedFormat(2, "Data", BIModelType.Report, BISoftware.MICROSTRATEGY));
            this.Add(new AllowedFormat(0, "Html", BIModelType.Report, BISoftware.MICROSTRATEGY));
            this.Add(new AllowedFormat(1, "PDF", BIModelType.Report, BISoftware.COGNOS));
            this.Add(new AllowedFormat(2, "Data", BIModelType.Report, BISoftware.COGNOS));
            this.Add(new AllowedFormat(0, "Html", BIModelType.Report, BISoftware.COGNOS));

            // POWER_BI reports have no Html row. The ReportPage row offers Data only.
            this.Add(new AllowedFormat(1, "PDF", BIModelType.Report, BISoftware.POWER_BI));
            this.Add(new AllowedFormat(2, "Data", BIModelType.Report, BISoftware.POWER_BI));
            this.Add(new AllowedFormat(2, "Data", BIModelType.ReportPage, BISoftware.POWER_BI));

        }


    }
}
