/*
 * Records one web request: its URL and type, the response bytes and status code, start and end
 * times, and the parameters sent. TotalTime and ContentLength are computed when read. TotalTime is
 * the elapsed time in seconds minus Ignore_time milliseconds, with a floor of 0.001. ContentLength
 * falls back to the byte count of Data. WebResponseModelCollection gathers these records, appends
 * others through its Add overloads, and flattens them into a six-column DataTable. Any row that
 * fails during that conversion is logged and skipped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace Selvivik.CommonControls.Model.Performance
{
    public class WebResponseModel
    {
        public string Url
        {
            get;
            set;
        }


        public string RequestType
        {
            get;
            set;
        }

        public byte[] Data
        {
            get;
            set;
        }

        public string StatusCode
        {
            get;
            set;
        }

        public DateTime StartTime
        {
            get;
            set;
        }

        public DateTime EndTime
        {
            get;
            set;
        }

        private double _totalTime;
        public double TotalTime
        {
            get
            {
                // This is recomputed on every read, so a value assigned through the setter is
                // replaced on the next read. Ignore_time is in milliseconds, while the result is
                // in seconds. For example, a start of 10:00:00, an end of 10:00:05 and an
                // Ignore_time of 1500 give 5 − 1.5 = 3.5.
                _totalTime = (EndTime.Subtract(TimeSpan.FromMilliseconds(this.Ignore_time)) - StartTime).TotalSeconds;
                // A zero or negative result becomes 0.001. This happens when Ignore_time exceeds
                // the elapsed time (5 s with 6000 ms ignored gives −1), when EndTime precedes
                // StartTime, or when both times are unset and equal.
                if (_totalTime <= 0.0)
                {
                    _totalTime = 0.001;
                }
                return _totalTime;
            }
            set { _totalTime = value; }
        }

        private double _ignoreTime;
        public double Ignore_time
        {
            get { return _ignoreTime; }
            set { _ignoreTime = value; }
        }


        private string _Parameters;
        public string Parameters
        {
            get
            {
                // A null or empty value reads as an empty string, so the Parameters cell is never
                // null.
                if (string.IsNullOrEmpty(_Parameters))
                {
                    _Parameters = string.Empty;
                }
                return _Parameters;
            }
            set
            {
                _Parameters = value;
            }
        }


        private long _contentLength;
        public long ContentLength
        {
            get
            {
                // A stored length of 0 or less is replaced by the length of Data. A null Data
                // yields 0, which is recomputed on each read.
                if (_contentLength <= 0)
                {
                    _contentLength = this.Data != null ? this.Data.Length : 0;
                }
                return _contentLength;
            }
            set { _contentLength = value; }
        }
    }

    public class WebResponseModelCollection : ObservableCollection<WebResponseModel>
    {
        /// <summary>
        /// Copies the items in order. Only the list is new; the item objects are shared.
        /// </summary>
        public WebResponseModelCollection(WebResponseModelCollection iEnumerable)
        {
            foreach (WebResponseModel collection in iEnumerable)
            {
                Add(collection);
            }

        }

        public WebResponseModelCollection()
        {

        }


        /// <summary>
        /// This and the overload below append without clearing. Passing a
        /// WebResponseModelCollection picks this overload as the closer match.
        /// </summary>
        public void Add(WebResponseModelCollection iEnumerable)
        {
            foreach (WebResponseModel collection in iEnumerable)
            {
                Add(collection);
            }
        }
        public void Add(IEnumerable<WebResponseModel> iEnumerableList)
        {
            foreach (WebResponseModel collection in iEnumerableList)
            {
                Add(collection);
            }
        }
        public DataTable ModelCollectionToDataTable()
        {
            // Columns created by name only default to string, so times and durations are stored as
            // text. Columns appear in this declared order, whatever order the row assignments use.
            DataTable table = new DataTable();
            table.Columns.Add(new DataColumn("Request Type"));
            table.Columns.Add(new DataColumn("Total Duration"));
            table.Columns.Add(new DataColumn("Url"));
            table.Columns.Add(new DataColumn("Start Time"));
            table.Columns.Add(new DataColumn("End Time"));
            table.Columns.Add(new DataColumn("Parameters"));
            DataRow row = null;

            foreach (WebResponseModel model in this)
            {
                // A row that throws is logged and left out, and the loop continues with the next
                // model. The returned table can therefore have fewer rows than the collection has
                // items.
                try
                {
                    row = table.NewRow();
                    row["Url"] = model.Url;
                    row["Request Type"] = model.RequestType;
                    row["Start Time"] = model.StartTime;
                    row["End Time"] = model.EndTime;
                    // Reading TotalTime here applies the Ignore_time subtraction and the 0.001
                    // floor.
                    row["Total Duration"] = model.TotalTime;
                    row["Parameters"] = model.Parameters;
                    table.Rows.Add(row);
                }
                catch (Exception exception)
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(exception);
                }
            }
            return table;
        }
    }
}
