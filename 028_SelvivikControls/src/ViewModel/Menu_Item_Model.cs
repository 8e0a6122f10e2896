/*
 * Holds view-model data for one menu entry: its title, text, icon glyph and checked flag, plus a
 * parameter collection created on first read.
 */
using Selvivik.Entities;
using System.Linq.Expressions;

namespace Selvivik.Controls.ViewModel
{
    public class Menu_Item_Model : SelvivikViewModelBase
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string IconGlyph { get; set; }
        public bool IsChecked { get; set; }

        private ParametersCollection _parameters;
        /// <summary>
        /// Never returns null, because the getter creates an empty collection when none is set;
        /// only the setter raises a change notification.
        /// </summary>
        public ParametersCollection Parameters
        {
            get
            {
                if (_parameters == null)
                {
                    _parameters = new ParametersCollection();
                }

                return _parameters;
            }
            set
            {
                _parameters = value;
                OnPropertyChanged(() => Parameters);
            }
        }


    }
}
