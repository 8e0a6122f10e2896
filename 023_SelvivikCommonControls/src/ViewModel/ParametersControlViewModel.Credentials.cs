/*
 * Adds to the partial view model an async check that reports whether the shared BI operations
 * manager's Tableau session check passes for the given connection users.
 */
using Selvivik.Data;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using static Selvivik.Common.DelegateFactory;
using Selvivik.Common;
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.CommonControls.ViewModel
{
	public partial class ParametersControlViewModel : ViewModelBase, IViewModel
	{
		public async Task<bool> GetBICredentials(List<BIModel> connectionUsers)
		{
			// The check's result passes through unchanged, and any exception it throws reaches the
			// awaiting caller.
			if (!await BIOperationsManager.Instance.CheckConnectionSession(BISoftware.TABLEAU, connectionUsers))
			{
				return false;
			}
			return true;
		}
	}
}
