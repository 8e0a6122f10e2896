/*
 * Maps a BISoftwareType to the watermark hint text shown for that product's server address.
 * Business Objects gets two sample lines joined by Environment.NewLine, and Cognos, Tableau, BI
 * Publisher and MicroStrategy each get one line. Every other value, including BISoftware.None,
 * falls to the final branch. The value must be a non-null BISoftwareType, or the first comparison
 * throws. ConvertBack throws NotSupportedException, so bindings using this converter must be
 * one-way.
 */
using System;
using System.Windows.Data;
using System.Windows;

using Selvivik.Entities;

namespace Selvivik.CommonControls.Converter
{
    public class SoftwareTypeToWatermarkText : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string watermarkText = string.Empty;
            var selectedSoftware = (BISoftwareType)value;

            if (selectedSoftware.softwareType == BISoftware.BUSINESS_OBJECTS)
            {
                // Environment.NewLine places each sample on its own line, so the watermark spans
                // two lines.
                watermarkText = "http://localhost:8080/BOE/BI " + Environment.NewLine + "http://localhost:8080/InfoViewApp";
            }
            else if (selectedSoftware.softwareType == BISoftware.COGNOS)
            {
                watermarkText = "http://localhost:19300/p2pd/servlet/dispatch                       ";
            }
            else if (selectedSoftware.softwareType == BISoftware.TABLEAU)
            {
                watermarkText = "https://localhost:8000/#/signin                                     ";
            }
            else if (selectedSoftware.softwareType == BISoftware.BI_PUBLISHER)
            {
                watermarkText = "http://localhost:7780/xmlpserver                                   ";
            }
            else if (selectedSoftware.softwareType == BISoftware.MICROSTRATEGY) //-- MicroStrategy
            {
                watermarkText = "http://localhost:8080/MicroStrategy/servlet/mstrWeb                ";
            }
            else //--Oracle Analytics
            {
                watermarkText = "http://localhost:7001/analytics/saw.dll?Dashboard                  ";
            }

            return watermarkText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
