/*
 * Resolves a full path to an image under Resources\Images in the executing directory. The
 * parameter names the file, and Dashboard.png is used without one. The bound value is not read. It
 * returns null when the folder or file does not exist.
 */
using Selvivik.Common.Configuration;
using System;
using System.IO;
using System.Windows.Data;

namespace Selvivik.TestPlans.BISecurity.Converter
{
    public class ImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string path = Path.Combine(ConfigurationHelper.ExecutingDirectory, "Resources", "Images");
            if (!Directory.Exists(path))
            {
                return null;
            }

            string imagePath = Path.Combine(path, "Dashboard.png");

            if (parameter != null)
            {
                // A parameter such as "Run.png" replaces the default file name.
                imagePath = Path.Combine(path, parameter.ToString());
            }

            if (File.Exists(imagePath))
            {
                return imagePath;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; converting back throws.
            throw new NotSupportedException();
        }
    }
}
