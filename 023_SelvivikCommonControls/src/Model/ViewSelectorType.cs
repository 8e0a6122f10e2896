using System.ComponentModel;

namespace Selvivik.CommonControls.Model
{
    /// <summary>
    /// The kind of a report view item, read from the part of its name before the first "!"
    /// through the Description. A name that matches no Description gives the default value,
    /// which callers test as NONE, Undefined or NotDefined.
    /// </summary>
    public enum ViewSelectorType
    {
        NONE = 0,
        Undefined = NONE,
        NotDefined = NONE,
        [Description("tableView")] TableView,
        [Description("pivotTableView")] PivotTableView,
        [Description("chart")] Chart,
        [Description("gaugeView")] GaugeView,
        [Description("funnel")] Funnel,
        [Description("mapView")] MapView,
        [Description("trellisView")] TrellisView,
        [Description("treemap")] Treemap,
        [Description("heatMap")] HeatMap,
        [Description("performanceTile")] PerformanceTile,
        [Description("narrativeView")] NarrativeView,
        [Description("tickerView")] TickerView,
        [Description("titleView")] TitleView
    }
}
