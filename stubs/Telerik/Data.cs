// Stand-in for Telerik UI for WPF: collection views, observable collections and filter descriptors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Data;

namespace Telerik.Windows.Data
{
    /// <summary>A sortable, filterable, groupable view over any sequence.</summary>
    public class QueryableCollectionView : ListCollectionView
    {
        public QueryableCollectionView(IEnumerable source)
            : base(source as IList ?? source.Cast<object>().ToList())
        {
        }
    }

    /// <summary>An observable collection whose change notices can be switched off.</summary>
    public class RadObservableCollection<T> : ObservableCollection<T>
    {
        private bool suspended;

        public RadObservableCollection()
        {
        }

        public RadObservableCollection(IEnumerable<T> items) : base(items)
        {
        }

        public void SuspendNotifications() => suspended = true;

        /// <summary>Switches change notices back on and tells listeners the whole list may have changed.</summary>
        public void ResumeNotifications()
        {
            suspended = false;
            base.OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            base.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!suspended)
                base.OnCollectionChanged(e);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (!suspended)
                base.OnPropertyChanged(e);
        }
    }

    public interface IFilterDescriptor : INotifyPropertyChanged
    {
        Expression CreateFilterExpression(Expression instance);
    }

    public enum FilterCompositionLogicalOperator
    {
        And,
        Or,
    }

    public enum FilterOperator
    {
        IsEqualTo,
        Contains,
    }

    public abstract class FilterDescriptorBase : IFilterDescriptor
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Expression CreateFilterExpression(Expression instance)
        {
            var parameter = instance as ParameterExpression ?? Expression.Parameter(instance.Type, "item");
            return CreateFilterExpression(parameter);
        }

        protected virtual Expression CreateFilterExpression(ParameterExpression parameterExpression) => Expression.Constant(true);

        protected virtual void OnPropertyChanged(string propertyName) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public abstract class OperatorValueFilterDescriptorBase : FilterDescriptorBase
    {
        /// <summary>A value that switches the filter off: it lets every item through.</summary>
        public static readonly object UnsetValue = new object();

        private object value = UnsetValue;

        public FilterOperator Operator { get; set; }

        public object Value
        {
            get => value;
            set
            {
                this.value = value;
                OnPropertyChanged("Value");
            }
        }
    }

    public class FilterDescriptor : OperatorValueFilterDescriptorBase
    {
        public FilterDescriptor()
        {
        }

        public FilterDescriptor(string member, FilterOperator filterOperator, object filterValue)
        {
            Member = member;
            Operator = filterOperator;
            Value = filterValue;
        }

        public string Member { get; set; }
        public Type MemberType { get; set; }

        protected override Expression CreateFilterExpression(ParameterExpression parameterExpression)
        {
            if (Value == UnsetValue || string.IsNullOrEmpty(Member))
                return Expression.Constant(true);
            Expression member = Expression.Convert(Expression.PropertyOrField(parameterExpression, Member), typeof(object));
            if (Operator == FilterOperator.Contains)
            {
                var text = Expression.Call(typeof(Convert).GetMethod("ToString", new[] { typeof(object) }), member);
                var comparison = StringComparison.OrdinalIgnoreCase;
                return Expression.GreaterThanOrEqual(
                    Expression.Call(text, typeof(string).GetMethod("IndexOf", new[] { typeof(string), typeof(StringComparison) }),
                        Expression.Constant(Convert.ToString(Value) ?? string.Empty), Expression.Constant(comparison)),
                    Expression.Constant(0));
            }
            return Expression.Call(typeof(object).GetMethod("Equals", new[] { typeof(object), typeof(object) }), member, Expression.Constant(Value, typeof(object)));
        }
    }

    public class CompositeFilterDescriptor : FilterDescriptorBase
    {
        public FilterCompositionLogicalOperator LogicalOperator { get; set; }

        public ObservableCollection<IFilterDescriptor> FilterDescriptors { get; } = new ObservableCollection<IFilterDescriptor>();

        protected override Expression CreateFilterExpression(ParameterExpression parameterExpression)
        {
            Expression result = null;
            foreach (var descriptor in FilterDescriptors)
            {
                var part = descriptor.CreateFilterExpression(parameterExpression);
                result = result == null ? part
                    : LogicalOperator == FilterCompositionLogicalOperator.And ? Expression.AndAlso(result, part) : Expression.OrElse(result, part);
            }
            return result ?? Expression.Constant(true);
        }
    }
}
