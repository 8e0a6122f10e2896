/*
 * Holds one scheduled test plan job as plain settable properties: who scheduled it, the repository
 * and plan, the job name and group, a benchmark flag, a cron expression, start and end times, and
 * connection details. Nothing is validated or derived here. Every value is text except the
 * connection dictionary, and all of them start as null.
 */
using System.Collections.Generic;

namespace Selvivik.Lib
{
    public class ScheduleModelJava
    {
        string _userid;
        public string userid
        {
            get { return _userid; }
            set { _userid = value; }
        }
        string _selectiontype;
        public string selectiontype
        {
            get { return _selectiontype; }
            set { _selectiontype = value; }
        }

        string _username;
        public string username
        {
            get { return _username; }
            set { _username = value; }
        }
        string _repositoryname;
        public string repositoryname
        {
            get { return _repositoryname; }
            set { _repositoryname = value; }
        }
        string _testplanname;
        public string testplanname
        {
            get { return _testplanname; }
            set { _testplanname = value; }
        }

        string _testplanid;
        public string testplanid
        {
            get { return _testplanid; }
            set { _testplanid = value; }
        }
        string _groupname;
        public string groupname
        {
            get { return _groupname; }
            set { _groupname = value; }
        }

        string _jobname;
        public string jobname
        {
            get { return _jobname; }
            set { _jobname = value; }
        }
        /// <summary>
        /// The benchmark flag is kept as text rather than as a bool, and nothing here converts it.
        /// </summary>
        string _is_benchmark;
        public string is_benchmark
        {
            get { return _is_benchmark; }
            set { _is_benchmark = value; }
        }

        string _cron_exp;
        public string cron_exp
        {
            get { return _cron_exp; }
            set { _cron_exp = value; }
        }

        /// <summary>
        /// Null until assigned; the getter returns the same dictionary instance that was set, so
        /// changes made through it are visible to every holder.
        /// </summary>
        Dictionary<string, string> _con_details;
        public Dictionary<string, string> con_details
        {
            get { return _con_details; }
            set { _con_details = value; }
        }
        
        /// <summary>
        /// The start and end times are free text, and no format is enforced here.
        /// </summary>
        string _starttime;
        public string starttime
        {
            get { return _starttime; }
            set { _starttime = value; }
        }

        
        string _endtime;
        public string endtime
        {
            get { return _endtime; }
            set { _endtime = value; }
        }
    }
}
