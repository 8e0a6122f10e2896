/*
 * Computes a Power BI report's load duration from Unix start and end timestamps held in a dynamic
 * dictionary, then stores it, minus IgnoreTime, in LoadTime or, for a run, RunLoadTime. The
 * timestamp keys use Mapping_Name when both Mapping_ReportId and Mapping_ConnectionId are set,
 * otherwise Name. A missing or unparsable end time appends a note to Message or Run_Message and
 * marks the result as an error.
 */
using System;
using System.Collections.Generic;

using Selvivik.Common.Logging;

using System.Runtime.CompilerServices;



using JsonConverter = Newtonsoft.Json.JsonConvert;
using System.Dynamic;


namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIReport : PBITestCaseBase
    {
        /// <summary>
        /// isRun routes messages and results to Run_Message and RunLoadTime instead of Message and
        /// LoadTime.
        /// </summary>
        private void Report_Durations(dynamic data, bool isRun)
        {
            try
            {
                DateTime? starttime = default(DateTime);
                DateTime? endtime = default(DateTime);
                bool error = false;
                if (!string.IsNullOrEmpty(Mapping_ReportId) && Mapping_ConnectionId != 0)
                {


                    // A missing or non-numeric start time is not caught here; it reaches the outer
                    // catch, so no load time is updated.
                    starttime = FromUnixTime(long.Parse(((IDictionary<string, dynamic>)data)[Mapping_Name + "_Load_StartTime"].ToString()));
                    try
                    {
                        endtime = FromUnixTime(long.Parse(((IDictionary<string, dynamic>)data)[Mapping_Name + "_Load_EndTime"].ToString()));
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
						if (!isRun)
						{
                            Message += "error in loading report";
                        }
                        else
                        {
                            Run_Message += "error in loading report";
                        }
                        error = true;
                    }
                }
                else
                {
                    starttime = FromUnixTime(long.Parse(((IDictionary<string, dynamic>)data)[Name + "_Load_StartTime"].ToString()));
                    try
                    {
                        endtime = FromUnixTime(long.Parse(((IDictionary<string, dynamic>)data)[Name + "_Load_EndTime"].ToString()));
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                        if (!isRun)
                        {
                            Message += "error in loading report";
                        }
                        else
                        {
                            Run_Message += "error in loading report";
                        }
                        error = true;
                    }
                }
                 
                
                // When the end time failed, endtime still holds default(DateTime), so this
                // duration is only logged and never stored.
                TimeSpan duration = endtime.Value - starttime.Value;
                try{
                     // A duration rounding to 0.00 seconds is replaced by the time elapsed from
                     // the start until now.
                     if (Math.Round(duration.TotalSeconds,2) == 0)
                        duration = DateTime.Now - starttime.Value;
                    Logger4Net.Write(LogLevel.Debug,"Time Span ="+duration.TotalSeconds.ToString());
                    Logger4Net.Write(LogLevel.Debug,"Start Time ="+starttime.Value.Ticks.ToString());
                    Logger4Net.Write(LogLevel.Debug,"End Time ="+endtime.Value.Ticks.ToString());      
                }
                catch(Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                if (isRun)
                {
                    if(error)
                    {
                        // With no usable end time, the run copies the stored LoadTime.
                        RunLoadTime = LoadTime;
                    }
                    else
                    {
                        // For example, start 100.000 s and end 103.456 s with IgnoreTime 0.5 gives
                        // 2.956, rounded to 2.96.
                        RunLoadTime = Math.Round(duration.TotalSeconds - IgnoreTime, 2);
                    }
                }
                else if (!error)
                    LoadTime = Math.Round(duration.TotalSeconds - IgnoreTime, 2);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
