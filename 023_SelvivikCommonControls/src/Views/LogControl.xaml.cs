/*
 * A user control whose panel state lives in two bool dependency properties. Display starts false
 * and is flipped by Toggle. Property-change notification is raised through the PropertyChanged
 * event.
 */
using System;
using Microsoft.Expression.Interactivity.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;

namespace Selvivik.CommonControls.Views
{
	/// <summary>
	/// Interaction logic for LogControl.xaml
	/// </summary>
	public partial class LogControl : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        public static readonly DependencyProperty DisplayProperty =
            DependencyProperty.Register("Display", typeof(bool), typeof(LogControl), new PropertyMetadata(false));

        /// <summary>
        /// No metadata is given, so the default is false, the default for bool.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register("IsVisible", typeof(bool), typeof(LogControl));

        public bool Display
        {
            get { return (bool)GetValue(DisplayProperty); }
            set { SetValue(DisplayProperty, value); }
        }

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        protected void OnIsVisiblePropertyChanged(EventArgs e)
        {
            RaisePropertyChanged("IsVisible");
        }

        public void RaisePropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string property)
        {
            // Copying the delegate to a local first means an unsubscribe between the null check
            // and the call cannot leave it null.
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }

        public LogControl()
        {
            InitializeComponent();
        }

        public void Toggle()
        {
            Display = !Display;
        }
    }
}
