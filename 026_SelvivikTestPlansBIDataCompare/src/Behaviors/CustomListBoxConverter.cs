/*
 * Turns dragged data into a new MappingColumn that copies the name, data types and format of the
 * first dragged item, so the drop target gets its own object rather than the dragged one.
 */
using System.Linq;
using Selvivik.CommonControls.Model;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;

namespace Selvivik.TestPlans.BIDataCompare.Behaviors
{
    // This is our data converter.
	public class CustomListBoxConverter : DataConverter
	{
		public override object ConvertTo(object data, string format)
        {
           
            // Expects the data to be a List<object> whose first item is a MappingColumn.
            var dragData = DataObjectHelper.GetData(data, typeof(MappingColumn), true) as System.Collections.Generic.List<object>;
            var fields = dragData.First() as MappingColumn;
            var enqTest = new MappingColumn()
            {
                 Column_Name= fields.Column_Name,
                 Column_DataTypes = fields.Column_DataTypes,
                 Column_Format = fields.Column_Format
            };
            return enqTest;
        }

        // This function should return all formats that you are supporting in the Convert function.
        public override string[] GetConvertToFormats()
        {
            // The only format this converter offers.
            return new string[] { typeof(MappingColumn).FullName };
        }
	}
}
