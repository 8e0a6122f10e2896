// Stand-in for Korzh EasyQuery (not served): the query (columns, sort order, conditions) and its
// expressions as far as the code builds and edits them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Korzh.EasyQuery
{
    public class Query
    {
        private DataModel model;

        public Query()
        {
            Result = new ResultInfo(this);
        }

        public event EventHandler ModelChanged;
        public event EventHandler ColumnsChanged;
        public event EventHandler SortOrderChanged;
        public event EventHandler<ConditionsChangeEventArgs> ConditionsChanged;

        public DataModel Model
        {
            get { return model; }
            set { model = value; ModelChanged?.Invoke(this, EventArgs.Empty); }
        }

        public string TableName { get; set; }

        public ResultInfo Result { get; }

        public ObservableCollection<SimpleCondition> Conditions { get; } = new ObservableCollection<SimpleCondition>();

        public void OnSubQueryConditionsChanged(ConditionsChangeEventArgs e)
        {
            ConditionsChanged?.Invoke(this, e);
        }

        internal void OnConditionChanged(SimpleCondition condition)
        {
            ConditionsChanged?.Invoke(this, new ConditionsChangeEventArgs(condition));
        }

        internal void OnColumnsChanged()
        {
            ColumnsChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void OnSortOrderChanged()
        {
            SortOrderChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The tables read by the attributes of the columns and conditions.</summary>
        public DataModel.TableList GetUsedTables()
        {
            var used = new DataModel.TableList();
            var exprs = Result.Columns.Concat(Result.JustSortedColumns).Select(c => c.Expr)
                .Concat(Conditions.SelectMany(c => c.Expressions));
            foreach (var e in exprs)
            {
                var attr = Column.AttrOf(e);
                if (attr == null) continue;
                foreach (var t in attr.Tables)
                    if (!used.Contains(t)) used.Add(t);
            }
            return used;
        }

        public class ResultInfo
        {
            internal ResultInfo(Query query)
            {
                Columns = new ColumnList(query, false);
                JustSortedColumns = new ColumnList(query, true);
                SortedColumns = new ColumnList(query, false, true);
            }

            public ColumnList Columns { get; }
            public ColumnList JustSortedColumns { get; }
            /// <summary>The sorted columns of both lists, in sort order.</summary>
            public ColumnList SortedColumns { get; }
        }

        public class ColumnList : Collection<Column>
        {
            private readonly Query query;
            private readonly bool justSorting;
            private readonly bool sortOrder;
            private int updating;

            internal ColumnList(Query query, bool justSorting, bool sortOrder = false)
            {
                this.query = query;
                this.justSorting = justSorting;
                this.sortOrder = sortOrder;
            }

            internal bool IsJustSorting { get { return justSorting; } }

            public void BeginUpdate() { updating++; }

            /// <summary>Ends a batch and tells the query that its columns changed.</summary>
            public void EndUpdate()
            {
                if (updating > 0) updating--;
                if (updating == 0) Changed();
            }

            /// <summary>Moves a column; a target outside the list is ignored.</summary>
            public void Move(int oldIndex, int newIndex)
            {
                if (oldIndex < 0 || oldIndex >= Count || newIndex < 0 || newIndex >= Count || oldIndex == newIndex) return;
                var c = Items[oldIndex];
                Items.RemoveAt(oldIndex);
                Items.Insert(newIndex, c);
                Changed();
            }

            protected override void InsertItem(int index, Column item)
            {
                base.InsertItem(index, item);
                if (!sortOrder)
                {
                    item.Parent = this;
                    item.ParentQuery = query;
                    query.SyncSortOrder(item);
                }
                Changed();
            }

            protected override void RemoveItem(int index)
            {
                var c = Items[index];
                base.RemoveItem(index);
                if (!sortOrder && c.Parent == this)
                {
                    c.Parent = null;
                    query.Result.SortedColumns.Remove(c);
                }
                Changed();
            }

            private void Changed()
            {
                if (updating > 0) return;
                if (sortOrder) query.OnSortOrderChanged();
                else query.OnColumnsChanged();
            }
        }

        internal void SyncSortOrder(Column column)
        {
            bool sorted = column.Parent != null && (column.Sorting == SortDirection.Ascending || column.Sorting == SortDirection.Descending);
            bool listed = Result.SortedColumns.Contains(column);
            if (sorted && !listed) Result.SortedColumns.Add(column);
            else if (!sorted && listed) Result.SortedColumns.Remove(column);
            else OnSortOrderChanged();
        }

        public class Column
        {
            private SortDirection sorting;
            private string caption;
            private Expression expr;

            public Expression Expr
            {
                get { return expr; }
                set { expr = value; ParentQuery?.OnColumnsChanged(); }
            }

            public SortDirection Sorting
            {
                get { return sorting; }
                set { sorting = value; ParentQuery?.SyncSortOrder(this); }
            }

            public ColumnList Parent { get; internal set; }

            public Query ParentQuery { get; internal set; }

            public DataModel Model { get { return ParentQuery?.Model ?? expr?.Model; } }

            public DataModel.EntityAttr BaseAttr { get { return AttrOf(expr); } }

            public string Caption
            {
                get { return caption ?? BaseAttr?.Caption; }
                set { caption = value; ParentQuery?.OnColumnsChanged(); }
            }

            public bool IsJustSorting { get { return Parent != null && Parent.IsJustSorting; } }

            public bool Aggregate { get { return expr is AggrFuncExpr; } }

            internal static DataModel.EntityAttr AttrOf(Expression e)
            {
                if (e is EntityAttrExpr a) return a.Attribute;
                if (e is AggrFuncExpr f) return AttrOf(f.Argument);
                return null;
            }
        }

        public class Expression
        {
            private string value;
            private string text;
            private DataType dataType;

            protected Expression() { }

            protected Expression(DataModel model) { Model = model; }

            public DataModel Model { get; protected set; }

            public virtual string Value { get { return value; } set { this.value = value; } }

            public virtual string Text { get { return text ?? value; } set { text = value; } }

            public virtual DataType DataType { get { return dataType; } protected set { dataType = value; } }
        }

        public class ConstExpr : Expression
        {
            public ConstExpr(DataType dataType) { DataType = dataType; }
        }

        public class ConditionsChangeEventArgs : EventArgs
        {
            public ConditionsChangeEventArgs(SimpleCondition condition) { Condition = condition; }
            public SimpleCondition Condition { get; }
        }

        public class SimpleCondition
        {
            private DataModel.Operator op;

            /// <summary>A condition on an attribute: its first expression is the attribute, then one constant for each further expression of the operator's display format.</summary>
            public SimpleCondition(Query query, DataModel.EntityAttr attr, DataModel.Operator op)
            {
                Query = query;
                Model = query.Model;
                Expressions.Add(new EntityAttrExpr(Model, attr, null));
                Operator = op;
            }

            public Query Query { get; }

            public DataModel Model { get; }

            public List<Expression> Expressions { get; } = new List<Expression>();

            public Expression BaseExpr { get { return Expressions.Count > 0 ? Expressions[0] : null; } }

            public DataModel.EntityAttr BaseAttr { get { return (BaseExpr as EntityAttrExpr)?.Attribute; } }

            public DataModel.Operator Operator
            {
                get { return op; }
                set
                {
                    op = value;
                    int needed = DisplayFormatParser.CountExpressions(op?.DisplayFormat);
                    while (Expressions.Count < needed) Expressions.Add(new ConstExpr(BaseExpr?.DataType ?? DataType.String));
                    if (Expressions.Count > needed && needed > 0) Expressions.RemoveRange(needed, Expressions.Count - needed);
                    Changed();
                }
            }

            /// <summary>The condition's number in its query, counted from 1.</summary>
            public string FullNum { get { return (Query.Conditions.IndexOf(this) + 1).ToString(); } }

            public bool Is_Data_Rule_Wizard { get; set; }

            public void Changed()
            {
                Query.OnConditionChanged(this);
            }
        }
    }

    public class EntityAttrExpr : Query.Expression
    {
        private string text;

        public EntityAttrExpr(DataModel model, DataModel.EntityAttr attribute, string alias) : base(model)
        {
            Attribute = attribute;
            Alias = alias;
        }

        public DataModel.EntityAttr Attribute { get; private set; }

        public string Alias { get; }

        /// <summary>The attribute's ID; setting it picks that attribute from the model.</summary>
        public override string Value
        {
            get { return Attribute?.ID; }
            set { Attribute = Model?.EntityRoot.FindAttribute(EntAttrProp.ID, value); text = null; }
        }

        public override string Text { get { return text ?? Attribute?.Caption; } set { text = value; } }

        public override DataType DataType { get { return Attribute?.DataType ?? DataType.Unknown; } }
    }

    public class ParentEntityAttrExpr : EntityAttrExpr
    {
        public ParentEntityAttrExpr(DataModel model, DataModel.EntityAttr attribute) : base(model, attribute, null) { }
    }

    public class AggrFuncExpr : Query.Expression
    {
        public AggrFuncExpr(DataModel model, string function, Query.Expression argument) : base(model)
        {
            Function = model?.AggrFunctions.FindByID(function);
            Argument = argument;
        }

        public DataModel.AggrFunction Function { get; set; }

        public Query.Expression Argument { get; }

        public override string Value { get { return Function?.ID; } set { Function = Model?.AggrFunctions.FindByID(value); } }

        public override string Text { get { return (Function?.Caption ?? "") + "(" + Argument?.Text + ")"; } set { } }

        public override DataType DataType
        {
            get { return Function != null && Function.ID == "COUNT" ? DataType.Int32 : Argument?.DataType ?? DataType.Unknown; }
        }
    }
}
