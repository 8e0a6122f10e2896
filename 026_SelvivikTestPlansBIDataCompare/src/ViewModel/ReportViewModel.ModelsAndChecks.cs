/*
 * Holds the two BI connection models, the busy indicator, the compare settings and the compare
 * model that the report view model works on, together with small helpers. The helpers include list
 * predicates that pick attribute types, prompt types, value types and security roles, and save
 * wrappers that forward a mode string to SaveAction. The connection error handlers show an alert,
 * log the same message and end the busy state. The helpers read Settings, BIModel_One, BIModel_Two
 * and Is_BusyModel directly, so these must be assigned before any helper runs.
 */
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.Views;
using Selvivik.CommonControls.Views.PowerBI;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Controls.Browser;
using Selvivik.Data;
using Selvivik.Entities;
using Microsoft.PowerBI.Api.Models;
using Microsoft.Practices.Prism;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using System;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class ReportViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Connection model whose Mapping is appended to the connection error log lines below.
        /// </summary>
        public BIModel BIModel_One { get; set; }
        public BIModel BIModel_Two { get; set; }
        /// <summary>
        /// Turned off by BindDataCompare and by each alert handler, so it must be non-null before
        /// they run.
        /// </summary>
        public IsBusyModel Is_BusyModel { get; set; }
        /// <summary>
        /// Read by SelectedRLS and Target_SelectedRLS; a null Settings or a null selected security
        /// model makes those predicates throw NullReferenceException.
        /// </summary>
        public DataCompareSettings Settings { get; set; }
        public DataCompareModel DataCompare_Model { get; set; }

        /// <summary>
        /// Matches on the enum member's name text, so an item counts only if its Item string equals
        /// "Parameter" exactly, with case-sensitive ordinal comparison.
        /// </summary>
        private static bool IsCrystalParameterAttribute(SAPCrystalAttributeTypeItem r)
        {
            return r.Item == SAPCrystalAttributeType.Parameter.ToString();
        }
        /// <summary>
        /// Matches by numeric Id rather than by name: Id 0 here, Id 1 in the next predicate.
        /// </summary>
        private static bool IsCognosPromptValueTypeFirst(CognosPromptValueType r)
        {
            return r.Id == 0;
        }
        private static bool IsCognosPromptValueTypeSecond(CognosPromptValueType r)
        {
            return r.Id == 1;
        }
        /// <summary>
        /// Tests the same Id 0 condition as IsCognosPromptValueTypeFirst.
        /// </summary>
        private static bool IsCognosPromptValueTypeFirst1(CognosPromptValueType r)
        {
            return r.Id == 0;
        }
        private static bool IsCognosPromptValueTypeSecond1(CognosPromptValueType r)
        {
            return r.Id == 1;
        }
        /// <summary>
        /// Like the other BIP predicates, this compares against the enum member name, so renaming a
        /// member changes which items match.
        /// </summary>
        private static bool IsBIPDatePrompt(BIPPromptTypeItem r)
        {
            return r.Item == BIPPromptType.Date.ToString();
        }
        private static bool IsBIPTextPrompt(BIPPromptTypeItem r)
        {
            return r.Item == BIPPromptType.Text.ToString();
        }
        private static bool IsBIPMenuPrompt(BIPPromptTypeItem r)
        {
            return r.Item == BIPPromptType.Menu.ToString();
        }
        /// <summary>
        /// Passes an empty mode to SaveAction, just as Save_Exit does, so any difference between
        /// update and exit is not decided by these wrappers.
        /// </summary>
        private void Save_Update()
        {
            SaveAction("");
        }
        private void Save_Exit()
        {
            SaveAction("");
        }
        /// <summary>
        /// The "Validation" mode string is the only thing that sets this path apart from the plain
        /// saves.
        /// </summary>
        private void Validation()
        {
            SaveAction("Validation");
        }
        /// <summary>
        /// Uses value equality on Id, so a role matches the selected source model by Id even if it
        /// is a different object.
        /// </summary>
        private bool SelectedRLS(RLS_PowerBI_Model p)
        {
            return p.Id.Equals(Settings.Source_Selected_SecurityModel.Id);
        }
        private bool Target_SelectedRLS(RLS_PowerBI_Model p)
        {
            // This compares against the target selection, so it matches the target's own
            // security model rather than the source's.
            return p.Id.Equals(Settings.Target_Selected_SecurityModel.Id);
        }
        /// <summary>
        /// Looks up the message by its code, shows it in a wrapped block capped at 350 pixels wide
        /// and owned by the main window, logs the same text, then ends the busy state.
        /// </summary>
        private void Conneciton_Error1()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV381").ToString()
                },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV381").ToString());
            // Turns off the busy indicator set for the failed operation.
            Is_BusyModel.SetBusyIndicator(false);
        }
        /// <summary>
        /// Returns the result of CheckDBConnection unchanged.
        /// </summary>
        private bool Connection1_validation1()
        {
            return CheckDBConnection();
        }
        /// <summary>
        /// Writes the message text, one space, then the first connection's Mapping.
        /// </summary>
        private void Connection1_validation2()
        {
            Logger4Net.Write(LogLevel.Error, $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV026").ToString()} {BIModel_One.Mapping}");
        }
        /// <summary>
        /// Same log line as above, but with the second connection's Mapping.
        /// </summary>
        private void Connection2_validation2()
        {
            Logger4Net.Write(LogLevel.Error, $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV026").ToString()} {BIModel_Two.Mapping}");
        }
        private void Connection2_validation3()
        {
            Logger4Net.Write(LogLevel.Error, $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV026").ToString()} {BIModel_One.Mapping}");
        }

        /// <summary>
        /// Raises change notification so bindings re-read DataCompare_Model, then ends the busy
        /// state.
        /// </summary>
        private void BindDataCompare()
        {
            OnPropertyChanged(() => DataCompare_Model);
            Is_BusyModel.SetBusyIndicator(false);
        }
        /// <summary>
        /// Filter for compare items that have a first connection; the next two projections read
        /// BICONN_ID_ONE without a null check and throw on a null connection, so they are safe only
        /// on items this filter passed.
        /// </summary>
        private bool Ide_Target_NotNull_validation1(DataCompareModel d)
        {
            return d.BICONN_ID_ONE != null;
        }
        private int Ide_Target_NotNull_validation2(DataCompareModel s)
        {
            return s.BICONN_ID_ONE.Id;
        }
        private BIModel Ide_Target_NotNull_validation3(DataCompareModel s)
        {
            return s.BICONN_ID_ONE;
        }

        /// <summary>
        /// Uses the same message code and the same alert, log and busy-reset steps as
        /// Conneciton_Error1.
        /// </summary>
        private void Connection1_IsNull()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV381").ToString()
                },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV381").ToString());
            Is_BusyModel.SetBusyIndicator(false);
        }
        /// <summary>
        /// Filter for the second connection; the following projections likewise rely on this check
        /// to avoid a null BICONN_ID_TWO.
        /// </summary>
        private bool ConnNameEmpty1_Validation2(DataCompareModel d)
        {
            return d.BICONN_ID_TWO != null;
        }
        private int ConnNameEmpty1_Validation3(DataCompareModel s)
        {
            return s.BICONN_ID_TWO.Id;
        }
        private BIModel ConnNameEmpty1_Validation4(DataCompareModel s)
        {
            return s.BICONN_ID_TWO;
        }
        /// <summary>
        /// Same steps and message code as Connection1_IsNull.
        /// </summary>
        private void Connection2_IsNull()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV381").ToString()
                },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV381").ToString());
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Takes no action, so closing an alert triggers nothing further.
        /// </summary>
        private static void OnAlertClosed(object s, WindowClosedEventArgs f)
        {

        }
    }
}
