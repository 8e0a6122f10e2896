#pragma warning disable 1591
namespace Selvivik.TestPlans {
    
    
    /// <summary>
    /// BICrossEnvironmentView
    /// </summary>
    public partial class BICrossEnvironmentView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        #line default
        #line hidden
        
        
        #line 27 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal System.Windows.VisualStateGroup VisualStateGroup;
        
        #line default
        #line hidden
        
        
        #line 28 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal System.Windows.VisualState ExpandOptionsState;
        
        #line default
        #line hidden
        
        
        #line 29 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal System.Windows.VisualState HideOptions;
        
        #line default
        #line hidden
        
        
        #line 74 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal System.Windows.VisualStateGroup VisualStateGroupNotify;
        
        #line default
        #line hidden
        
        
        #line 75 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal System.Windows.VisualState ExpandOptionsStateNotify;
        
        #line default
        #line hidden
        
        
        #line 76 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal System.Windows.VisualState HideOptionsNotify;
        
        #line default
        #line hidden
        
        
        #line 119 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal System.Windows.VisualStateGroup VisualStateGroupSchedule;
        
        #line default
        #line hidden
        
        
        #line 120 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal System.Windows.VisualState ExpandOptionsStateSchedule;
        
        #line default
        #line hidden
        
        
        #line 122 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal System.Windows.VisualState HideOptionsSchedule;
        
        #line default
        #line hidden
        
        
        #line 193 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal System.Windows.VisualStateGroup LogUiVisualStateGroup;
        
        #line default
        #line hidden
        
        
        #line 194 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal System.Windows.VisualState ExpandOptionsStateLogUi;
        
        #line default
        #line hidden
        
        
        #line 195 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal System.Windows.VisualState HideOptionsLogUi;
        
        #line default
        #line hidden
        
        
        #line 274 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal Telerik.Windows.Controls.RadToggleButton radToggleButtonNotify;
        
        #line default
        #line hidden
        
        
        #line 279 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal Microsoft.Expression.Interactivity.Core.GoToStateAction ShowOptionsActionNotify;
        
        #line default
        #line hidden
        
        
        #line 280 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal Microsoft.Expression.Interactivity.Core.GoToStateAction HideOptionsActionNotify;
        
        #line default
        #line hidden
        
        
        #line 285 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal Telerik.Windows.Controls.RadToggleButton radToggleButtonSchedule;
        
        #line default
        #line hidden
        
        
        #line 291 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal Microsoft.Expression.Interactivity.Core.GoToStateAction ShowOptionsActionSchedule;
        
        #line default
        #line hidden
        
        
        #line 292 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal Microsoft.Expression.Interactivity.Core.GoToStateAction HideOptionsActionSchedule;
        
        #line default
        #line hidden
        
        
        #line 295 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal Telerik.Windows.Controls.RadMenuItem radToggleButtonNotifyr;
        
        #line default
        #line hidden
        
        
        #line 301 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal Microsoft.Expression.Interactivity.Core.ChangePropertyAction ChangeTooglePropertyAction_Close2;
        
        #line default
        #line hidden
        
        
        #line 306 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal Microsoft.Expression.Interactivity.Core.ChangePropertyAction ChangeTooglePropertyAction_Close21;
        
        #line default
        #line hidden
        
        
        #line 309 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal Telerik.Windows.Controls.RadMenuItem radToggleButtonscheduler;
        
        #line default
        #line hidden
        
        
        #line 315 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal Microsoft.Expression.Interactivity.Core.ChangePropertyAction ChangeTooglePropertyAction_Close22;
        
        #line default
        #line hidden
        
        
        #line 320 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal Microsoft.Expression.Interactivity.Core.ChangePropertyAction ChangeTooglePropertyAction_Close212;
        
        #line default
        #line hidden
        
        
        #line 324 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal Telerik.Windows.Controls.RadBusyIndicator radBusyIndicator;
        
        #line default
        #line hidden
        
        
        #line 343 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal System.Windows.Controls.Grid gridOptionsNotify;
        
        #line default
        #line hidden
        
        
        #line 349 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal System.Windows.Controls.Border borderDrpShdEff;
        
        #line default
        #line hidden
        
        
        #line 351 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal System.Windows.Controls.TextBlock lblHeader;
        
        #line default
        #line hidden
        
        
        #line 361 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal System.Windows.Controls.Border borderDrpShdeff2;
        
        #line default
        #line hidden
        
        
        #line 364 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal System.Windows.Controls.Grid LayoutRoot;
        
        #line default
        #line hidden
        
        
        #line 484 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal Telerik.Windows.Controls.RadGridView RadGridView1;
        
        #line default
        #line hidden
        
        
        #line 555 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal Telerik.Windows.Controls.RadDataForm myRadDataForm;
        
        #line default
        #line hidden
        
        
        #line 580 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal System.Windows.Controls.Grid gridOptionsSchedule;
        
        #line default
        #line hidden
        
        
        #line 586 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal System.Windows.Controls.Border borderDrpShdEff2;
        
        #line default
        #line hidden
        
        
        #line 588 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal System.Windows.Controls.TextBlock lblHeader2;
        
        #line default
        #line hidden
        
        
        #line 598 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal System.Windows.Controls.Border borderDrpShdeff22;
        
        #line default
        #line hidden
        
        
        #line 601 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal System.Windows.Controls.Grid LayoutRootschedule;
        
        #line default
        #line hidden
        
        
        #line 630 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal System.Windows.Controls.Border LogUiPanel;
        
        #line default
        #line hidden
        
        
        #line 634 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal System.Windows.Controls.Label label1;
        
        #line default
        #line hidden
        
        
        #line 636 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal Microsoft.Expression.Interactivity.Core.ChangePropertyAction ChangeTooglePropertyActionLogUi;
        
        #line default
        #line hidden
        
        
        #line 641 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal Microsoft.Expression.Interactivity.Core.ChangePropertyAction ClearPropertyActionLogUi;
        
        #line default
        #line hidden
        
        
        #line 646 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal System.Windows.Controls.ScrollViewer Scroller;
        
        #line default
        #line hidden
        
        
        #line 648 "..\..\..\Views\BICrossEnvironmentView.xaml"
        internal System.Windows.Controls.TextBlock txtLogUi;
        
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
            System.Uri resourceLocater = new System.Uri("/Selvivik.TestPlans.BICrossEnvironment;component/views/bicrossenvironmentview.xa" +
                    "ml", System.UriKind.Relative);
            
            #line 1 "..\..\..\Views\BICrossEnvironmentView.xaml"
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
            case 1:
            this.VisualStateGroup = ((System.Windows.VisualStateGroup)(target));
            return;
            case 2:
            this.ExpandOptionsState = ((System.Windows.VisualState)(target));
            return;
            case 3:
            this.HideOptions = ((System.Windows.VisualState)(target));
            return;
            case 4:
            this.VisualStateGroupNotify = ((System.Windows.VisualStateGroup)(target));
            return;
            case 5:
            this.ExpandOptionsStateNotify = ((System.Windows.VisualState)(target));
            return;
            case 6:
            this.HideOptionsNotify = ((System.Windows.VisualState)(target));
            return;
            case 7:
            this.VisualStateGroupSchedule = ((System.Windows.VisualStateGroup)(target));
            return;
            case 8:
            this.ExpandOptionsStateSchedule = ((System.Windows.VisualState)(target));
            return;
            case 9:
            this.HideOptionsSchedule = ((System.Windows.VisualState)(target));
            return;
            case 10:
            this.LogUiVisualStateGroup = ((System.Windows.VisualStateGroup)(target));
            return;
            case 11:
            this.ExpandOptionsStateLogUi = ((System.Windows.VisualState)(target));
            return;
            case 12:
            this.HideOptionsLogUi = ((System.Windows.VisualState)(target));
            return;
            case 13:
            this.radToggleButtonNotify = ((Telerik.Windows.Controls.RadToggleButton)(target));
            return;
            case 14:
            this.ShowOptionsActionNotify = ((Microsoft.Expression.Interactivity.Core.GoToStateAction)(target));
            return;
            case 15:
            this.HideOptionsActionNotify = ((Microsoft.Expression.Interactivity.Core.GoToStateAction)(target));
            return;
            case 16:
            this.radToggleButtonSchedule = ((Telerik.Windows.Controls.RadToggleButton)(target));
            return;
            case 17:
            this.ShowOptionsActionSchedule = ((Microsoft.Expression.Interactivity.Core.GoToStateAction)(target));
            return;
            case 18:
            this.HideOptionsActionSchedule = ((Microsoft.Expression.Interactivity.Core.GoToStateAction)(target));
            return;
            case 19:
            this.radToggleButtonNotifyr = ((Telerik.Windows.Controls.RadMenuItem)(target));
            return;
            case 20:
            this.ChangeTooglePropertyAction_Close2 = ((Microsoft.Expression.Interactivity.Core.ChangePropertyAction)(target));
            return;
            case 21:
            this.ChangeTooglePropertyAction_Close21 = ((Microsoft.Expression.Interactivity.Core.ChangePropertyAction)(target));
            return;
            case 22:
            this.radToggleButtonscheduler = ((Telerik.Windows.Controls.RadMenuItem)(target));
            return;
            case 23:
            this.ChangeTooglePropertyAction_Close22 = ((Microsoft.Expression.Interactivity.Core.ChangePropertyAction)(target));
            return;
            case 24:
            this.ChangeTooglePropertyAction_Close212 = ((Microsoft.Expression.Interactivity.Core.ChangePropertyAction)(target));
            return;
            case 25:
            this.radBusyIndicator = ((Telerik.Windows.Controls.RadBusyIndicator)(target));
            return;
            case 26:
            this.gridOptionsNotify = ((System.Windows.Controls.Grid)(target));
            return;
            case 27:
            this.borderDrpShdEff = ((System.Windows.Controls.Border)(target));
            return;
            case 28:
            this.lblHeader = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 29:
            this.borderDrpShdeff2 = ((System.Windows.Controls.Border)(target));
            return;
            case 30:
            this.LayoutRoot = ((System.Windows.Controls.Grid)(target));
            return;
            case 31:
            this.RadGridView1 = ((Telerik.Windows.Controls.RadGridView)(target));
            return;
            case 32:
            this.myRadDataForm = ((Telerik.Windows.Controls.RadDataForm)(target));
            
            #line 557 "..\..\..\Views\BICrossEnvironmentView.xaml"
            this.myRadDataForm.AutoGeneratingField += new System.EventHandler<Telerik.Windows.Controls.Data.DataForm.AutoGeneratingFieldEventArgs>(this.myRadDataForm_AutoGeneratingField);
            
            #line default
            #line hidden
            return;
            case 33:
            this.gridOptionsSchedule = ((System.Windows.Controls.Grid)(target));
            return;
            case 34:
            this.borderDrpShdEff2 = ((System.Windows.Controls.Border)(target));
            return;
            case 35:
            this.lblHeader2 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 36:
            this.borderDrpShdeff22 = ((System.Windows.Controls.Border)(target));
            return;
            case 37:
            this.LayoutRootschedule = ((System.Windows.Controls.Grid)(target));
            return;
            case 38:
            this.LogUiPanel = ((System.Windows.Controls.Border)(target));
            return;
            case 39:
            this.label1 = ((System.Windows.Controls.Label)(target));
            return;
            case 40:
            
            #line 634 "..\..\..\Views\BICrossEnvironmentView.xaml"
            ((System.Windows.Documents.Hyperlink)(target)).Click += new System.Windows.RoutedEventHandler(this.Hyperlink_Click);
            
            #line default
            #line hidden
            return;
            case 41:
            this.ChangeTooglePropertyActionLogUi = ((Microsoft.Expression.Interactivity.Core.ChangePropertyAction)(target));
            return;
            case 42:
            this.ClearPropertyActionLogUi = ((Microsoft.Expression.Interactivity.Core.ChangePropertyAction)(target));
            return;
            case 43:
            this.Scroller = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 44:
            this.txtLogUi = ((System.Windows.Controls.TextBlock)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
