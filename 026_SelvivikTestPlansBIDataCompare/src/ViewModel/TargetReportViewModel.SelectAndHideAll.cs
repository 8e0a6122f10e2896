/*
 * Two private handlers each walk DataCompare_Model.Target_Attributes and turn one flag on for
 * every entry: one sets IsSelected, the other IsHidden. Neither handler ever sets a flag back to
 * false, and neither touches the other's flag, so the two act independently.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Entities;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.TestPlans.Views;
using Telerik.Windows.Controls;
using System.Threading;
using Selvivik.Lib;
using System.Runtime.Remoting.Channels;
using System.Data.SqlClient;
using Selvivik.Common.Behaviors;
using Selvivik.Data;
using static Selvivik.Data.TableauDataService;
using BusinessObjects.DSWS.Session;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {

       

        #region Private Methods
        /// <summary>
        /// Marks every target attribute as selected. A null model or a null attribute list is
        /// ignored.
        /// </summary>
        private void SelectAllClick()
        {
            if (DataCompare_Model != null)
            {
                if (DataCompare_Model.Target_Attributes != null)
                {
                    foreach (var item in DataCompare_Model.Target_Attributes)
                    {
                        // Only true is ever written, so running this again changes nothing, and no
                        // attribute is deselected here.
                        item.IsSelected = true;
                    }
                }
            }

        }
        /// <summary>
        /// Marks every target attribute as hidden. Nulls are handled the same way as in
        /// SelectAllClick.
        /// </summary>
        private void HideAllClick()
        {
            if (DataCompare_Model != null)
            {          
                if (DataCompare_Model.Target_Attributes != null)
                {
                    foreach (var item in DataCompare_Model.Target_Attributes)
                    {
                        // IsSelected is left as it was, so after both handlers run, an attribute
                        // can be both selected and hidden.
                        item.IsHidden = true;
                    }
                }
            }
        }

        #endregion
    }
}
