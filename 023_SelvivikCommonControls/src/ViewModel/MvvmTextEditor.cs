/*
 * Extends the AvalonEdit editor with a bindable string so a view model can two-way bind the
 * editor's text. Typed edits flow out through OnTextChanged into the dependency property, and
 * values from a binding flow back through the property-changed callback, which writes Text only
 * when it differs.
 */
using ICSharpCode.AvalonEdit;
using System;
using System.ComponentModel;
using System.Windows;

namespace Selvivik.CommonControls.ViewModel
{
    public class MvvmTextEditor : TextEditor, INotifyPropertyChanged
    {
        /// <summary>
        /// Registered under the name ScriptText and two-way by default, so a plain binding on
        /// ScriptText writes user edits back to its source.
        /// </summary>
        public static DependencyProperty TextProperty =

        DependencyProperty.Register("ScriptText", typeof(string), typeof(MvvmTextEditor),

            new FrameworkPropertyMetadata((obj, args) =>

            {

                try

                {

                    MvvmTextEditor target = (MvvmTextEditor)obj;

                    // The equality check breaks the round trip: OnTextChanged pushes the editor's
                    // text back into this property, and without the check the callback would
                    // reassign Text with an equal string.
                    if (!((string)args.NewValue).Equals(target.Text))

                        target.Text = (string)args.NewValue;                                     

                }

                catch (Exception) { }

            })

            { BindsTwoWayByDefault = true }
        );
        public string ScriptText
        {
            get { return base.Text; }
            set {
                base.Text = value;
                RaisePropertyChanged("Text");
            }
        }
        protected override void OnTextChanged(EventArgs e)
        {
            // SetCurrentValue changes the value without replacing the binding, so the edit reaches
            // the source instead of cutting the binding off.
            SetCurrentValue(TextProperty, base.Text);
            RaisePropertyChanged("Text");
            base.OnTextChanged(e);
        }

        public void RaisePropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }

        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion

        private void BrowseCommandAction(object param)
        {
        }
    }
}
