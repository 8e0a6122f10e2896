/*
 * An observable list of web responses, with helpers to build it from one or several other lists,
 * to append ranges, and to export the entries as a DataTable. Every bulk path adds items one at a
 * time through Add, so each item raises its own change event.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public class WebResponseModelCollection : ObservableCollection<WebResponseModel>
    {
        /// <summary>
        /// Flattens a sequence of collections in order; a null sequence just leaves the list empty.
        /// </summary>
        public WebResponseModelCollection(IEnumerable<WebResponseModelCollection> iEnumerable)
        {
            if (iEnumerable != null)
                AddRange(iEnumerable);
        }
        public WebResponseModelCollection(WebResponseModelCollection iEnumerable)
        {
            // Unlike the constructor above, this one throws on a null argument when it enumerates
            // it.
            foreach (var model in iEnumerable)
            {
                Add(model);
            }
        }

        public WebResponseModelCollection()
        {

        }

        public void Add(WebResponseModelCollection iEnumerable)
        {
            foreach (var model in iEnumerable)
            {
                Add(model);
            }
        }


        /// <summary>
        /// A WebResponseModelCollection argument binds to the overload above as the more specific
        /// type; other sequences of responses use this one, with the same effect.
        /// </summary>
        public void Add(IEnumerable<WebResponseModel> iEnumerableList)
        {
            foreach (var model in iEnumerableList)
            {
                Add(model);
            }
        }

        public override string ToString()
        {
            return "View";
        }

        public void AddRange(IEnumerable<WebResponseModelCollection> iEnumerable)
        {
            foreach (var item in iEnumerable)
            {
                foreach (var model in item)
                {
                    Add(model);
                }
            }
        }
        public void AddRange(IEnumerable<WebResponseModel> iEnumerable)
        {
            foreach (var model in iEnumerable)
            {
                Add(model);
            }
        }


        public System.Data.DataTable ModelCollectionToDataTable()
        {
            System.Data.DataTable _table = new System.Data.DataTable();
            // Columns are created with only a name, so each holds strings, and the dates and
            // durations below are stored as text.
            _table.Columns.Add(new System.Data.DataColumn("Request Type"));
            _table.Columns.Add(new System.Data.DataColumn("Total Duration"));
            _table.Columns.Add(new System.Data.DataColumn("Url"));
            _table.Columns.Add(new System.Data.DataColumn("Start Time"));
            _table.Columns.Add(new System.Data.DataColumn("End Time"));
            _table.Columns.Add(new System.Data.DataColumn("Parameters"));
            System.Data.DataRow _row = null;
            foreach (WebResponseModel _model in this)
            {
                // A row that throws is logged and left out, so the table can hold fewer rows than
                // the list; TotalTime is recomputed for each row.
                try
                {
                    _row = _table.NewRow();
                    _row["Url"] = _model.Url;
                    _row["Request Type"] = _model.RequestType;
                    _row["Start Time"] = _model.StartTime;
                    _row["End Time"] = _model.EndTime;
                    _row["Total Duration"] = _model.TotalTime;
                    _row["Parameters"] = _model.Parameters;
                    _table.Rows.Add(_row);
                }
                catch (Exception ex)
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                }
            }
            return _table;
        }
    }
}
