/*
 * Holds one chart point for the physical query views: an id, a status, two names, a timestamp, a
 * count, a numeric value and a WPF brush. Every setter stores its field and then raises a
 * property-change notification through the base view model, so bound controls refresh whenever any
 * value changes.
 */
using System;
using System.Windows.Media;
using static Selvivik.Entities.SelvivikViewModelBase;

namespace Selvivik.CommonControls.Model.PhysicalQuery
{
    public class ChartModel : Selvivik.Entities.SelvivikViewModelBase
    {
        #region member fields
        

        private int _id;

        private EStatus _status;

        private string _name;

        private string _Display_name;

        private DateTime _time;

        private int _count;

        private double _value;

        private Brush _color;
        #endregion
        #region Public properties
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                OnPropertyChanged(() => this.Id);
            }
        }
        public EStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
                OnPropertyChanged(() => this.Status);
            }
        }

        /// <summary>
        /// A null or empty field is replaced with string.Empty and kept, so bindings never receive
        /// null. This step does not go through the setter, so it raises no change notification.
        /// </summary>
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(_name))
                {
                    _name = string.Empty;
                }
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged(() => this.Name);
            }
        }

        /// <summary>
        /// Follows the same rule as Name: a null assigned through the setter is reported as a
        /// change but reads back as an empty string.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (string.IsNullOrEmpty(_Display_name))
                {
                    _Display_name = string.Empty;
                }
                return _Display_name;
            }
            set
            {
                _Display_name = value;
                OnPropertyChanged(() => this.DisplayName);
            }
        }

        /// <summary>
        /// Time stays DateTime.MinValue until it is set, and ChartModelCollection sorts on this
        /// value.
        /// </summary>
        public DateTime Time
        {
            get
            {
                return _time;
            }
            set
            {
                _time = value;
                OnPropertyChanged(() => this.Time);
            }
        }

        public int Count
        {
            get
            {
                return _count;
            }
            set
            {
                _count = value;
                OnPropertyChanged(() => this.Count);
            }
        }

        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                OnPropertyChanged(() => this.Value);
            }
        }

        /// <summary>
        /// Color stays null until it is set, because no default brush is assigned.
        /// </summary>
        public Brush Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
                OnPropertyChanged(() => this.Color);
            }
        }

        #endregion
        #region constructors 

        #endregion

    }
}
