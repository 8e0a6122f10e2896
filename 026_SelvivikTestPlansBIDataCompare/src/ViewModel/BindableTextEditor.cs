/*
 * Exposes the AvalonEdit editor's text as a bindable dependency property named Text and keeps the
 * two in step both ways. Edits made in the editor flow through OnTextChanged into TextProperty.
 * Values set through the property flow back through its change callback, which skips values
 * already shown so the two paths do not loop.
 */
using System.Windows;
using ICSharpCode.AvalonEdit;
using System.ComponentModel;
using Selvivik.Common.Behaviors;
using System;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public class BindableTextEditor : TextEditor, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public new string Text
        {
            get {

                return base.Text;
            }
            set {
                base.Text = value;
                RaisePropertyChanged("Text");
            }
        }

        /// <summary>
        /// Bound values arrive here. The equality check stops the echo when OnTextChanged itself
        /// wrote the value. Errors from the cast or the assignment are swallowed.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string),
            typeof(BindableTextEditor), new PropertyMetadata(new PropertyChangedCallback((obj, args) =>

    {
        try { 

            var textEditor = (BindableTextEditor)obj;
            if (textEditor.Text == (string)args.NewValue) return;

            ApplicationDispatcher.Instance.Dispatch(() => {
                try
                {


                    // Every new value that differs from the current text is copied, empty included.
                    textEditor.Text = (string)args.NewValue;

                }
                catch { }
            });



    }
        catch (Exception)
        {

        }
    })));
        protected override void OnTextChanged(EventArgs e)
        {
            // SetCurrentValue, unlike SetValue, updates the property without replacing a binding
            // set on it, so the bound source keeps receiving the editor's edits.
            SetCurrentValue(TextProperty, base.Text);
            RaisePropertyChanged("Text");
            base.OnTextChanged(e);
        }
        public void RaisePropertyChanged(String property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
