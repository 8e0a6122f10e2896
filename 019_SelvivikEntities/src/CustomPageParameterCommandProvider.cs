/*
 * Customizes the commands of a Telerik data form: moving to the next or previous item puts the new
 * item straight into edit mode, committing first asks the user to confirm in a dialog, and
 * cancelling passes straight through to the form. Each action does nothing while DataForm is null.
 */
using Selvivik.Common;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Data.DataForm;
using System.Windows;

namespace Selvivik.Entities
{
    public class CustomPageParameterCommandProvider : DataFormCommandProvider
    {

        public CustomPageParameterCommandProvider() : base(null)
        {
        }

        protected override void MoveCurrentToNext()
        {
            if (DataForm != null)
            {
                DataForm.MoveCurrentToNext();
                // Reopens edit mode on the item just moved to, so the newly current item can be
                // edited at once.
                DataForm.BeginEdit();
            }
        }

        protected override void MoveCurrentToPrevious()
        {
            if (DataForm != null)
            {
                DataForm.MoveCurrentToPrevious();
                DataForm.BeginEdit();
            }
        }

        protected override void CommitEdit()
        {
                RadWindow.Confirm(new DialogParameters()
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                    DialogStartupLocation = WindowStartupLocation.CenterOwner,
                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV314").ToString(),
                    Closed = (s, args) =>
                      {
                          // Only an OK answer (true) commits; a false or null result leaves the
                          // edit open, and an item that fails ValidateItem is not committed
                          // either.
                          if (args.DialogResult == true)
                          {
                              if (DataForm != null)
                              {
                                  if (DataForm.ValidateItem())
                                  {
                                      DataForm.CommitEdit();
                                  }
                              }
                          }
                      }
                });            
        }

        protected override void CancelEdit()
        {
            if (DataForm != null)
            {
                DataForm.CancelEdit();
            }
        }
    }
}
