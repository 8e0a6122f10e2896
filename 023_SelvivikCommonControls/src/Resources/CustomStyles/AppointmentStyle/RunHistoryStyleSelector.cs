/*
 * Picks a WPF Style for each appointment in a Telerik ScheduleView, based on the test plan type
 * attached to a RunHistoryAppointment and on the orientation of the active view. Styles come in
 * through public settable properties, paired as Horizontal and Vertical for each test plan type.
 * SelectStyle finds the appointment's first resource whose ResourceType is "TestPlan" and returns
 * the property that matches that resource's ResourceName and the view's orientation. Items that
 * are not RunHistoryAppointments, have no such resource, or carry a name that no case lists fall
 * back to the base selector.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace Selvivik.CommonControls.Resources.CustomStyles.AppointmentStyle
{
    /// <summary>
    /// Derives from the oriented appointment selector, so any item this class does not recognise
    /// still gets whatever style the base class chooses.
    /// </summary>
    public class RunHistoryStyleSelector : OrientedAppointmentItemStyleSelector
    {
        /// <summary>
        /// Each style is a plain field-backed property, and nothing here raises a change
        /// notification. A replaced value is only seen the next time ScheduleView calls
        /// SelectStyle.
        /// </summary>
        private Style _DashboardHorizontalStyle;

        /// <summary>
        /// For a Dashboard item in a horizontal view, SelectStyle returns this value even when it
        /// is null. A null here does not fall back to the base style.
        /// </summary>
        public Style DashboardHorizontalStyle
        {
            get => _DashboardHorizontalStyle;
            set => _DashboardHorizontalStyle = value;
        }

        private Style _UpgradeHorizontalStyle;

        public Style UpgradeHorizontalStyle
        {
            get => _UpgradeHorizontalStyle;
            set => _UpgradeHorizontalStyle = value;
        }

        private Style _StressHorizontalStyle;

        public Style StressHorizontalStyle
        {
            get => _StressHorizontalStyle;
            set => _StressHorizontalStyle = value;
        }

        private Style _ReportHorizontalStyle;

        public Style ReportHorizontalStyle
        {
            get => _ReportHorizontalStyle;
            set => _ReportHorizontalStyle = value;
        }

        private Style _CatalogHorizontalStyle;

        public Style CatalogHorizontalStyle
        {
            get => _CatalogHorizontalStyle;
            set => _CatalogHorizontalStyle = value;
        }

        private Style _DashboardVerticalStyle;

        public Style DashboardVerticalStyle
        {
            get => _DashboardVerticalStyle;
            set => _DashboardVerticalStyle = value;
        }

        private Style _UpgradeVerticalStyle;

        public Style UpgradeVerticalStyle
        {
            get => _UpgradeVerticalStyle;
            set => _UpgradeVerticalStyle = value;
        }

        private Style _StressVerticalStyle;

        public Style StressVerticalStyle
        {
            get => _StressVerticalStyle;
            set => _StressVerticalStyle = value;
        }

        private Style _CatalogVerticalStyle;

        public Style CatalogVerticalStyle
        {
            get => _CatalogVerticalStyle;
            set => _CatalogVerticalStyle = value;
        }

        private Style _ReportVerticalStyle;

        public Style ReportVerticalStyle
        {
            get => _ReportVerticalStyle;
            set => _ReportVerticalStyle = value;
        }

        private Style _PhysicalQueryHorizontalStyle;

        public Style PhysicalQueryHorizontalStyle
        {
            get => _PhysicalQueryHorizontalStyle;
            set => _PhysicalQueryHorizontalStyle = value;
        }

        private Style _PhysicalQueryVerticalStyle;

        public Style PhysicalQueryVerticalStyle
        {
            get => _PhysicalQueryVerticalStyle;
            set => _PhysicalQueryVerticalStyle = value;
        }

        private Style _SubjectAreaHorizontalStyle;

        public Style SubjectAreaHorizontalStyle
        {
            get => _SubjectAreaHorizontalStyle;
            set => _SubjectAreaHorizontalStyle = value;
        }

        private Style _SubjectAreaVerticalStyle;

        public Style SubjectAreaVerticalStyle
        {
            get => _SubjectAreaVerticalStyle;
            set => _SubjectAreaVerticalStyle = value;
        }

        private Style _PerformanceHorizontalStyle;

        public Style PerformanceHorizontalStyle
        {
            get => _PerformanceHorizontalStyle;
            set => _PerformanceHorizontalStyle = value;
        }

        private Style _PerformanceVerticalStyle;

        public Style PerformanceVerticalStyle
        {
            get => _PerformanceVerticalStyle;
            set => _PerformanceVerticalStyle = value;
        }

        private Style _SecurityHorizontalStyle;

        public Style SecurityHorizontalStyle
        {
            get => _SecurityHorizontalStyle;
            set => _SecurityHorizontalStyle = value;
        }

        private Style _SecurityVerticalStyle;

        public Style SecurityVerticalStyle
        {
            get => _SecurityVerticalStyle;
            set => _SecurityVerticalStyle = value;
        }

        private Style _DataCompareHorizontalStyle;

        public Style DataCompareHorizontalStyle
        {
            get => _DataCompareHorizontalStyle;
            set => _DataCompareHorizontalStyle = value;
        }

        private Style _DataCompareVerticalStyle;

        public Style DataCompareVerticalStyle
        {
            get => _DataCompareVerticalStyle;
            set => _DataCompareVerticalStyle = value;
        }

        private Style _FunctionalHorizontalStyle;

        public Style FunctionalHorizontalStyle
        {
            get => _FunctionalHorizontalStyle;
            set => _FunctionalHorizontalStyle = value;
        }

        private Style _FunctionalVerticalStyle;

        public Style FunctionalVerticalStyle
        {
            get => _FunctionalVerticalStyle;
            set => _FunctionalVerticalStyle = value;
        }

        private Style _PowerBIReportVerticalStyle;

        public Style PowerBIReportVerticalStyle
        {
            get => _PowerBIReportVerticalStyle;
            set => _PowerBIReportVerticalStyle = value;
        }

        private Style _PowerBIReportHorizontalStyle;

        public Style PowerBIReportHorizontalStyle
        {
            get => _PowerBIReportHorizontalStyle;
            set => _PowerBIReportHorizontalStyle = value;
        }

        /// <summary>
        /// The PowerBIStress fields are declared in the opposite order to their properties. Each
        /// property still reads and writes only the field with its own name: the vertical property
        /// below uses the field declared at the second PowerBIStress field.
        /// </summary>
        private Style _PowerBIStressHorizontalStyle;

        public Style PowerBIStressVerticalStyle
        {
            get => _PowerBIStressVerticalStyle;
            set => _PowerBIStressVerticalStyle = value;
        }

        private Style _PowerBIStressVerticalStyle;

        public Style PowerBIStressHorizontalStyle
        {
            get => _PowerBIStressHorizontalStyle;
            set => _PowerBIStressHorizontalStyle = value;
        }

        /// <summary>
        /// Every matched case returns the configured property directly. Both the horizontal and
        /// vertical properties must be set for each test plan type that should look distinct in
        /// both orientations.
        /// </summary>
        public override Style SelectStyle(
            object item,
            DependencyObject container,
            ViewDefinitionBase activeViewDefinition)
        {
            // The as cast yields null both for other item types and for a null item, so both cases
            // go straight to the base selector.
            var runHistoryAppointment = item as RunHistoryAppointment;
            if (runHistoryAppointment == null)
            {
                // Hands non-run-history items to the base selector, so ordinary appointments in
                // the same view keep their default oriented look.
                return base.SelectStyle(item, container, activeViewDefinition);
            }

            // String == is an ordinal, case-sensitive match, so only resources typed exactly
            // "TestPlan" count. If an appointment carries several, only the first in the Resources
            // order decides the style. With none, FirstOrDefault gives null and control skips to
            // the final base call.
            var resource = runHistoryAppointment.Resources.Where(r => r.ResourceType == "TestPlan").FirstOrDefault();
            if (resource != null)
            {
                // Orientation has only Horizontal and Vertical, so every non-horizontal view takes
                // the else branch below.
                if (activeViewDefinition.GetOrientation() == Orientation.Horizontal)
                {
                    // Names are matched case-sensitively. For example, a ResourceName of
                    // "dashboard" hits no case, leaves the switch without returning, and reaches
                    // the base call at the end of the method.
                    switch (resource.ResourceName)
                    {
                        case "Dashboard":
                            return DashboardHorizontalStyle;

                        case "Upgrade":
                            return UpgradeHorizontalStyle;

                        case "Stress":
                            return StressHorizontalStyle;

                        case "Report":
                            return ReportHorizontalStyle;
                            
                        case "Catalog":
                            return CatalogHorizontalStyle;

                        case "PhysicalQuery":
                            return PhysicalQueryHorizontalStyle;

                        case "SubjectArea":
                            return SubjectAreaHorizontalStyle;

                        case "Performance":
                            return PerformanceHorizontalStyle;

                        case "Security":
                            return SecurityHorizontalStyle;

                        case "DataCompare":
                            return DataCompareHorizontalStyle;

                        case "Functional":
                            return FunctionalHorizontalStyle;

                        case "PowerBIReport":
                            return PowerBIReportHorizontalStyle;

                        // A ResourceName of "PowerBIStress" returns its own style and never
                        // matches "Stress", because switch cases compare whole strings.
                        case "PowerBIStress":
                            return PowerBIStressHorizontalStyle;
                    }
                }
                else
                {
                    // Mirrors the horizontal switch with the same thirteen names. A name added to
                    // only one switch would get its custom style in that orientation and fall back
                    // to the base style in the other.
                    switch (resource.ResourceName)
                    {
                        case "Dashboard":
                            return DashboardVerticalStyle;

                        case "Upgrade":
                            return UpgradeVerticalStyle;

                        case "Stress":
                            return StressVerticalStyle;

                        case "Report":
                            return ReportVerticalStyle;

                        case "Catalog":
                            return CatalogVerticalStyle;

                        case "PhysicalQuery":
                            return PhysicalQueryVerticalStyle;

                        case "SubjectArea":
                            return SubjectAreaVerticalStyle;

                        case "Performance":
                            return PerformanceVerticalStyle;

                        case "Security":
                            return SecurityVerticalStyle;

                        case "DataCompare":
                            return DataCompareVerticalStyle;

                        case "Functional":
                            return FunctionalVerticalStyle;

                        case "PowerBIReport":
                            return PowerBIReportVerticalStyle;

                        case "PowerBIStress":
                            return PowerBIStressVerticalStyle;
                    }
                }
            }

            // Reached when the appointment has no TestPlan resource, or when its ResourceName
            // matched no case in the switch for the current orientation.
            return base.SelectStyle(item, container, activeViewDefinition);
        }
    }
}
