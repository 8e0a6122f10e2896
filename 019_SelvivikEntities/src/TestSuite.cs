/*
 * Holds a test suite's state for data binding: who created and last updated it and when, counts of
 * workbooks, views, data sources, columns, rules and tests with a parallel set of New_ counts,
 * four child collections and a latest-run object. It inherits TestPlan, and each setter stores its
 * field and then raises a change notification through OnPropertyChanged with a lambda naming the
 * property. The owner string getters and the collection and run getters never return null: they
 * substitute an empty string or create an empty object on first read. Clone copies the whole
 * object graph by an XML round trip.
 */
using Selvivik.Common.Helper;
using System;
using System.Xml.Serialization;

namespace Selvivik.Entities
{
    public class TestSuite : TestPlan
    {
        #region Fields
        private string _owner_Created;
        private string _owner_updated;
        private DateTime? _TS_createdDate;
        private DateTime? _ts_modifiedDate;
        /// <summary>
        /// The New_ counters and the plain counters are independent fields; nothing in this class
        /// derives one from the other or keeps them in step.
        /// </summary>
        private int _new_workbookcount;
        private int _new_viewCount;
        private int _New_DSCount;
        private int _New_ColumnCount;
        private int _workbookcount;
        private int _viewCount;
        private int _RuleCount;
        private int _DSCount;
        private int _ColumnCount;
        private int _testsCount;

        /// <summary>
        /// These start null and are created lazily by their property getters, so reading a property
        /// is enough to allocate them.
        /// </summary>
        private TestSuiteObjectsCollection _Ts_Obj_Collection;
        private TestSuiteObjectsCollection _Ts_Tests_Collection;
        private RuleItemCollection _Ts_Rules_Collection;
        private TestSuiteMetadataCollection _Ts_Metadata_Collection;
        /// <summary>
        /// Exposed through the Fresh_Changes property, not through a property named after the
        /// field.
        /// </summary>
        private TestSuiteRun _LatestRun;
        private bool _runTestplans;

        #endregion
        #region properties
        /// <summary>
        /// The getter writes string.Empty back into the field when it is null or empty, so after a
        /// null set the value reads as empty; the setter raises a notification even when the value
        /// has not changed.
        /// </summary>
        public string Owner_Created
        {
            get
            {
                if (string.IsNullOrEmpty(_owner_Created))
                    _owner_Created = string.Empty;
                return _owner_Created;
            }
            set
            {
                _owner_Created = value;
                OnPropertyChanged(() => Owner_Created);
            }
        }
        public string Owner_updated
        {
            get
            {
                if (string.IsNullOrEmpty(_owner_updated))
                    _owner_updated = string.Empty;
                return _owner_updated;
            }
            set
            {
                _owner_updated = value;
                OnPropertyChanged(() => Owner_updated);
            }
        }
        /// <summary>
        /// Unlike the string getters, the date getters pass null through unchanged.
        /// </summary>
        public DateTime? TS_CreatedDate
        {
            get { return _TS_createdDate; }
            set
            {
                _TS_createdDate = value;
                OnPropertyChanged(() => TS_CreatedDate);
            }
        }
        public DateTime? TS_ModifiedDate
        {
            get { return _ts_modifiedDate; }
            set
            {
                _ts_modifiedDate = value;
                OnPropertyChanged(() => TS_ModifiedDate);
            }
        }
        /// <summary>
        /// Each counter is a plain int with no range check, so a negative value is stored and
        /// reported as given.
        /// </summary>
        public int New_WorkbookCount
        {
            get { return _new_workbookcount; }
            set
            {
                _new_workbookcount = value;
                OnPropertyChanged(() => New_WorkbookCount);
            }
        }
        public int New_ViewCount
        {
            get { return _new_viewCount; }
            set
            {
                _new_viewCount = value;
                OnPropertyChanged(() => New_ViewCount);
            }
        }
        public int New_DSCount
        {
            get { return _New_DSCount; }
            set
            {
                _New_DSCount = value;
                OnPropertyChanged(() => New_DSCount);
            }
        }

        public int New_ColumnCount
        {
            get { return _New_ColumnCount; }
            set
            {
                _New_ColumnCount = value;
                OnPropertyChanged(() => New_ColumnCount);
            }
        }
        public int WorkbookCount
        {
            get { return _workbookcount; }
            set
            {
                _workbookcount = value;
                OnPropertyChanged(() => WorkbookCount);
            }
        }
        public int ViewCount
        {
            get { return _viewCount; }
            set
            {
                _viewCount = value;
                OnPropertyChanged(() => ViewCount);
            }
        }
        public int RuleCount
        {
            get { return _RuleCount; }
            set
            {
                _RuleCount = value;
                OnPropertyChanged(() => RuleCount);
            }
        }
        public int DSCount
        {
            get { return _DSCount; }
            set
            {
                _DSCount = value;
                OnPropertyChanged(() => DSCount);
            }
        }
        public int ColumnCount
        {
            get { return _ColumnCount; }
            set
            {
                _ColumnCount = value;
                OnPropertyChanged(() => ColumnCount);
            }
        }
        public int TestsCount
        {
            get { return _testsCount; }
            set
            {
                _testsCount = value;
                OnPropertyChanged(() => TestsCount);
            }
        }
        /// <summary>
        /// The first read creates and keeps an empty collection, so callers can Add without a null
        /// check; setting null makes the next read create a new empty one, and that creation raises
        /// no change notification.
        /// </summary>
        public TestSuiteObjectsCollection Ts_Obj_collection
        {
            get
            {
                if (_Ts_Obj_Collection == null)
                    _Ts_Obj_Collection = new TestSuiteObjectsCollection();
                return _Ts_Obj_Collection;

            }
            set
            {
                _Ts_Obj_Collection = value;
                OnPropertyChanged(() => Ts_Obj_collection);
            }
        }
        /// <summary>
        /// Same lazy creation as Ts_Obj_collection, but a separate instance, so items added here do
        /// not appear there.
        /// </summary>
        public TestSuiteObjectsCollection Ts_Tests_collection
        {
            get
            {
                if (_Ts_Tests_Collection == null)
                    _Ts_Tests_Collection = new TestSuiteObjectsCollection();
                return _Ts_Tests_Collection;

            }
            set
            {
                _Ts_Tests_Collection = value;
                OnPropertyChanged(() => Ts_Tests_collection);
            }
        }
        /// <summary>
        /// Lazily created empty RuleItemCollection on first read; RuleCount is not updated when
        /// items are added.
        /// </summary>
        public RuleItemCollection Ts_Rules_Collection
        {
            get
            {
                if (_Ts_Rules_Collection == null)
                    _Ts_Rules_Collection = new RuleItemCollection();
                return _Ts_Rules_Collection;

            }
            set
            {
                _Ts_Rules_Collection = value;
                OnPropertyChanged(() => Ts_Rules_Collection);
            }
        }
        /// <summary>
        /// Lazily created on first read; holds TestSuiteMetadata rows for this suite.
        /// </summary>
        public TestSuiteMetadataCollection Ts_Metadata_Collection
        {
            get
            {
                if (_Ts_Metadata_Collection == null)
                    _Ts_Metadata_Collection = new TestSuiteMetadataCollection();
                return _Ts_Metadata_Collection;

            }
            set
            {
                _Ts_Metadata_Collection = value;
                OnPropertyChanged(() => Ts_Metadata_Collection);
            }
        }
        /// <summary>
        /// Reads and writes _LatestRun; the first read creates an empty TestSuiteRun, so binding to
        /// its members never meets a null parent.
        /// </summary>
        public TestSuiteRun Fresh_Changes
        {
            get
            {
                if (_LatestRun == null)
                    _LatestRun = new TestSuiteRun();
                return _LatestRun;
            }
            set
            {
                _LatestRun = value;
                OnPropertyChanged(() => Fresh_Changes);
            }
        }
        /// <summary>
        /// Plain flag with a change notification; nothing in this class reads it.
        /// </summary>
        public bool RunTestPlans
        {
            get { return _runTestplans; }
            set
            {
                _runTestplans = value;
                OnPropertyChanged(() => RunTestPlans);
            }
        }
        #endregion

        #region Methods 
        /// <summary>
        /// Serializes this suite to XML and deserializes a new TestSuite from the text, so the copy
        /// shares no objects with the original and members the XML does not carry come back at
        /// their defaults.
        /// </summary>
        public TestSuite Clone()
        {
            var objectXml = XmlHelper.Serialize(this);
            TestSuite cloneTestSuite = XmlHelper.Deserialize<TestSuite>(objectXml);
            return cloneTestSuite;
        }
        #endregion
        #region Constructor
        /// <summary>
        /// Leaves every field at its default; the collections and run are filled lazily when first
        /// read.
        /// </summary>
        public TestSuite()
        {

        }

        #endregion

    }
}
