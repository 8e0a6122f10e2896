/*
 * Compares benchmark bytes held on Model with target bytes for two kinds of output, report XML and
 * logical query. For each kind it records a difference status, a run status and text appended to
 * Message. Compare runs the report XML check on a background task, waits for it, then runs the
 * logical query check, so within Compare the two never append to Message at once. Neither check
 * clears Message. Each check first reports missing benchmark or target data as an error. Only when
 * both are present does it decode and compare the text. Exceptions in each check are logged and
 * swallowed.
 */
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Text;
using System.Threading.Tasks;

namespace Selvivik.CommonControls.Model.Report
{
  public partial class ReportRunModel : SelvivikViewModelBase
  {
    public EStatus LogQuery_RunStatus { get; set; }

    public EStatus ReportXML_RunStatus { get; set; }

    /// <summary>
    /// Result bytes checked against Model's report XML benchmark; null or empty is reported as a
    /// missing result.
    /// </summary>
    public byte[] ReportXML_TargetData { get; set; }

    public byte[] LogQuery_TargetData { get; set; }

    public EStatus Differences { get; set; }

    public EStatus ReportXML_Differences { get; set; }

    public EStatus LogQuery_Differences { get; set; }

    public string Message { get; set; }

    /// <summary>
    /// Being async void, it cannot be awaited by callers; the status properties and Message settle
    /// only after the second task ends.
    /// </summary>
    public async void Compare()
    {
      try
      {
        await Task.Factory.StartNew((Action) (() => this.CompareReportXMLData()));
        await Task.Factory.StartNew((Action) (() => this.CompareLogQueryData()));
      }
      catch (Exception ex)
      {
        Logger4Net.WriteException(ex);
      }
    }

    private void CompareReportXMLData()
    {
      try
      {
        // Stays true only when both benchmark and target data are present; once false, the text
        // comparison below is skipped.
        bool flag = true;
        if (this.Model == null || this.Model.ReportXML_benchmarkData == null || this.Model.ReportXML_benchmarkData.Length == 0)
        {
          string str;
          // A missing benchmark counts as NotFound only when the model marks its benchmark status
          // NotFound; a null Model or any other empty data counts as a difference.
          if (this.Model != null && this.Model.REPORTXML_BENCHMARK_STATUS == EStatus.NotFound)
          {
            str = " Report XML Benchmark Not Found.";
            this.ReportXML_Differences = EStatus.NotFound;
          }
          else
          {
            str = " Report XML Benchmark missing.";
            this.ReportXML_Differences = EStatus.Differences_Found;
          }
          this.Message += str;
          flag = false;
          this.ReportXML_RunStatus = EStatus.Error;
        }
        if (this.ReportXML_TargetData == null || this.ReportXML_TargetData.Length == 0)
        {
          string str;
          // Tested against the run status as it stands here, which the benchmark branch above may
          // already have set to Error.
          if (this.ReportXML_RunStatus == EStatus.NotFound)
          {
            str = " Report XML Result Not Found.";
            this.ReportXML_Differences = EStatus.NotFound;
          }
          else
          {
            str = " Report XML Result missing.";
            this.ReportXML_Differences = EStatus.Differences_Found;
          }
          this.Message += str;
          flag = false;
          this.ReportXML_RunStatus = EStatus.Error;
        }
        // When both sides are absent, this overrides what the two branches chose, while run status
        // stays Error. Example: empty benchmark with status NotFound and null target gives Message
        // " Report XML Benchmark Not Found. Report XML Result missing." and difference status
        // NotFound.
        if ((this.Model == null || this.Model.ReportXML_benchmarkData == null || this.Model.ReportXML_benchmarkData.Length == 0) && (this.ReportXML_TargetData == null || this.ReportXML_TargetData.Length == 0))
          this.ReportXML_Differences = EStatus.NotFound;
        if (!flag)
          return;
        // Uses the platform default encoding and ignores only leading and trailing whitespace, so
        // "<a/>\n" equals "<a/>". Any inner change, including case or inner spacing, fails.
        string str1 = Encoding.Default.GetString(this.Model.ReportXML_benchmarkData);
        string str2 = Encoding.Default.GetString(this.ReportXML_TargetData);
        if (!str1.Trim().Equals(str2.Trim()))
        {
          this.Message += "Found Differences.";
          this.ReportXML_Differences = EStatus.Differences_Found;
          this.ReportXML_RunStatus = EStatus.Fail;
        }
        else
        {
          this.ReportXML_Differences = EStatus.No_Differences;
          this.ReportXML_RunStatus = EStatus.Pass;
          // Keeps any earlier text and turns null into an empty string, so a pass still leaves
          // Message non-null.
          this.Message = this.Message ?? string.Empty;
        }
      }
      catch (Exception ex)
      {
        Logger4Net.WriteException(ex);
      }
    }

    /// <summary>
    /// Same steps as the report XML check, applied to logical query data and its own status
    /// properties.
    /// </summary>
    public void CompareLogQueryData()
    {
      try
      {
        bool flag = true;
        if (this.Model == null || this.Model.LogQuery_benchmarkData == null || this.Model.LogQuery_benchmarkData.Length == 0)
        {
          string str;
          if (this.Model != null && this.Model.LOGQUERY_BENCHMARK_STATUS == EStatus.NotFound)
          {
            str = " Logical Query Benchmark Not Found.";
            this.LogQuery_Differences = EStatus.NotFound;
          }
          else
          {
            str = " Logical Query Benchmark missing.";
            this.LogQuery_Differences = EStatus.Differences_Found;
          }
          this.Message += str;
          flag = false;
          this.LogQuery_RunStatus = EStatus.Error;
        }
        if (this.LogQuery_TargetData == null || this.LogQuery_TargetData.Length == 0)
        {
          string str;
          if (this.LogQuery_RunStatus == EStatus.NotFound)
          {
            str = " Logical Query Result Not Found.";
            this.LogQuery_Differences = EStatus.NotFound;
          }
          else
          {
            str = " Logical Query Result missing.";
            this.LogQuery_Differences = EStatus.Differences_Found;
          }
          this.Message += str;
          flag = false;
          this.LogQuery_RunStatus = EStatus.Error;
        }
        // Plays the same role as the report XML override: both sides absent ends as NotFound.
        if ((this.Model == null || this.Model.LogQuery_benchmarkData == null || this.Model.LogQuery_benchmarkData.Length == 0) && (this.LogQuery_TargetData == null || this.LogQuery_TargetData.Length == 0))
          this.LogQuery_Differences = EStatus.NotFound;
        if (!flag)
          return;
        string str1 = Encoding.Default.GetString(this.Model.LogQuery_benchmarkData);
        string str2 = Encoding.Default.GetString(this.LogQuery_TargetData);
        if (!str1.Trim().Equals(str2.Trim()))
        {
          this.Message += "Found Differences.";
          this.LogQuery_Differences = EStatus.Differences_Found;
          this.LogQuery_RunStatus = EStatus.Fail;
        }
        else
        {
          this.LogQuery_Differences = EStatus.No_Differences;
          this.LogQuery_RunStatus = EStatus.Pass;
          this.Message = this.Message ?? string.Empty;
        }
      }
      catch (Exception ex)
      {
        // The exception is not rethrown, so the statuses keep whatever was set before the failure.
        Logger4Net.WriteException(ex);
      }
    }
  }
}
