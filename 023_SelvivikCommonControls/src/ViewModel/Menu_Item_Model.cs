/*
 * Holds one menu entry's title, text, icon glyph and checked flag; only Title raises a change
 * notification, so later changes to the other three are not announced to bindings.
 */
using Selvivik.Entities;
using System;

namespace Selvivik.CommonControls.ViewModel
{
    public class Menu_Item_Model : SelvivikViewModelBase
    {
        public string _Title;
        public string Title
        {
            get
            {
                return _Title;
            }
            set
            {
                _Title = value;
                OnPropertyChanged(() => Title);
            }

        }

        public string Text { get; set; }
        public String IconGlyph { get; set; }
        public bool IsChecked { get; set; }

    }
}
