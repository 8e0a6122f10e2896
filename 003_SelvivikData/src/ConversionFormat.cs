using System.Collections.ObjectModel;

namespace Selvivik.Data
{
    /// <summary>
    /// One value format the test suites convert with (repository table T_FORMATS): its kind, the
    /// format string and an example of a value in it.
    /// </summary>
    public class ConversionFormat
    {
        public int Id { get; set; }

        public string Format_Type { get; set; }

        public string Format_String { get; set; }

        public string Format_Example { get; set; }
    }

    public class ConversionFormatCollection : ObservableCollection<ConversionFormat>
    {
    }
}
