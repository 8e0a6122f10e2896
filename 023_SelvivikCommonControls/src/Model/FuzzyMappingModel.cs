/*
 * Plain data holder pairing a source and target column name with an integer score and a mapped
 * flag.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using Newtonsoft.Json;

namespace Selvivik.CommonControls.Model
{
    public class FuzzyMappingModel
    {
        public string Source_ColumnName { get; set; }

        public string Target_ColumnName { get; set; }

        public int Score {  get; set; }

        public bool IsMapped {get; set;}
    }


}
