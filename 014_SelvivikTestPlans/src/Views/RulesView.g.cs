#pragma warning disable 1591

namespace Selvivik.TestPlans.Views {
    
    
    /// <summary>
    /// RulesView
    /// </summary>
    public partial class RulesView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        
        #line default
        #line hidden
        
        
        #line 5 "..\..\..\Views\RulesView.xaml"
        internal Telerik.Windows.Controls.RadGridView grd_src_views;
        
        #line default
        #line hidden
        
        
        #line 120 "..\..\..\Views\RulesView.xaml"
        internal System.Windows.Controls.HeaderedContentControl RTabControl;
        
        #line default
        #line hidden
        
        
        #line 122 "..\..\..\Views\RulesView.xaml"
        internal Telerik.Windows.Controls.RadTabControl Tabcontrol;
        
        #line default
        #line hidden
        
        
        #line 145 "..\..\..\Views\RulesView.xaml"
        internal Telerik.Windows.Controls.RadButton capture_img;
        
        #line default
        #line hidden
        
        
        #line 149 "..\..\..\Views\RulesView.xaml"
        internal Telerik.Windows.Controls.RadGridView Gridctrl;
        
        #line default
        #line hidden
        
        
        #line 164 "..\..\..\Views\RulesView.xaml"
        internal Telerik.Windows.Controls.RadGridView grd_src_columns;
        
        #line default
        #line hidden
        
        
        #line 181 "..\..\..\Views\RulesView.xaml"
        internal System.Windows.Controls.TextBox tBlock1;
        
        #line default
        #line hidden
        
        
        #line 182 "..\..\..\Views\RulesView.xaml"
        internal Selvivik.CommonControls.ViewModel.MvvmTextEditor txtSource;
        
        #line default
        #line hidden
        
        
        #line 186 "..\..\..\Views\RulesView.xaml"
        internal Telerik.Windows.Controls.RadButton Test;
        
        #line default
        #line hidden
        
        
        #line 188 "..\..\..\Views\RulesView.xaml"
        internal Telerik.Windows.Controls.RadButton Save_btn;
        
        #line default
        #line hidden
        
        
        #line 189 "..\..\..\Views\RulesView.xaml"
        internal Telerik.Windows.Controls.RadButton Cancel_btn;
        
        #line default
        #line hidden
        
        
        #line 214 "..\..\..\Views\RulesView.xaml"
        internal Telerik.Windows.Controls.RadGridView results;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Selvivik.TestPlans.BICrossEnvironment;component/views/rulesview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\Views\RulesView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 2:
            this.grd_src_views = ((Telerik.Windows.Controls.RadGridView)(target));
            
            #line 12 "..\..\..\Views\RulesView.xaml"
            this.grd_src_views.RowLoaded += new System.EventHandler<Telerik.Windows.Controls.GridView.RowLoadedEventArgs>(this.grd_src_views_RowLoaded);
            
            #line default
            #line hidden
            return;
            case 3:
            this.RTabControl = ((System.Windows.Controls.HeaderedContentControl)(target));
            return;
            case 4:
            this.Tabcontrol = ((Telerik.Windows.Controls.RadTabControl)(target));
            
            #line 123 "..\..\..\Views\RulesView.xaml"
            this.Tabcontrol.SelectionChanged += new Telerik.Windows.Controls.RadSelectionChangedEventHandler(this.radTabControl_SelectionChanged);
            
            #line default
            #line hidden
            return;
            case 5:
            
            #line 142 "..\..\..\Views\RulesView.xaml"
            ((Telerik.Windows.Controls.RadButton)(target)).Click += new System.Windows.RoutedEventHandler(this.RadButton_Click_1);
            
            #line default
            #line hidden
            return;
            case 6:
            
            #line 150 "..\..\..\Views\RulesView.xaml"
            ((Telerik.Windows.Controls.RadGridView)(target)).DataLoading += new System.EventHandler<Telerik.Windows.Controls.GridView.GridViewDataLoadingEventArgs>(this.grid_Details_DataLoading);
            
            #line default
            #line hidden
            
            #line 150 "..\..\..\Views\RulesView.xaml"
            ((Telerik.Windows.Controls.RadGridView)(target)).AutoGeneratingColumn += new System.EventHandler<Telerik.Windows.Controls.GridViewAutoGeneratingColumnEventArgs>(this.RadGridView_AutoGeneratingColumn);
            
            #line default
            #line hidden
            return;
            case 7:
            this.capture_img = ((Telerik.Windows.Controls.RadButton)(target));
            return;
            case 8:
            this.Gridctrl = ((Telerik.Windows.Controls.RadGridView)(target));
            return;
            case 9:
            
            #line 156 "..\..\..\Views\RulesView.xaml"
            ((System.Windows.Controls.CheckBox)(target)).Checked += new System.Windows.RoutedEventHandler(this.CheckBox_Checked);
            
            #line default
            #line hidden
            
            #line 156 "..\..\..\Views\RulesView.xaml"
            ((System.Windows.Controls.CheckBox)(target)).Unchecked += new System.Windows.RoutedEventHandler(this.CheckBox_Checked);
            
            #line default
            #line hidden
            return;
            case 12:
            this.grd_src_columns = ((Telerik.Windows.Controls.RadGridView)(target));
            return;
            case 13:
            this.tBlock1 = ((System.Windows.Controls.TextBox)(target));
            return;
            case 14:
            this.txtSource = ((Selvivik.CommonControls.ViewModel.MvvmTextEditor)(target));
            
            #line 183 "..\..\..\Views\RulesView.xaml"
            ((ICSharpCode.AvalonEdit.TextEditor)(target)).TextChanged += new System.EventHandler(this.txtSource_TextChanged);
            
            #line default
            #line hidden
            return;
            case 15:
            this.Test = ((Telerik.Windows.Controls.RadButton)(target));
            
            #line 186 "..\..\..\Views\RulesView.xaml"
            this.Test.Click += new System.Windows.RoutedEventHandler(this.Test_Click);
            
            #line default
            #line hidden
            return;
            case 16:
            this.Save_btn = ((Telerik.Windows.Controls.RadButton)(target));
            
            #line 188 "..\..\..\Views\RulesView.xaml"
            this.Save_btn.Click += new System.Windows.RoutedEventHandler(this.btn_Rule_Save_Click);
            
            #line default
            #line hidden
            return;
            case 17:
            this.Cancel_btn = ((Telerik.Windows.Controls.RadButton)(target));
            
            #line 189 "..\..\..\Views\RulesView.xaml"
            this.Cancel_btn.Click += new System.Windows.RoutedEventHandler(this.btn_cancel_click);
            
            #line default
            #line hidden
            return;
            case 18:
            this.results = ((Telerik.Windows.Controls.RadGridView)(target));
            return;
            }
            this._contentLoaded = true;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            
            #line 54 "..\..\..\Views\RulesView.xaml"
            ((Telerik.Windows.Controls.RadButton)(target)).Click += new System.Windows.RoutedEventHandler(this.RadButton_Click);
            
            #line default
            #line hidden
            break;
            case 10:
            
            #line 90 "..\..\..\Views\RulesView.xaml"
            ((Telerik.Windows.Controls.RadButton)(target)).Click += new System.Windows.RoutedEventHandler(this.Report_Name_Edit_Click);
            
            #line default
            #line hidden
            break;
            case 11:
            
            #line 97 "..\..\..\Views\RulesView.xaml"
            ((Telerik.Windows.Controls.RadButton)(target)).Click += new System.Windows.RoutedEventHandler(this.Report_Name_Delete_Click);
            
            #line default
            #line hidden
            break;
            }
        }
    }
}

#pragma warning restore 1591
