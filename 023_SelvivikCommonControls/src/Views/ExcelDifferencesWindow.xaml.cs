/*
 * Code-behind for a Telerik RadWindow that builds its content from the XAML markup and adds no
 * logic of its own.
 */
using System.Web;
using System.Windows;
using Selvivik.CommonControls.Views;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace Selvivik.CommonControls.Views
{
	/// <summary>
	/// Interaction logic for ExcelDifferencesWindow.xaml
	/// </summary>
	public partial class ExcelDifferencesWindow : Telerik.Windows.Controls.RadWindow
	{
		public ExcelDifferencesWindow()
		{
			// Loads the XAML markup, so named elements of the window exist only after this call.
			InitializeComponent();
		}
	}
}
