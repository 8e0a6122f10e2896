/*
 * Static one-argument predicates and projections over key-value pairs and view or column
 * selectors, each shaped to fit a Func or Action delegate. Key tests uppercase the key and compare
 * it with a fixed uppercase name, so letter case is ignored. Selection helpers only clear
 * Is_Selected, and value getters return Value unchanged.
 */
using Selvivik.Common;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Report;
using Selvivik.Lib;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Runtime.Remoting.Messaging;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Common = Selvivik.Common;

namespace Selvivik.TestPlans.ViewModel;

public partial class BIReportViewModel : SchedulerViewModelBase
{

    private static object GetPageValue(Common.Helper.KeyVal k)
    {
        return k.Value;
    }



    private bool IsDefaultFormat(string f)
    {
        // string.Equals compares ordinally and case-sensitively, so "PDF" and "pdf" differ; a null
        // f throws, while a null DefaultFormat gives false.
        return f.Equals(Settings.DefaultFormat);
    }

    private static void ClearViewSelection(ViewSelector d)
    {
        // Only the flag is cleared; a null selector throws NullReferenceException.
        d.Is_Selected = false;
    }

    private static void ClearColumnSelection(ColumnViewSelector d)
    {
        d.Is_Selected = false;
    }

    private static void ResetColumnSelection(ColumnViewSelector d)
    {
        d.Is_Selected = false;
    }

    private static void UnselectColumn(ColumnViewSelector d)
    {
        d.Is_Selected = false;
    }

    private static bool IsNotNull(ColumnViewSelector x)
    {
        // The is-null pattern bypasses any overloaded equality operator on ColumnViewSelector.
        return !(x is null);
    }

    private static void ResetViewSelection(ViewSelector d)
    {
        d.Is_Selected = false;
    }

    private static void ResetColumnViewSelection(ColumnViewSelector d)
    {
        d.Is_Selected = false;
    }

    private static bool IsIdocIdKey(Common.Helper.KeyVal k)
    {
        // ToString lets a non-string key be compared; for example "IdocId" uppercases to "IDOCID"
        // and matches. A null Key throws.
        return k.Key.ToString().ToUpper() == "IDOCID";
    }

    private static object GetIdocIdValue(Common.Helper.KeyVal k)
    {
        return k.Value;
    }

    private static bool IsSidTypeKey(Common.Helper.KeyVal k)
    {
        return k.Key.ToString().ToUpper() == "SIDTYPE";
    }

    private static object GetSidTypeValue(Common.Helper.KeyVal k)
    {
        return k.Value;
    }



    private static bool IsReportPathKey(Common.Helper.KeyVal k)
    {
        // Here Key is uppercased without ToString, so it is a string; a null Key throws.
        return k.Key.ToUpper() == "REPORTPATH";
    }

    private static object GetReportPathValue(Common.Helper.KeyVal k)
    {
        return k.Value;
    }

    private static bool IsRunFormatOptionKey(Common.Helper.KeyVal k)
    {
        return k.Key.ToUpper() == "RUNFORMAT";
    }

    private static object GetRunFormatOptionValue(Common.Helper.KeyVal k)
    {
        return k.Value;
    }
}
