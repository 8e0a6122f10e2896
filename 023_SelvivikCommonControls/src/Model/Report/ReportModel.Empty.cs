using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Entities;
using Selvivik.Entities.Interfaces;

namespace Selvivik.CommonControls.Model.Report
{ 
	public partial class ReportModel : SelvivikViewModelBase, ITableauEntity, IDisposable
	{
	}
}
