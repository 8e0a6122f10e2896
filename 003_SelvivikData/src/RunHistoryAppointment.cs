/*
 * Extends the ScheduleView Appointment so a run-history entry can carry its own display values
 * (background brush, lecture part text, and path data with its width and height) plus the test
 * plan and run-history identifiers it belongs to. The constructor fills in display defaults, and
 * the properties are plain get/set wrappers over private fields. The setters raise no change
 * notification of their own, so whoever sets a value after the appointment is shown decides how
 * the view learns of it.
 */
using Selvivik.Entities;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace Selvivik.Data
{
    /// <summary>
    /// RunHistoryAppointment class
    /// </summary>
    public class RunHistoryAppointment : Appointment
    {
        /// <summary>
        /// Defaults to an opaque olive-like colour set in the constructor; any Brush, including
        /// null, can replace it through BackgroundBrush.
        /// </summary>
        private Brush backgroundBrush;
        private string lecturePart = string.Empty;
        private string pathData = string.Empty;
        /// <summary>
        /// Width and height are kept apart from pathData so a view can size the path independently
        /// of its geometry string; the constructor defaults them to 14 by 16.
        /// </summary>
        private int pathWidth;
        private int pathHeight;
        /// <summary>
        /// Holds the full TestPlan object, while _RunHistory_TP_Id below holds only an integer id;
        /// the two are set independently and nothing here keeps them in agreement.
        /// </summary>
        private Selvivik.Entities.TestPlan _TP_Plan;
        private int _RunHistory_Id;
        private int _RunHistory_TP_Id;


        private ObservableCollection<Resource> _resources = new ObservableCollection<Resource>();
        private string _PlanName = string.Empty;
        private string _PlanGroup = string.Empty;
        

        /// <summary>
        /// Sets the display defaults: alpha 255 in FromArgb makes the brush fully opaque, and
        /// pathData stays empty until a caller supplies geometry.
        /// </summary>
        public RunHistoryAppointment()
        {
           this.backgroundBrush= new SolidColorBrush(Color.FromArgb(255, 169, 162, 0));
           this.lecturePart = "Lecture Part 1";
           pathData = string.Empty;
            pathWidth = 14;
            pathHeight = 16;
        }

        /// <summary>
        /// BackgroundBrush property
        /// </summary>
        public Brush BackgroundBrush
        {
            get { return backgroundBrush; }
            set
            {
                backgroundBrush = value;                
            }
        }

        /// <summary>
        /// LecturePart property
        /// </summary>
        public string LecturePart
        {
            get
            {
                return lecturePart;
            }
            set
            {
                lecturePart = value;
            }
        }

        /// <summary>
        /// PathData property
        /// </summary>
        public string PathData
        {
            get
            {
                return pathData;
            }
            set
            {
                pathData = value;
            }
        }

        /// <summary>
        /// Path Width
        /// </summary>
        public int PathWidth
        {
            get
            {
                return pathWidth;
            }
            set
            {
                pathWidth = value;
            }
        }

        /// <summary>
        /// Path Height
        /// </summary>
        public int PathHeight
        {
            get
            {
                return pathHeight;
            }
            set
            {
                pathHeight = value;
            }
        }

        /// <summary>
        /// PlanName property
        /// </summary>
        public string PlanName
        {
            get
            {
                return _PlanName;
            }
            set
            {
                _PlanName = value;
            }
        }

        /// <summary>
        /// PlanGroup property
        /// </summary>
        public string PlanGroup
        {
            get
            {
                return _PlanGroup;
            }
            set
            {
                _PlanGroup = value;
            }
        }


       

        /// <summary>
        /// Returns whatever TestPlan was last assigned, or null if none was; unlike the
        /// neighbouring properties, the stored reference is never replaced by a default.
        /// </summary>
        public TestPlan TP_Plan
        {
            get
            {
                return _TP_Plan;
            }
            set
            {
                _TP_Plan = value;
            }
        }

        /// <summary>
        /// RunHistory_Id property
        /// </summary>
        public int RunHistory_Id
        {
            get
            {
                return _RunHistory_Id;
            }
            set
            {
                _RunHistory_Id = value;
              
            }
        }

        /// <summary>
        /// RunHistory_TP_Id property
        /// </summary>
        public int RunHistory_TP_Id
        {
            get
            {
                return _RunHistory_TP_Id;
            }
            set
            {
                _RunHistory_TP_Id = value;

            }
        }
    }
}
