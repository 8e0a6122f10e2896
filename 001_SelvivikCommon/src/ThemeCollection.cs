using System.Collections.ObjectModel;
using System.Linq;

namespace Selvivik.Common
{
    /// <summary>A theme of the program: the path of its resource file, which lies in its "themes/" folder.</summary>
    public class ProgramTheme
    {
        public string FileName { get; set; }

        public bool IsSelected { get; set; }
    }

    /// <summary>The themes the program offers.</summary>
    public class ThemeCollection : ObservableCollection<ProgramTheme>
    {
        /// <summary>The selected theme, or the first when none is marked; null while there are none.</summary>
        public ProgramTheme GetSelectedTheme()
        {
            return this.FirstOrDefault(t => t.IsSelected) ?? this.FirstOrDefault();
        }
    }
}
