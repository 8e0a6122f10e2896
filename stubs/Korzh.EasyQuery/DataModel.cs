// Stand-in for Korzh EasyQuery (not served): the data model (entities, attributes, tables,
// operators, aggregate functions) as far as the code reads it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Korzh.EasyQuery
{
    public enum DataType { Unknown, String, Byte, Int16, Int32, Int64, Integer, Single, Double, Date, Time, DateTime, Bool }

    public enum SortDirection { None, Ascending, Descending, Unsorted }

    public enum EntAttrProp { ID, Caption, Expression }

    public class ValueEditor
    {
        public ValueEditor(string xmlDefinition) { XmlDefinition = xmlDefinition; }

        /// <summary>XML naming the editor element, e.g. &lt;EDIT/&gt; or &lt;LIST ListName="BooleanValues"/&gt;.</summary>
        public string XmlDefinition { get; set; }
    }

    public class CustomValueEditor : ValueEditor
    {
        public CustomValueEditor() : base("<CUSTOM/>") { }
    }

    public class DataModel
    {
        /// <summary>The numeric, date and time types, on which ranges can be made.</summary>
        public static readonly IList<DataType> RangeDataTypes = new ReadOnlyCollection<DataType>(new[]
        {
            DataType.Byte, DataType.Int16, DataType.Int32, DataType.Int64, DataType.Integer,
            DataType.Single, DataType.Double, DataType.Date, DataType.Time, DataType.DateTime
        });

        public Entity EntityRoot { get; } = new Entity("");
        public OperatorList Operators { get; } = new OperatorList();
        public AggrFunctionList AggrFunctions { get; } = new AggrFunctionList();

        public enum EntAttrKind { Data, Virtual, LocalConst }

        public class Table
        {
            public Table(string name) { Name = name; }
            public string Name { get; set; }
            public override string ToString() { return Name; }
        }

        public class TableList : List<Table>
        {
        }

        /// <summary>A database table of the model, with the schema that holds it.</summary>
        public class DbTable : Table
        {
            public DbTable(string name, string schemaName) : base(name) { SchemaName = schemaName; }
            public string SchemaName { get; set; }
        }

        /// <summary>The database tables the model is built from.</summary>
        public TableList Tables { get; } = new TableList();

        public class Operator
        {
            public string ID { get; set; }
            public string Caption { get; set; }
            /// <summary>Text shown in the condition row; the caption when not set.</summary>
            public string MainText { get { return mainText ?? Caption; } set { mainText = value; } }
            /// <summary>Layout of a condition row: {expr1}, {expr2} … for the expressions, [[…]] for the operator, the rest plain text.</summary>
            public string DisplayFormat { get; set; } = "";
            public ValueEditor ValueEditor { get; set; }
            private string mainText;
        }

        public class OperatorList : List<Operator>
        {
            public Operator FindByID(string id) { return this.FirstOrDefault(o => o.ID == id); }
        }

        public class AggrFunction
        {
            public string ID { get; set; }
            public string Caption { get; set; }
        }

        public class AggrFunctionList : List<AggrFunction>
        {
            public AggrFunction FindByID(string id) { return this.FirstOrDefault(f => f.ID == id); }
        }

        public class EntityAttr
        {
            public string ID { get; set; }
            public string Caption { get; set; }
            public EntAttrKind Kind { get; set; }
            public DataType DataType { get; set; }
            public TableList Tables { get; } = new TableList();
            public bool UseInConditions { get; set; } = true;
            public bool UseInResult { get; set; } = true;
            public bool UseInSorting { get; set; } = true;
            public OperatorList Operations { get; } = new OperatorList();
            public ValueEditor DefaultEditor { get; set; } = new ValueEditor("<EDIT/>");

            /// <summary>The operator's own editor when it has one, else the attribute's.</summary>
            public ValueEditor GetValueEditor(Operator op)
            {
                return op?.ValueEditor ?? DefaultEditor;
            }
        }

        public class Entity
        {
            public Entity(string name) { Name = name; }
            public string Name { get; set; }
            public List<EntityAttr> Attributes { get; } = new List<EntityAttr>();
            public List<Entity> SubEntities { get; } = new List<Entity>();
            public bool UseInConditions { get; set; } = true;
            public bool UseInResult { get; set; } = true;
            public bool UseInSorting { get; set; } = true;
            /// <summary>Whatever the model builder keeps with the entity (e.g. its owner).</summary>
            public object UserData { get; set; }
            public bool IsEmpty { get { return Attributes.Count == 0 && SubEntities.All(e => e.IsEmpty); } }

            /// <summary>Searches this entity and its sub-entities; null when nothing matches.</summary>
            public EntityAttr FindAttribute(EntAttrProp prop, string value)
            {
                foreach (var a in Attributes)
                {
                    string v = prop == EntAttrProp.Caption ? a.Caption : a.ID;
                    if (string.Equals(v, value, StringComparison.Ordinal)) return a;
                }
                foreach (var e in SubEntities)
                {
                    var found = e.FindAttribute(prop, value);
                    if (found != null) return found;
                }
                return null;
            }
        }
    }
}
