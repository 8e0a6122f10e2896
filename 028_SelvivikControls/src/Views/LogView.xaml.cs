using System.Windows;
using System.Windows.Controls;
using Selvivik.Common.Logging;

// ReSharper disable once CheckNamespace
namespace Selvivik.Controls.Views
{
	/// <summary>
	///     Interaction logic for LogView.xaml
	/// </summary>
	public partial class LogView : UserControl
	{
		public LogView()
		{
			InitializeComponent();
			// Each LogView creates its own NotifyAppender as its DataContext.
			DataContext = new NotifyAppender();
		}

		/// <summary>
		/// Every text change scrolls to the end, keeping the newest log line in view.
		/// </summary>
		private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			scrollViewer.ScrollToEnd();
		}

	}
}
