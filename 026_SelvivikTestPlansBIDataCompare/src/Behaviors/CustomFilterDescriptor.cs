/*
 * Filters a Telerik grid by testing one typed value against every data column at once. The
 * constructor builds one FilterDescriptor per data column and joins them with Or, so a row passes
 * when any column matches. Setting FilterValue or FilterType rewrites every descriptor's value
 * from FilterValue, converted to that column's type. When the grid asks for an expression, an
 * empty FilterValue or any failure while building it yields a constant true, which keeps every
 * row.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace Selvivik.TestPlans.BIDataCompare.Behaviors
{
    public class CustomFilterDescriptor : FilterDescriptorBase
    {
        /// <summary>
        /// One shared constant true expression, used as the filter that keeps every row.
        /// </summary>
        private static readonly ConstantExpression TrueExpression = Expression.Constant(true);
        private readonly CompositeFilterDescriptor compositeFilterDescriptor;
        private string filterValue;

        private string filtertype;

        public CustomFilterDescriptor(IEnumerable<GridViewColumn> columns)
        {
            this.compositeFilterDescriptor = new CompositeFilterDescriptor();
            this.compositeFilterDescriptor.LogicalOperator = FilterCompositionLogicalOperator.Or;
            foreach (GridViewColumn column in columns)
            {
                if (column is GridViewDataColumn)
                {
                    // The "Account Name" column is seeded with filterValue and every other column
                    // with filtertype. Both are still null at construction, so all values stay
                    // null until UpdateCompositeFilterValues runs.
                    if ((column.Header).ToString() == "Account Name")
                    {
                        this.compositeFilterDescriptor.FilterDescriptors.Add(this.CreateFilterForColumn((GridViewDataColumn)column,0));
                    }
                    else
                    {
                         this.compositeFilterDescriptor.FilterDescriptors.Add(this.CreateFilterForColumn((GridViewDataColumn)column,1));
                    }
                }
            }
        }

        public string FilterValue
        {
            get
            {
                return this.filterValue;
            }
            set
            {
                if (this.filterValue != value)
                {
                    this.filterValue = value;
                    this.UpdateCompositeFilterValues();
                    this.OnPropertyChanged("FilterValue");
                }
            }
        }

        public string FilterType
        {
            get
            {
                return this.filtertype;
            }
            set
            {
                // This setter also calls UpdateCompositeFilterValues, which writes FilterValue,
                // not FilterType, into every descriptor.
                if (this.filtertype != value)
                {
                    this.filtertype = value;
                    this.UpdateCompositeFilterValues();
                    this.OnPropertyChanged("FilterType");
                }
            }
        }

        protected override Expression CreateFilterExpression(ParameterExpression parameterExpression)
        {
            // Null or empty text means no filtering, so every row passes.
            if (string.IsNullOrEmpty(this.FilterValue))
            {
                return TrueExpression;
            }
            try
            {
                return this.compositeFilterDescriptor.CreateFilterExpression(parameterExpression);
            }
            catch
            {
            }
            // Reached when the composite throws while building its expression; the exception is
            // swallowed and the grid is left unfiltered.
            return TrueExpression;
        }

        private IFilterDescriptor CreateFilterForColumn(GridViewDataColumn column,int type)
        {
            FilterOperator filterOperatorForType = GetFilterOperatorForType(column.DataType);
            FilterDescriptor filterDescriptor=null;
            if (type == 0)
            {
                filterDescriptor = new FilterDescriptor(column.UniqueName, filterOperatorForType, this.filterValue);
                filterDescriptor.MemberType = column.DataType;
            }
            else
            {
                filterDescriptor = new FilterDescriptor(column.UniqueName, filterOperatorForType, this.filtertype);
                filterDescriptor.MemberType = column.DataType;
            }
            
            return filterDescriptor;
        }

        private static FilterOperator GetFilterOperatorForType(Type dataType)
        {
            // Strings match on substring, and every other type needs an exact match.
            if (dataType == typeof(string))
            {
                return FilterOperator.Contains;
            }
            return FilterOperator.IsEqualTo;
        }

        private void UpdateCompositeFilterValues()
        {
            foreach (var item in this.compositeFilterDescriptor.FilterDescriptors)
            {
                var descriptor = (FilterDescriptor)item;

                object convertedValue = DefaultValue(descriptor.MemberType);

                try
                {
                    // Converts with the invariant culture: "12" becomes 12 for an int column.
                    // "abc" on an int column throws, and the descriptor then gets UnsetValue.
                    convertedValue = Convert.ChangeType(this.FilterValue, descriptor.MemberType, CultureInfo.InvariantCulture);
                }
                catch
                {
                    convertedValue = OperatorValueFilterDescriptorBase.UnsetValue;
                }

                // This is true for DateTime, nullable DateTime and object columns. For these, text
                // that DateTime.TryParse accepts under the current culture replaces the earlier
                // converted value.
                if (descriptor.MemberType.IsAssignableFrom(typeof(DateTime)))
                {
                    DateTime dtParsedValue;
                    if (DateTime.TryParse(FilterValue, out dtParsedValue))
                    {
                        convertedValue = dtParsedValue;
                    }
                }

                descriptor.Value = convertedValue;
            }

        }

        /// <summary>
        /// Returns the runtime equivalent of default(T): a zeroed instance for value types and null
        /// for reference types.
        /// </summary>
        private static object DefaultValue(Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            else
            {
                return null;
            }
        }
    }
}
