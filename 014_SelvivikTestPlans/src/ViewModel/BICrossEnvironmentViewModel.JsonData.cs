using System;
using System.Data;
using System.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel
    {
        /// <summary>
        /// Shows a result cell's JSON as text. The parameter is the cell value, or a button whose
        /// CommandParameter is the row and whose ToolTip names the column.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand<object> ViewJsonDataCommand
        {
            get
            {
                if (_viewJsonDataCommand == null)
                {
                    _viewJsonDataCommand = new Selvivik.Common.Command.DelegateCommand<object>(ViewJsonDataAction);
                }
                return _viewJsonDataCommand;
            }
        }

        private void ViewJsonDataAction(object obj)
        {
            object value = obj;
            Button button = obj as Button;
            if (button != null)
            {
                DataRowView row = button.CommandParameter as DataRowView;
                value = (row != null && button.ToolTip != null) ? row[button.ToolTip.ToString()] : null;
            }
            if (value != null && value != DBNull.Value)
            {
                ViewXml(true, value.ToString(), "JSON Data");
            }
        }
    }
}
