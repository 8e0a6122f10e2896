/*
 * Rejects names that are empty after trimming, and customises the commands of a Telerik DataForm.
 * Moving to the next or previous item puts the form straight back into edit mode. Committing first
 * shows a confirmation dialog whose text comes from the shared message collection. Only on a yes
 * answer is the item validated and committed, and a notify-save event raised; errors thrown by
 * that event are logged and kept from the dialog.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Data.DataForm;
using Telerik.Windows.Controls.Docking;
using Selvivik.Entities;
using System.Windows.Forms;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Common.Events;

namespace Selvivik.Entities
{
    public class CustomNotifyValidator
    {
        public static System.ComponentModel.DataAnnotations.ValidationResult ValidateName(string name)
        {
            // Whitespace-only input counts as empty, so "   " fails just as "" does, and the
            // failure names the Name member so a form can mark that field.
            if (name.Trim() == string.Empty)
            {
                return new System.ComponentModel.DataAnnotations.ValidationResult("Name should not be empty.", new string[] { "Name" }); 
            }

            return System.ComponentModel.DataAnnotations.ValidationResult.Success;
        }
    }


    public class CustomCommandProvider : DataFormCommandProvider
    {

        /// <summary>
        /// The base gets no form here, so each override checks DataForm for null before using it.
        /// </summary>
        public CustomCommandProvider()
            : base(null)
        {
            
        }

        protected override void MoveCurrentToNext()
        {
            if (this.DataForm != null)
            {
                this.DataForm.MoveCurrentToNext();
                this.DataForm.BeginEdit();
            }
        }

        protected override void MoveCurrentToPrevious()
        {
            if (this.DataForm != null)
            {
                this.DataForm.MoveCurrentToPrevious();
                this.DataForm.BeginEdit();
            }
        }

        protected override void CommitEdit()
        {

            RadWindow.Confirm(new DialogParameters()
            {

                Owner = System.Windows.Application.Current.MainWindow,
                DialogStartupLocation = WindowStartupLocation.CenterOwner,
                Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV314").ToString(), Closed = (s, args) =>
                  {
                      // DialogResult is nullable; only an explicit true goes on, so closing the
                      // dialog without choosing acts like No.
                      if (args.DialogResult == true)
                      {
                          if (this.DataForm != null && this.DataForm.ValidateItem())
                          {                                          
                              
                              this.DataForm.CommitEdit();
                              try
                              {

                                  // The event carries the whole items source as Tag rather than
                                  // the edited item, and Plan is passed as null.
                                  EventsHandler.RaiseOnNotifySave(this.DataForm, new CommonEventArgs { Tag = this.DataForm.ItemsSource, Plan =null});

                              }
                              catch (Exception e)
                              {
                                  Logger4Net.WriteException(e);
                                  Logger4Net.Write(LogLevel.Error, e.Message.ToString());
                              }


                          }

                      }
                  }
            });
            
        }

        protected override void CancelEdit()
        {
            if (this.DataForm != null)
            {                
                this.DataForm.CancelEdit();
            }
        }
    }

}
