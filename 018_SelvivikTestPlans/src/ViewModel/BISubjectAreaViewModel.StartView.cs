/*
 * Supplies the start screen's bindings: a list of test types kept in step with the settings'
 * comma-separated SubjectAreaTestType_Selected, the wizard's page index with change notification,
 * and a command that raises an add-connection event for a database or a BI connection. The list
 * and the command are made on first read and reused after that.
 */
using System;
using System.Linq;
using Selvivik.Common.Events;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.Entities;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BISubjectAreaViewModel
    {
        private int _radwizard_selectedpageindex;
        private Telerik.Windows.Controls.DelegateCommand _addConnectionCommand;
        private SubjectAreaTestTypeCollection _subjectAreaTestType_Collection;

        /// <summary>
        /// The test types of the start screen's settings: the names of the ticked ones, joined by
        /// ",", are the settings' SubjectAreaTestType_Selected, from which the Run step builds its
        /// queries (none stored: every type).
        /// </summary>
        public SubjectAreaTestTypeCollection SubjectAreaTestType_Collection
        {
            get
            {
                // The list is built only once, so the handlers below are attached to each type a
                // single time.
                if (_subjectAreaTestType_Collection == null)
                {
                    // RemoveEmptyEntries turns an empty setting into an empty array and drops
                    // stray commas, so ",A," gives just "A".
                    string[] selected = Settings.SubjectAreaTestType_Selected.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    _subjectAreaTestType_Collection = new SubjectAreaTestTypeCollection();
                    foreach (SubjectAreaTestType type in _subjectAreaTestType_Collection)
                    {
                        // When nothing is stored, every type starts ticked. Otherwise a type is
                        // ticked only when its SubjectArea_type text is in the stored list.
                        type.Is_Selected = selected.Length == 0 || selected.Contains(type.SubjectArea_type.ToString());
                        // A change to any property of any type rewrites the whole setting from the
                        // ticked types, in collection order.
                        type.PropertyChanged += (sender, e) => Settings.SubjectAreaTestType_Selected = string.Join(",",
                            _subjectAreaTestType_Collection.Where(r => r.Is_Selected).Select(r => r.SubjectArea_type.ToString()));
                    }
                }
                return _subjectAreaTestType_Collection;
            }
        }

        /// <summary>
        /// The page index of the start screen's wizard.
        /// </summary>
        public int Radwizard_selectedpageindex
        {
            get { return _radwizard_selectedpageindex; }
            set
            {
                _radwizard_selectedpageindex = value;
                OnPropertyChanged(() => Radwizard_selectedpageindex);
            }
        }

        /// <summary>
        /// Adds a BI ("BI") or a database ("DB") connection from the start screen's menu.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand AddConnectionCommand
        {
            get
            {
                if (_addConnectionCommand == null)
                {
                    _addConnectionCommand = new Telerik.Windows.Controls.DelegateCommand(AddConnectionAction);
                }
                return _addConnectionCommand;
            }
        }

        private void AddConnectionAction(object obj)
        {
            // The text is compared in upper case, so "db" also adds a database connection. Null
            // and every other value take the BI branch.
            if (obj != null && obj.ToString().ToUpper() == "DB")
            {
                DBModel model = new DBModel() { Name = "DB Connections", Repository = Selvivik.Data.TreeModelData.Instance.SelectedRepository };
                EventsHandler.RaiseOnDBAdd(model, new CommonEventArgs { Data = true, Tag = "AddDBConnection" });
            }
            else
            {
                // The event is raised on the first BI connection of the tree. With none loaded,
                // the command does nothing.
                BIModel model = Selvivik.Data.TreeModelData.Instance.Collection.FirstOrDefault();
                if (model != null)
                {
                    EventsHandler.RaiseOnAdd(model, new CommonEventArgs { Data = true, Tag = "AddBIConnection" });
                }
            }
        }
    }
}
