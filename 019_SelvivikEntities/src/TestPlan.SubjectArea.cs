using Selvivik.CommonControls.Model.SubjectArea;

namespace Selvivik.Entities
{
    public partial class TestPlan
    {
        private int _subjectArea_DataSourceId;
        private int _subjectArea_SchemaId;
        private bool _is_SubjectArea_Changed;
        private bool _is_EditItemSelected;
        private SubjectAreaItemCollection _subjectArea_TestCases;
        private SubjectAreaItemCollection _subjectArea_Collection;

        /// <summary>
        /// The data source a subject-area plan is bound to; 0 while unbound.
        /// </summary>
        public int SubjectArea_DataSourceId
        {
            get { return _subjectArea_DataSourceId; }
            set
            {
                _subjectArea_DataSourceId = value;
                OnPropertyChanged(() => SubjectArea_DataSourceId);
            }
        }

        /// <summary>
        /// The schema a subject-area plan is bound to; 0 while unbound.
        /// </summary>
        public int SubjectArea_SchemaId
        {
            get { return _subjectArea_SchemaId; }
            set
            {
                _subjectArea_SchemaId = value;
                OnPropertyChanged(() => SubjectArea_SchemaId);
            }
        }

        /// <summary>
        /// True once the plan's subject-area selection changed and the stored one must be replaced.
        /// </summary>
        public bool Is_SubjectArea_Changed
        {
            get { return _is_SubjectArea_Changed; }
            set
            {
                _is_SubjectArea_Changed = value;
                OnPropertyChanged(() => Is_SubjectArea_Changed);
            }
        }

        /// <summary>
        /// True while the plan is opened for editing an item.
        /// </summary>
        public bool Is_EditItemSelected
        {
            get { return _is_EditItemSelected; }
            set
            {
                _is_EditItemSelected = value;
                OnPropertyChanged(() => Is_EditItemSelected);
            }
        }

        /// <summary>
        /// The plan's stored subject-area test cases.
        /// </summary>
        public SubjectAreaItemCollection SubjectArea_TestCases
        {
            get { return _subjectArea_TestCases; }
            set
            {
                _subjectArea_TestCases = value;
                OnPropertyChanged(() => SubjectArea_TestCases);
            }
        }

        /// <summary>
        /// The plan's selected subject-area tables.
        /// </summary>
        public SubjectAreaItemCollection SubjectArea_Collection
        {
            get { return _subjectArea_Collection ?? (_subjectArea_Collection = new SubjectAreaItemCollection()); }
            set
            {
                _subjectArea_Collection = value;
                OnPropertyChanged(() => SubjectArea_Collection);
            }
        }
    }
}
