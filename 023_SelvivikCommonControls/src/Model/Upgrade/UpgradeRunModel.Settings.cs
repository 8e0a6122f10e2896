using System;
using System.Data;
using System.IO;
using System.Linq;
using Selvivik.Common.Configuration;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public partial class UpgradeRunModel : SelvivikViewModelBase, IDisposable
    {
        /// <summary>
        /// The run settings a data comparison starts from: one per column of the pre-upgrade data,
        /// in column order, each compared, none a key; a column is numeric when every value it
        /// holds reads as a number. They go to the given list, or else to the model's own.
        /// </summary>
        public void SetDefaultRunSettings(DataTable table, RunSettingsCollection runSettings = null)
        {
            var target = runSettings ?? Model.Run_Settings;
            target.Clear();
            for (int i = 0; i < table.Columns.Count; i++)
            {
                var column = table.Columns[i];
                var values = table.Rows.Cast<DataRow>().Select(r => r[column]).Where(v => v != DBNull.Value && !string.IsNullOrWhiteSpace(v.ToString())).ToList();
                decimal number;
                bool isNumeric = values.Count > 0 && values.All(v => decimal.TryParse(v.ToString(), out number));
                target.Add(new RunSettings() { Id = i + 1, Column_Name = column.ColumnName, Is_Mapped = true, Is_Integer = isNumeric, Var_Percentage = 0 });
            }
        }

        /// <summary>
        /// Writes a stored run's pre- and post-upgrade results to files in the Upgrade folder, named
        /// after the run and side, so they can be opened; the format picks the kind of file.
        /// </summary>
        public void SetFileNames()
        {
            string folder = Path.Combine(ConfigurationHelper.AppDirectory, "Upgrade");
            string format = (Model.SelectedFormat ?? string.Empty).ToUpper();
            foreach (var side in new[] { new { Run = PreRunModel, Name = "Pre", Connection = Model.ConnectionOneModel }, new { Run = PostRunModel, Name = "Post", Connection = Model.ConnectionTwoModel } })
            {
                if (side.Run == null || side.Run.Data == null)
                    continue;
                side.Run.FileName = Path.Combine(folder, string.Format("{0}_{1}_{2}", Id, Model.TestCaseId, side.Name));
                if (format.Contains("PDF"))
                    side.Run.CreatePdfFile(side.Connection);
                else if (format.Contains("EXCEL") || format.Contains("XLS"))
                    side.Run.CreateExcelFile(".xls");
                else if (format.Contains("PNG") || format.Contains("IMAGE"))
                    side.Run.CreateImageFile();
            }
        }

        /// <summary>
        /// The file name, without extension, that SetFileNames gives the run's result of one side
        /// ("Pre" or "Post").
        /// </summary>
        public string CreateFileName(string side)
        {
            return Path.Combine(ConfigurationHelper.AppDirectory, "Upgrade", string.Format("{0}_{1}_{2}", Id, Model.TestCaseId, side));
        }
    }
}
