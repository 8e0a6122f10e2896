using Selvivik.CommonControls.Model;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;

namespace Selvivik.TestPlans.BIDataCompare.Behaviors
{
    // This is our data converter.
    public class CustomGridConverter : DataConverter
    {
        /// <summary>
        /// Returns the MappingColumn stored under "DraggedData", but only when the MappingColumn
        /// format is requested. Any other format or payload gives null.
        /// </summary>
        public override object ConvertTo(object data, string format)
        {
            if (format == typeof(MappingColumn).FullName)
            {
                object ret = DragDropPayloadManager.GetDataFromObject(data, "DraggedData");
                if (ret is MappingColumn)
                {
                    return ret as MappingColumn;
                }
            }

            return null;
        }

        // This function should return all formats that you are supporting in the Convert function.
        public override string[] GetConvertToFormats()
        {
            return new string[] { typeof(MappingColumn).FullName };
        }
    }
}
