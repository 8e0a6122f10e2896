/*
 * Holds one menu entry's display data: title, text, icon glyph, checked state and a parameter
 * collection that the getter creates on first read.
 */
using Selvivik.Entities;

namespace Selvivik.CommonControls.ViewModel
{
    public class Menu_Model : SelvivikViewModelBase
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string IconGlyph { get; set; }
        public bool IsChecked { get; set; }
        private ParametersCollection _parameters;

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
            // Only replacing Parameters raises a change notification; the four plain properties
            // above do not.
            set { _parameters = value; OnPropertyChanged(() => Parameters); }
        }
    }
}
