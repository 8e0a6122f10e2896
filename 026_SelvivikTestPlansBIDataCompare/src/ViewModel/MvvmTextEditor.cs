/*
 * Wraps the AvalonEdit editor so its text can be bound through a dependency property registered as
 * ScriptText, which binds two-way by default. Typing runs OnTextChanged, which raises
 * PropertyChanged and pushes the text into that property. New bound values come back through the
 * registration callback, which dispatches the copy into the editor.
 */
using ICSharpCode.AvalonEdit;
using Selvivik.Common.Behaviors;
using System;
using System.Windows;
using System.ComponentModel;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public class MvvmTextEditor : TextEditor, INotifyPropertyChanged
    {

        #region PropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;


        protected void OnPropertyChanged( string property)
        {
            var handler = PropertyChanged;
            if (handler != null) handler( this, new PropertyChangedEventArgs(property));
        }

        private void BrowseCommandAction(object param)
        {
           
        }
        #endregion

        public string ScriptText
        {
            get { return Text; }
            set { Text = value;  RaisePropertyChanged("Text"); }
        }
        /// <summary>
        /// A value reaches the editor only when it is not empty and differs after both sides are
        /// trimmed. Binding "abc " while the editor shows "abc" changes nothing, and an empty
        /// string never clears the editor. A null new value makes ToString throw, and the inner
        /// catch absorbs it.
        /// </summary>
        public static DependencyProperty TextProperty = DependencyProperty.Register("ScriptText", typeof(string),
            typeof(MvvmTextEditor), new FrameworkPropertyMetadata(new PropertyChangedCallback((obj, args) =>

    {
        try
        {

            var textEditor = (MvvmTextEditor)obj;

            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                try
                {
                    if (!String.IsNullOrEmpty(args.NewValue.ToString()) && args.NewValue.ToString().Trim() != textEditor.Text.Trim())
                    {
                        textEditor.Text = (string)args.NewValue;

                    }
                }
                catch { }
            });



        }
        catch (Exception)
        {

        }
    })) { BindsTwoWayByDefault = true });
       
       protected override void OnTextChanged(EventArgs e)
        {
            try
            {
                RaisePropertyChanged("Text");
                // Writing the current Text back re-enters the callback, where the trimmed
                // comparison finds the two equal and skips the assignment.
                SetCurrentValue(TextProperty, Text);
                base.OnTextChanged(e);
            }

            catch { }
        }
        public void RaisePropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
            
        }
        
    }

    

}
