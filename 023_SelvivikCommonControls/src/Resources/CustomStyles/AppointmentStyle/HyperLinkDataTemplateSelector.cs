/*
 * Chooses the template for a cell in a Telerik grid from the column's UniqueName, compared without
 * regard to case. Target data columns show TargetDataTemplate unless the row's ReportRunModel
 * value is null. Benchmark columns always get BenchmarkDataTemplate. The Differences column picks
 * between two templates by the row's EStatus. All other columns use DefaultDataTemplate.
 */
using Selvivik.CommonControls.Model.Report;
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.CommonControls.Resources.CustomStyles.AppointmentStyle
{
    public class HyperLinkDataTemplateSelector: DataTemplateSelector
    {
        public DataTemplate DefaultDataTemplate
        { get; set; }
        public DataTemplate DifferenceDataTemplate
        { get; set; }

        public DataTemplate TargetDataTemplate
        { get; set; }
        public DataTemplate DefaultDifferencesTemplate
        { get; set; }

        public DataTemplate BenchmarkDataTemplate
        { get; set; }

        public override DataTemplate SelectTemplate( object item , DependencyObject container )
        {
            // A null item returns here before the container is cast, so an empty row never needs a
            // grid cell.
            if (item is null) return DefaultDataTemplate;
            // The direct cast throws InvalidCastException when the container is not a
            // GridViewCellBase, and a null UniqueName makes ToUpper throw.
            string uniqueName = ((Telerik.Windows.Controls.GridView.GridViewCellBase) container).Column.UniqueName; 
            // ToUpper makes "TargetData", "targetdata" and "TARGETDATA" all match the same case.
            switch (uniqueName.ToUpper())
            {
                case "TARGETDATA":
                    {
                        // An item that is not a ReportRunModel skips the null test and still gets
                        // TargetDataTemplate.
                        if (item is ReportRunModel && ((ReportRunModel)item).TargetData == null) return DefaultDataTemplate;
                        return TargetDataTemplate;
                    } 
                case "TARGETDATASTRING":
                    {                     
                         if (item is ReportRunModel && ((ReportRunModel)item).targetdataString == null) return DefaultDataTemplate;
                        return TargetDataTemplate;
                    }
                   
                case "BENCHMARKDATA": { return BenchmarkDataTemplate; };
                // This matches a column whose UniqueName has the "Model." prefix, and it shares
                // the template of the plain BenchmarkData column.
                case "MODEL.BENCHMARKDATA": { return BenchmarkDataTemplate; };
                case "DIFFERENCES":
                    {
                        // This direct cast throws when the item in the Differences column is not a
                        // ReportRunModel.
                        ReportRunModel item1 = (ReportRunModel)item;
                        // Every EStatus other than Differences_Found, including the default value,
                        // gets DefaultDifferencesTemplate.
                        if (item1.Differences == EStatus.Differences_Found) return DifferenceDataTemplate;
                        return DefaultDifferencesTemplate;
                    }
                default: { return DefaultDataTemplate; }
            }
             

        }
    }
}
