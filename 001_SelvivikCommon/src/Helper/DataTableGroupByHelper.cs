/*
 * Groups the rows of a DataTable by the named columns and computes one aggregate per group. It
 * then reports whether any group has a value above one in an output column named Count. The
 * distinct key combinations become the rows of a new table, and a filter string is built for each
 * of them. DataTable.Compute evaluates every aggregate against the source rows that match that
 * filter. The grouped table is not returned; only the flag leaves the method.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Selvivik.Common.Logging;

namespace Selvivik.Common.Helper
{
    public class DataTableGroupByHelper
    {
        public bool GetGroupedBy(DataTable _dtSource, IList<string> _groupByColumnNames, IList<DataTableAggregateFunction> _fieldsForCalculation)
        {

            bool _returnFlag = false;

            try
            {
                DataTable dt_grouped = _dtSource.DefaultView.ToTable(true, _groupByColumnNames.ToArray());

                foreach (DataTableAggregateFunction obj in _fieldsForCalculation)
                    dt_grouped.Columns.Add(obj.OutPutColumnName);

                string strExpression;
                for (int i = 0; i < dt_grouped.Rows.Count; i++)
                {
                    strExpression = string.Empty;
                    for (int j = 0; j < _groupByColumnNames.Count; j++)
                    {
                        if (j > 0)
                            strExpression = strExpression + " AND ";

                        // Only int columns are written unquoted; every other type is quoted with
                        // single quotes doubled. Region "O'Hare" and Year 2020 give [Region] =
                        // 'O''Hare' AND [Year] = 2020. A null in a non-int column becomes a
                        // comparison with an empty string.
                        if (dt_grouped.Columns[_groupByColumnNames[j]].DataType == typeof(int))
                        {
                            if (dt_grouped.Rows[i].IsNull(_groupByColumnNames[j]))
                                strExpression = strExpression + "[" + _groupByColumnNames[j] + "] IS NULL";
                            else
                                strExpression = strExpression + "[" + _groupByColumnNames[j] + "] = " + dt_grouped.Rows[i][_groupByColumnNames[j]].ToString();
                        }
                        else
                        {
                            strExpression = strExpression + "[" + _groupByColumnNames[j] + "] = '" + dt_grouped.Rows[i][_groupByColumnNames[j]].ToString().Replace("'", "''") + "'";
                        }

                    }
                    foreach (DataTableAggregateFunction obj in _fieldsForCalculation)
                    {
                        string _expression;
                        _expression = obj.enmFunction.ToString() + "([" + obj.ColumnName + "])";
                        if (_expression.Contains("'"))
                            _expression = _expression.Replace("'", "''");
                        dt_grouped.Rows[i][obj.OutPutColumnName] = _dtSource.Compute(_expression, strExpression);
                    }
                }


                // Needs an aggregate whose OutPutColumnName is Count. Without it Select throws,
                // the exception is logged and false is returned.
                int conditionMet = dt_grouped.Select("Count > 1").Count();

                if (conditionMet > 0)
                    _returnFlag = true;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return _returnFlag;
        }
    }

    public class DataTableAggregateFunction
    {
        public AggregateFunction enmFunction { get; set; }
        public string ColumnName { get; set; }
        public string OutPutColumnName { get; set; }
    }
}
