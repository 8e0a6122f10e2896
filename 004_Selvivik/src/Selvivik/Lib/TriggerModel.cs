/*
 * Describes one trigger entirely as text: its name, a time, a cron expression, a benchmark flag,
 * and start and end dates, with no validation or conversion.
 */
using Quartz;

namespace Selvivik.Lib
{
    public class TriggerModel
    {
        string _triggername;
        public string triggername
        {
            get { return _triggername; }
            set { _triggername = value; }
        }

        string _triggertime;
        public string triggertime
        {
            get { return _triggertime; }
            set { _triggertime = value; }
        }

        string _cronexpression;
        public string cronexpression
        {
            get { return _cronexpression; }
            set { _cronexpression = value; }
        }

        /// <summary>
        /// Unlike the other fields, which start as null, the benchmark flag starts as the text
        /// "false".
        /// </summary>
        string _is_benchmark = "false";
        public string isbenchmark
        {
            get { return _is_benchmark; }
            set { _is_benchmark = value; }
        }

        string _trigstartdate;
        public string trigstartdate
        {
            get { return _trigstartdate; }
            set { _trigstartdate = value; }
        }

        string _trigenddate;
        public string trigenddate
        {
            get { return _trigenddate; }
            set { _trigenddate = value; }
        }
    }
}
