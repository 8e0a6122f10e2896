/*
 * View model for the BI security test container, holding the selected BI connection, the current
 * progress step and the security testing parameters, and raising a property change on each
 * assignment. CurrentStepChangeRequest takes over a Security step's parameters only when that
 * step's unique key matches the key already held, so steps with a different key are ignored.
 */
using Selvivik.Common.Data;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Security;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Entities;
using Selvivik.TestPlans.BISecurity.Behaviours;
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Data.Common;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using TelerikInteractivity = System.Windows.Interactivity;
using Selvivik.Common.Events;
using System.Xml.XPath;

namespace Selvivik.TestPlans.BISecurity.ViewModel
{
	public class ContainerViewModel : ViewModelBase, IViewModel
	{
		/// <summary>
		/// Starts as an empty BIModel rather than null, so readers see an object before any
		/// selection is made.
		/// </summary>
		private BIModel _selected_bIConnection = new BIModel();
		private ProgressBarItem _currentStep;
		private ParametersCollection _SecurityTestingPrameters;

		#region Properties
		public BIModel Selected_bIConnection
		{
			get { return _selected_bIConnection; }
			set
			{
				_selected_bIConnection = value;
				this.OnPropertyChanged(() => this.Selected_bIConnection);
			}
		}

		public ProgressBarItem CurrentStep
		{
			get
			{
				return _currentStep;
			}
			set
			{
				_currentStep = value;
				this.OnPropertyChanged(() => this.CurrentStep);
			}
		}

		public ParametersCollection SecurityTestingPrameters
		{
			get
			{
				// Created on first read, so the getter never returns null, even after null has
				// been assigned.
				if (_SecurityTestingPrameters == null)
					_SecurityTestingPrameters = new ParametersCollection();
				return _SecurityTestingPrameters;
			}
			set
			{
				_SecurityTestingPrameters = value;
				this.OnPropertyChanged(() => this.SecurityTestingPrameters);
			}
		} 
		#endregion

		#region Constructor
		[ImportingConstructor]
		public ContainerViewModel()
		{
		}
		#endregion

		#region Methods

		private void HostViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{

		}


		private void OnCurrentStepChanged()
		{
		}

		public void CurrentStepChangeRequest(ProgressBarItem item)
		{
			if (item.TPType == TPType.Security)
				if (item.Parameters != null)
				{
					String uniqKey = SecurityTestingPrameters.GetParameterStringValue(ConstantNames.UniqeKey);

					// Keys are compared ignoring case, so a held key of "A1" accepts an item key
					// of "a1"; any other key returns without changing the parameters.
					if (!uniqKey.Equals(item.Parameters.GetParameterStringValue(ConstantNames.UniqeKey), StringComparison.InvariantCultureIgnoreCase))
						return;

					// Assigning through the property, not the field, raises a change notification
					// for the new collection.
					SecurityTestingPrameters = item.Parameters;
				}

		}

		#endregion

		#region IViewModel members

		public void DisposeViewModel()
		{
			base.Dispose();
		}

		public void OnViewModelLoaded()
		{

		}

		public void RefreshModelLoaded()
		{

		}

		#endregion
	}
}
