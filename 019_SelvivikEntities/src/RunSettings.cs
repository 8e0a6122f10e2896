namespace Selvivik.Entities
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using Selvivik.Common.Helper;

    /// <summary>
    /// Class used in binding the selected columns in a GUI in data validator.
    /// </summary>
    public class RunSettings : SelvivikViewModelBase
    {
        /// <summary>
        /// Per-column settings for a compare run: whether it is shown, joined on, a key, numeric,
        /// and how much difference is tolerated.
        /// </summary>
        private int _Id;

        public int Id
        {
            get { return _Id; }
            set { _Id = value; OnPropertyChanged(() => Id); }
        }

        private bool _Is_Mapped = true;

        /// <summary>
        /// If True, Column gets selected in main run settings window
        /// </summary>
        public bool Is_Mapped
        {
            get { return _Is_Mapped; }
            set { _Is_Mapped = value; OnPropertyChanged(() => Is_Mapped); }
        }

        private bool _Is_Joined;

        /// <summary>
        /// If True, Column gets selected in Join column selection window
        /// </summary>
        public bool Is_Joined
        {
            get { return _Is_Joined; }
            set { _Is_Joined = value; OnPropertyChanged(() => Is_Joined); }
        }

        private bool _Is_Primary;

        /// <summary>
        /// If True, Column has been marked as Primary
        /// </summary>
        public bool Is_Primary
        {
            get { return _Is_Primary; }
            set { _Is_Primary = value; OnPropertyChanged(() => Is_Primary); }
        }

        private bool _Is_Integer;

        /// <summary>
        /// If True, then the column is a numeric column
        /// </summary>
        public bool Is_Integer
        {
            get { return _Is_Integer; }
            set { _Is_Integer = value; OnPropertyChanged(() => Is_Integer); }
        }

        private string _specialisedColumnName = string.Empty;

        /// <summary>
        /// In case of BI Migration operator, whole table is being compared. For each column some additional manipulation such convert to upper case etc needs to happen.
        /// This is the property to hold the manipulated text.
        /// </summary>
        public string SpecialisedColumnName
        {
            // Until something else is set, this follows Column_Name; setting it back to null or
            // empty makes it follow the name again.
            get
            {
                if (string.IsNullOrEmpty(_specialisedColumnName))
                {
                    _specialisedColumnName = Column_Name;
                }
                return _specialisedColumnName;
            }
            set { _specialisedColumnName = value; OnPropertyChanged(() => SpecialisedColumnName); }
        }

        private string _Column_Name = string.Empty;
        public string Column_Name
        {
            get { return _Column_Name; }
            set { _Column_Name = value; OnPropertyChanged(() => Column_Name); }
        }

        private string _description = string.Empty;
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged(() => Description); }
        }

        /// <summary>
        /// Whole percent only; for example 5 means a 5 percent difference is allowed.
        /// </summary>
        private int _Var_percentage;
        public int Var_Percentage
        {
            get { return _Var_percentage; }
            set { _Var_percentage = value; OnPropertyChanged(() => Var_Percentage); }
        }

        /// <summary>
        /// SpecialisedColumnName is not copied, so the clone's value falls back to Column_Name.
        /// </summary>
        public RunSettings Clone()
        {
            return new RunSettings()
            {
                Id = Id,
                Is_Mapped = Is_Mapped,
                Is_Joined = Is_Joined,
                Is_Integer = Is_Integer,
                Is_Primary = Is_Primary,
                Column_Name = Column_Name,
                Description = Description,
                Var_Percentage = Var_Percentage
            };
        }
    }

    public class RunSettingsCollection : ObservableCollection<RunSettings>
    {
        public RunSettingsCollection()
        {
        }

        /// <summary>
        /// Items are added in the order the ordered sequence gives them.
        /// </summary>
        public RunSettingsCollection(System.Linq.IOrderedEnumerable<RunSettings> enumerable)
        {
            foreach (RunSettings item in enumerable)
            {
                Add(item);
            }
        }
    }
}
