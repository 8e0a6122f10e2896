// Stand-in for Telerik Document Processing: the XAML namespace of the document viewer controls.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
