/*
 * Holds the PDF comparison input consumed by CreatePDFFile and two ObservableCollection types with
 * copying constructors. PDFFile carries one test case's benchmark and run PDF bytes. Each
 * collection can be built empty, from a list or enumerable copied in order, or from a single item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.ObjectModel;

using Newtonsoft.Json;
using Selvivik.Entities;
using Selvivik.Common;
namespace Selvivik.Data
{
    public class PDFFileCollection : ObservableCollection<PDFFile>
    {
        public PDFFileCollection() : base()
        {

        }
        /// <summary>
        /// A List argument binds to this overload rather than the IEnumerable one, and both copy
        /// items in order. Clear finds the new collection already empty. A null list throws at the
        /// foreach.
        /// </summary>
        public PDFFileCollection(List<PDFFile> list)
        {
            this.Clear();

            foreach (PDFFile item in list)
            {
                this.Add(item);
            }
        }

        public PDFFileCollection(IEnumerable<PDFFile> list)
        {
            this.Clear();

            foreach (PDFFile item in list)
            {
                this.Add(item);
            }
        }
        /// <summary>
        /// A null item yields an empty collection.
        /// </summary>
        public PDFFileCollection(PDFFile item)
        {
            if (item != null)
            {
                this.Add(item);
            }
        }
    }
    
    /// <summary>
    /// TestCaseId becomes the zip entry name in CreatePDFFile. bm_data and run_data are the two
    /// inputs to the comparison.
    /// </summary>
    public class PDFFile
    {
        string _testcaseid;
        byte[] _bm_data;
        byte[] _run_data;
        string _testcaserunid;
        public string TestCaseId { get { return _testcaseid; } set { _testcaseid = value; } }

        public byte[] bm_data { get { return _bm_data; } set { _bm_data = value; } }
        public byte[] run_data { get { return _run_data; } set { _run_data = value; } }

        public string TestCaseRunId { get { return _testcaserunid; } set { _testcaserunid = value; } }

        /// <summary>
        /// Starts as an empty list, so it is non-null unless a caller assigns null.
        /// </summary>
        List<string> _testcaserundiffpath = new List<string> { };
        public List<string> TestCaseRunDiffpath { get { return _testcaserundiffpath; } set { _testcaserundiffpath = value; } }
        public PDFFile()
        {
        }

        /// <summary>
        /// TestCaseRunId is left null by this constructor.
        /// </summary>
        public PDFFile(string name, byte[] bm, byte[] run)
        {
            this.TestCaseId = name;
            this.bm_data = bm;
            this.run_data = run;
        }
    }
    /// <summary>
    /// Follows the same constructor rules as PDFFileCollection: copy in order, and a null single
    /// item gives an empty collection.
    /// </summary>
    public class CustomAppointmentCollection : ObservableCollection<CustomAppointment>
    {
        public CustomAppointmentCollection() : base()
        {

        }
        public CustomAppointmentCollection(List<CustomAppointment> list)
        {
            this.Clear();

            foreach (CustomAppointment item in list)
            {
                this.Add(item);
            }
        }

        public CustomAppointmentCollection(IEnumerable<CustomAppointment> list)
        {
            this.Clear();

            foreach (CustomAppointment item in list)
            {
                this.Add(item);
            }
        }
        public CustomAppointmentCollection(CustomAppointment item)
        {
            if (item != null)
            {
                this.Add(item);
            }
        }
    }
}
